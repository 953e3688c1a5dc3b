using MobileTime_vNext.Models;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Windows.Input;
using Xamarin.Forms;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using MobileTime_vNext.Services;
using System.Runtime.CompilerServices;

namespace MobileTime_vNext.ViewModels
{
        /// <summary>
        /// View model for vendor search; a vendor picked here is reported to listeners through
        /// VendorSelected.
        /// </summary>
        public class VendorSearchViewModel : BaseViewModel
        {
            public string Logger = "VendorViewModel";
            private IPageService _pageService;
            /// <summary>
            /// Raised on every assignment to SelectedVendor, including null and a repeat of the
            /// same vendor.
            /// </summary>
            public event EventHandler<Vendor> VendorSelected;

            public ICommand CommandSelectVendor;
            public ICommand CommandLoadVendors;
            public ICommand CommandCreateVendor;
            public ICommand CommandRefreshVendor;

            private Vendor _SelectedVendor;
            private bool _IsNotEmptyData;
            private ObservableCollection<Vendor> _vendors;

            List<Vendor> _VendorSearchCache;

            public Vendor SelectedVendor
            {
                set
                {
                    SetProperty(ref _SelectedVendor, value);
                    // Fires whether or not SetProperty saw a change, and runs on the thread that
                    // set the property, which from the commands is a pool thread.
                    VendorSelected?.Invoke(this, value);
                }
            }

            public bool IsNotEmptyData
            {
                set
                {
                    SetProperty(ref _IsNotEmptyData, value);
                }
            }

            public ObservableCollection<Vendor> Vendors
            {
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
            // Refresh shares the select handler, so refreshing with a vendor also selects it and
            // raises VendorSelected.
            CommandRefreshVendor = new Command<Vendor>(onCommandSelectVendor);

                _pageService = pageService;

                // Both lists exist from construction, so the handlers never meet a null list.
                _VendorSearchCache = new List<Vendor>();
                Vendors = new ObservableCollection<Vendor>();
            }


            /// <summary>
            /// Async void: an exception thrown by a VendorSelected handler is not returned to the
            /// command caller.
            /// </summary>
            private async void onCommandSelectVendor(Vendor vm)
            {
                await Task.Run(() =>
                {
                    SelectedVendor = vm;
                });
            }

            private async void onCommandLoadVendors(string filter)
            {
                await Task.Run(() =>
                {
                    // A null or empty filter only clears the list; any other filter leaves it as
                    // it is.
                    if (string.IsNullOrEmpty(filter))
                    {
                        // Runs on a pool thread, so any bound view gets its change notice off the
                        // UI thread.
                        _vendors.Clear();
                    }
            });
            }

            private async void onCommandCreateVendor()
            {
                await Task.Run(async () =>
                {
                    Trace.WriteLine("VendorStore > onCommandLoadVendors");
                    await Task.Yield();
                });
            }

        }
    }
