/*
 * Backs a vendor search screen. A text filter and the device position go to VendorStore, and the
 * vendors it returns fill an observable list the view can show. A picked vendor is passed on to
 * listeners through the VendorSelected event, and the create command opens a vendor detail page.
 * Each command handler queues its work on the main thread and returns at once, so property changes
 * and list updates all happen there.
 */
using MobileTime_vNext.Models;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Windows.Input;
using Xamarin.Forms;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using MobileTime_vNext.Services;
using MobileTime_vNext.Views;
using Plugin.Geolocator;
using System.Net.Http;
using System.Runtime.CompilerServices;

namespace MobileTime_vNext.ViewModels
{
        public class VendorSearchViewModel : BaseViewModel
        {
            public string Logger = "VendorViewModel";
            private IPageService _pageService;
            /// <summary>
            /// Raised by the SelectedVendor setter with the vendor just set, which can be null.
            /// </summary>
            public event EventHandler<Vendor> VendorSelected;

            public ICommand CommandSelectVendor;
            public ICommand CommandLoadVendors;
            public ICommand CommandCreateVendor;
            public ICommand CommandRefreshVendor;

            private Vendor _SelectedVendor;
            private bool _IsNotEmptyData;
            private ObservableCollection<Vendor> _vendors;

            /// <summary>
            /// Holds the list from the last search that reached the store; an empty filter clears
            /// Vendors but leaves this list as it was.
            /// </summary>
            List<Vendor> _VendorSearchCache;

            /// <summary>
            /// The property can only be set, so setting it serves to raise VendorSelected rather
            /// than to hold a value for later reads.
            /// </summary>
            public Vendor SelectedVendor
            {
                set
                {
                    SetProperty(ref _SelectedVendor, value);
                    // Fires whether or not SetProperty saw a change, and runs on the thread that
                    // set the property, which from the commands is the main thread.
                    VendorSelected?.Invoke(this, value);
                }
            }

            public bool IsNotEmptyData
            {
                get { return _IsNotEmptyData; }
                set
                {
                    SetProperty(ref _IsNotEmptyData, value);
                }
            }

            public ObservableCollection<Vendor> Vendors
            {
                get { return _vendors; }
                private set
                {
                    _vendors = value;
                }
            }


            public VendorSearchViewModel(IPageService pageService)
            {

            CommandSelectVendor = new Command<Vendor>(onCommandSelectVendor);
            CommandLoadVendors = new Command<string>(onCommandLoadVendors);
            CommandCreateVendor = new Command(onCommandCreateVendor);
            // Refresh uses the same handler as select, so it also sets SelectedVendor and raises
            // VendorSelected.
            CommandRefreshVendor = new Command<Vendor>(onCommandSelectVendor);

                _pageService = pageService;

                _VendorSearchCache = new List<Vendor>();
                Vendors = new ObservableCollection<Vendor>();
            }


            /// <summary>
            /// The await-free async void wrapper only schedules the assignment, so callers cannot
            /// tell when the event has fired.
            /// </summary>
            private async void onCommandSelectVendor(Vendor vm)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    SelectedVendor = vm;
                });
            }

            private async void onCommandLoadVendors(string filter)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    IsBusy = true;
                    try
                    {
                        // A null or empty filter only clears the list; any other filter lists the
                        // vendors whose name holds it, nearest to the device first.
                        if (string.IsNullOrEmpty(filter))
                        {
                            _vendors.Clear();
                        }
                        else
                        {
                            // A cached App.CurrentPosition is used when present; otherwise the
                            // geolocator is asked for a fix, with a limit of ten seconds.
                            var position = App.CurrentPosition ?? await CrossGeolocator.Current.GetPositionAsync(TimeSpan.FromSeconds(10));
                            // A null reply from the store is treated as an empty list, so the loop
                            // below adds nothing and the list ends up empty.
                            _VendorSearchCache = await VendorStore.GetVendors(App.AuthToken, filter, position.Longitude, position.Latitude) ?? new List<Vendor>();
                            _vendors.Clear();
                            foreach (var vendor in _VendorSearchCache)
                                _vendors.Add(vendor);
                        }
                        // Computed after both branches, so an empty filter always leaves this
                        // false; if the search throws, it keeps its old value.
                        IsNotEmptyData = _vendors.Count > 0;
                    }
                    catch (HttpRequestException)
                    {
                        CannotConnect();
                    }
                    finally
                    {
                        // In the finally block, so the busy flag drops after success and after a
                        // connection failure alike.
                        IsBusy = false;
                    }
            });
            }

            private async void onCommandCreateVendor()
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    Trace.WriteLine("VendorStore > onCommandCreateVendor");
                    // The detail page gets its own view model built on the same page service, so
                    // it can push and pop pages on the same navigation stack.
                    await _pageService.PushAsync(new VendorDetailView(new VendorDetailViewModel(_pageService)));
                });
            }

        }
    }
