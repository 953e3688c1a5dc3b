/*
 * Drives an asset browsing screen. It loads asset types, and the assets of the chosen type, from
 * AssetStore using App.AuthToken. It opens an asset detail page when an asset is picked or when a
 * customer-selected message arrives. Picks reach the same helpers either from the commands or from
 * the SelectedAsset and SelectedAssetType setters, which hand off to async void wrappers that skip
 * null. Each load returns at once while IsBusy is true and replaces its whole collection on
 * success; on failure it only logs the exception message.
 */
using System;
using System.Collections.ObjectModel;

using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Input;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using MobileTime_vNext.Services;
using MobileTime_vNext.Models;
using MobileTime_vNext.Views;

namespace MobileTime_vNext.ViewModels
{
    public class AssetViewModel : BaseViewModel
    {
        /// <summary>
        /// Passed as the source name to ActivityLogger.WriteTrace and prefixed to the Debug output
        /// in every catch block.
        /// </summary>
        public string Logger = "AssetViewModel";
        IPageService _pageService;

        public ICommand CommandSelectAsset;
        public ICommand CommandSelectAssetType;
        public ICommand CommandEditAsset;
        public ICommand CommandLoadAssetTypes;
        public ICommand CommandLoadAssetsByType;
        public ICommand CommandRefreshAssetsByType;

        private ObservableCollection<AssetType> _AssetTypes = new ObservableCollection<AssetType>();
        private ObservableCollection<Asset> _Assets = new ObservableCollection<Asset>();
        private Asset _SelectedAsset;
        private AssetType _SelectedAssetType;

        public ObservableCollection<AssetType> AssetTypes
        {
            get => _AssetTypes;
            private set => SetProperty(ref _AssetTypes, value);
        }

        public ObservableCollection<Asset> Assets
        {
            get => _Assets;
            private set => SetProperty(ref _Assets, value);
        }

        public AssetViewModel(IPageService pageService)
        {
            _pageService = pageService;
            IsBusy = false;
            Title = "View Assets";

            // Each command wraps an async helper, so Execute starts the work and returns before it
            // finishes; exceptions are caught inside the helpers.
            CommandSelectAsset = new Command<Asset>(async (asset) => await Asset_Selected(asset));
            CommandSelectAssetType = new Command<AssetType>(async (assettype) => await AssetType_Selected(assettype));

            CommandLoadAssetTypes = new Command(async () => await ExecuteLoadAssetTypes());
            CommandLoadAssetsByType = new Command(async () => await ExecuteLoadAssetsByType());
            CommandRefreshAssetsByType = new Command(async () => await ExecuteRefreshAssetsByType());
            // Editing goes through the SelectedAsset setter, so a different asset pushes its
            // detail page and the asset already selected pushes nothing.
            CommandEditAsset = new Command<Asset>((asset) => SelectedAsset = asset);
            #region Detail

            EventHandler<Customer> CustomerSelectedEventHandler = async (object source, Customer customer) =>
            {
                var detail = new AssetDetailViewModel(_pageService);
                // Only the customer is set, so every other detail field keeps its default.
                detail.SelectedCustomer = customer;
                var page = new AssetDetailView(detail);
                page.Title = "New Asset";
                await _pageService.PushAsync(page);
            };

            // Subscribes this instance to customer-selected messages from a sender of any type;
            // each message pushes one new page.
            MessagingCenter.Subscribe<object, Customer>(this, Constants.MessagingCenterCustomerSelected, (sender, customer) => CustomerSelectedEventHandler(sender, customer));

            #endregion
        }


        public Asset SelectedAsset
        {
            get => _SelectedAsset;
            set
            {
                // Returning early on the same value means re-assigning the current asset neither
                // raises a change nor pushes another page.
                if (Equals(_SelectedAsset, value))
                {
                    return;
                }
                SetProperty(ref _SelectedAsset, value);
                OnAssetSelected(value);
            }
        }

        public AssetType SelectedAssetType
        {
            get => _SelectedAssetType;
            set
            {
                if (Equals(_SelectedAssetType, value))
                {
                    return;
                }
                SetProperty(ref _SelectedAssetType, value);
                OnAssetTypeSelected(value);
            }
        }

        /// <summary>
        /// Async void lets the setter start the push without awaiting it; clearing the selection to
        /// null opens nothing.
        /// </summary>
        async void OnAssetSelected(Asset asset)
        {
            if (asset == null)
            {
                return;
            }
            await Asset_Selected(asset);
        }

        async void OnAssetTypeSelected(AssetType assettype)
        {
            if (assettype == null)
            {
                return;
            }
            await AssetType_Selected(assettype);
        }


        /// <summary>
        /// The load uses whatever SelectedAssetType holds at that moment. From the setter, the new
        /// type is already stored, so the assignment that follows is a no-op. From the command with
        /// a different type, the load uses the previous type; the assignment then runs the setter,
        /// which calls this method again and reloads with the new type.
        /// </summary>
        async Task AssetType_Selected(AssetType assettype)
        {
            try
            {
                await ExecuteLoadAssetsByType();
                SelectedAssetType = assettype;


            }
            catch (Exception ex)
            {
                var msg = ex.Message;
                ActivityLogger.WriteTrace("Error", Logger, msg);
                Debug.WriteLine($"{Logger}\r\n{msg}");
            }
        }

        async Task Asset_Selected(Asset asset)
        {
            try
            {
                // Stores the selection without running the setter, so a call from the command
                // pushes the page once, as a call from the setter does.
                SetProperty(ref _SelectedAsset, asset, nameof(SelectedAsset));
                var detail = new AssetDetailViewModel(_pageService);
                detail.SelectedAsset = asset;

                var page = new AssetDetailView(detail);
                // A null asset from the command fails here at the latest and is logged by the
                // catch, so no page is pushed.
                page.Title = asset.Description;
                await _pageService.PushAsync(page);

            }
            catch (Exception ex)
            {
                var msg = ex.Message;
                ActivityLogger.WriteTrace("Error", Logger, msg);
                Debug.WriteLine($"{Logger}\r\n{msg}");
            }
        }


        /// <summary>
        /// Loads the asset types (until some are listed) and the assets of the type picked.
        /// </summary>
        public void FetchData()
        {
            // Types are fetched only while the list is empty, but assets load on every call. Both
            // commands start without waiting, so the two loads can overlap.
            if (AssetTypes.Count == 0)
                CommandLoadAssetTypes.Execute(null);
            CommandLoadAssetsByType.Execute(null);
        }

        async Task ExecuteLoadAssetTypes()
        {
            if (IsBusy)
            {
                return;
            }

            try
            {
                var assettypes = await AssetStore.ReturnAssetTypes(App.AuthToken);
                // Assigning a new collection, rather than clearing the old one first, leaves the
                // previous list in place if ReturnAssetTypes throws.
                AssetTypes = new ObservableCollection<AssetType>(assettypes);
            }
            catch (Exception ex)
            {
                var msg = ex.Message;
                ActivityLogger.WriteTrace("Error", Logger, msg);
                Debug.WriteLine($"{Logger}\r\n{msg}");
            }
        }

        async Task ExecuteLoadAssetsByType()
        {
            if (IsBusy)
            {
                return;
            }

            try
            {
                // With no type picked the lookup is 0, sent as "0"; a type with Id 12 is sent as
                // "12".
                var lookup = (SelectedAssetType == null) ? 0 : SelectedAssetType.Id;
                var returned = await AssetStore.ReturnAssets(App.AuthToken, lookup.ToString());
                Assets = new ObservableCollection<Asset>(returned);
            }
            catch (Exception ex)
            {
                var msg = ex.Message;
                ActivityLogger.WriteTrace("Error", Logger, msg);
                Debug.WriteLine($"{Logger}\r\n{msg}");
            }
        }

        async Task ExecuteRefreshAssetsByType()
        {
            if (IsBusy)
            {
                return;
            }

            try
            {
                var lookup = (SelectedAssetType == null) ? 0 : SelectedAssetType.Id;
                // Same lookup and store call as the load above.
                var returned = await AssetStore.ReturnAssets(App.AuthToken, lookup.ToString());
                Assets = new ObservableCollection<Asset>(returned);
            }
            catch (Exception ex)
            {
                var msg = ex.Message;
                ActivityLogger.WriteTrace("Error", Logger, msg);
                Debug.WriteLine($"{Logger}\r\n{msg}");
            }
        }
    }
}
