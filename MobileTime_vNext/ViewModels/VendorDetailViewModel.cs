using System;
using System.Windows.Input;
using MobileTime_vNext.Services;
using MobileTime_vNext.Models;
using Xamarin.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Runtime.CompilerServices;

namespace MobileTime_vNext.ViewModels
{
    public partial class VendorDetailViewModel : BaseViewModel
    {
        public string Logger;
        public event EventHandler<string> VendorSaved;

        private IPageService _pageService;
        private string _VendorName;
        private string _VendorNumber;
        private bool _UseCurrentPosition;

        public string VendorName
        {
            get { return _VendorName; }
            set
            {
                if (_VendorName != value)
                {
                    _VendorName = value;
                    OnPropertyChanged("VendorName");
                }
            }
        }

        public string VendorNumber
        {
            get { return _VendorNumber; }
            set
            {
                if (_VendorNumber != value)
                {
                    _VendorNumber = value;
                    OnPropertyChanged("VendorNumber");
                }
            }
        }

        public bool UseCurrentPosition
        {
            get { return _UseCurrentPosition; }
            set
            {
                if (_UseCurrentPosition != value)
                {
                    _UseCurrentPosition = value;
                    OnPropertyChanged("UseCurrentPosition");
                }
            }
        }

        public ICommand CommandCreateVendor;

        public VendorDetailViewModel(IPageService pageService)
        {
            _pageService = pageService;
            
            // The async work is fire-and-forget, so the command returns before the POST completes.
            CommandCreateVendor = new Command(() =>
            {
                //Call the post API asynchronously. This is the HTTP POST call for creating a new vendor.
                ExecuteCreateVendor();
            });
        }

        //Async call to create vendor
        private async void ExecuteCreateVendor()
        {
            long vendorID = await CreateLocation();
            // The service's failures are negative IDs (-1 rejected, -99999 unreachable), and then the
            // user is not added. The page is closed whether or not creation succeeded.
            if (vendorID > 0)
            {
                await AddUserToVendor(vendorID);
            }

            // Implementation moves logic out of Location detail page into location page.  Since this is done we need to make sure the locations are enumerated again to include the newly created location.
            await _pageService.PopAsync();
            (_pageService.CurrentPage.BindingContext as VendorSearchViewModel).CommandLoadVendors.Execute(VendorName);
        }
    }
}
