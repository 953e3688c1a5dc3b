using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using MobileTime_vNext.Common;
using MobileTime_vNext.Models;

namespace MobileTime_vNext.ViewModels
{
    public partial class AssetDetailViewModel
    {
        ObservableCollection<Vendor> _Vendors = new ObservableCollection<Vendor>();

        /// <summary>
        /// The vendors whose name matches the destination typed, nearest first.
        /// </summary>
        public ObservableCollection<Vendor> Vendors { get { return _Vendors; } private set { SetProperty(ref _Vendors, value); } }

        /// <summary>
        /// Whether the last save was taken by the service.
        /// </summary>
        public bool IsSave { get; private set; }

        /// <summary>
        /// Set when the vendor list could not be loaded; Message says why.
        /// </summary>
        public bool ShowPopup { get; private set; }
        public string Message { get; private set; }
        public string Cancel => CommonVariables.CloseMessage;

        public void OnAppearing() => UpdateVendors();

        public void UpdateVendors() => FilterVendors(_LocationText);

        public void UpdateVendor(Vendor vendor) => LocationText = vendor?.Name;

        /// <summary>
        /// Lists the vendors named like the filter around the device's position; no filter, no list.
        /// </summary>
        public async void FilterVendors(string filter)
        {
            try
            {
                ShowPopup = false;
                var vendors = string.IsNullOrWhiteSpace(filter) ? null : await VendorStore.GetVendors(App.AuthToken, filter, Settings.MobileLongitude, Settings.MobileLatitude);
                Vendors = new ObservableCollection<Vendor>(vendors ?? new List<Vendor>());
            }
            catch (Exception ex)
            {
                Message = ex.Message;
                ShowPopup = true;
            }
        }

        /// <summary>
        /// Moves the asset to the customer, destination and job picked (zero or none leaves that
        /// part as it is); AssetSaved is raised once the service took it, else the user is told.
        /// </summary>
        public async Task SaveAndExit()
        {
            try
            {
                IsLoading = true;
                IsSave = await AssetStore.UpdateAssetLocation(App.AuthToken, selectedAsset?.ID ?? 0, _SelectedCustomer?.NameID ?? 0, _LocationText, _SelectedJob?.ID ?? 0);
                if (IsSave)
                    AssetSaved?.Invoke(this, _SelectedCustomer);
                else
                    await _pageService.DisplayAlert(CommonVariables.ErrorMessage, "The asset was not moved.", CommonVariables.CloseMessage);
            }
            catch (Exception ex)
            {
                await _pageService.DisplayAlert(CommonVariables.ErrorMessage, ex.Message, CommonVariables.CloseMessage);
            }
            finally
            {
                IsLoading = false;
            }
        }
    }
}
