/*
 * Backs a vehicle mileage form: it keeps the chosen vehicle, its start and end mileage, the
 * customer tied to that vehicle and a free-text override entry, and mirrors the vehicle and
 * customer IDs into Application.Current.Properties. The constructor creates the commands, hooks
 * connectivity, user-status and its own property-change events, then loads the vehicles of the
 * stored location. Setting SelectedVehicle starts a chain: its setter fills StartMiles, the
 * PropertyChanged handler fetches the matching customer, and a change to StartMiles sets EndMiles.
 * Vehicle loading replaces the collection and fills it later on the main thread, selecting the
 * vehicle when only one comes back. Most methods catch their own exceptions and log them with the
 * Logger string, which each step overwrites with a note of what it was doing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using MobileTime_vNext.Classes;
using MobileTime_vNext.Models;
using MobileTime_vNext.Services;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Xamarin.Auth;
using Xamarin.Forms;
using XFColor = Xamarin.Forms.Color;

namespace MobileTime_vNext.ViewModels
{
public partial class VehicleMileageViewModel : BaseViewModel
{
    /// <summary>
    /// Text describing the step in progress, passed to ActivityLogger.WriteError as context when an
    /// exception is caught.
    /// </summary>
    private string Logger;

    private IPageService _pageService;
    private DashboardViewModel _viewModel;
    private string _SelectedVehicleName;
    private string _StartMiles;
    private bool _InOverride;
    private string _OverrideText;
    private int _OverrideMaxLength;
    private string _EndMiles;
    private string _selectedLocation;
    /// <summary>
    /// Starts at -1, the no-selection index. SelectVehicle sets it from IndexOf, which also returns
    /// -1 for a vehicle not in Vehicles.
    /// </summary>
    private int _SelectedVehicleIndex = -1;
    private bool _AreButtonsEnabled;
    private Vehicle _SelectedVehicle;
    private Customer _SelectedCustomer;
    private ObservableCollection<Vehicle> _vehicles;

    public string StartMiles
    {
        get { return _StartMiles; }
        set
        {
            if (_StartMiles != value)
            {
                _StartMiles = value;
                OnPropertyChanged("StartMiles");
            }
        }
    }

    /// <summary>
    /// Stored in Settings.OverrideTextColor instead of a field, so any code reading that setting
    /// sees the color this view model last set.
    /// </summary>
    public XFColor OverrideColor
    {
        get { return Settings.OverrideTextColor; }
        set
        {
            if (Settings.OverrideTextColor != value)
            {
                Settings.OverrideTextColor = value;
                OnPropertyChanged("OverrideColor");
            }
        }
    }

    public bool InOverride
    {
        get { return _InOverride; }
        set
        {
            if (_InOverride != value)
            {
                _InOverride = value;
                OnPropertyChanged("InOverride");
            }
        }
    }

    public string OverrideText
    {
        get { return _OverrideText; }
        set
        {
            if (_OverrideText != value)
            {
                _OverrideText = value;
                OnPropertyChanged("OverrideText");
            }
        }
    }

    public int OverrideMaxLength
    {
        get { return _OverrideMaxLength; }
        set
        {
            if (_OverrideMaxLength != value)
            {
                _OverrideMaxLength = value;
                OnPropertyChanged("OverrideMaxLength");
            }
        }
    }

    public string EndMiles
    {
        get { return _EndMiles; }
        set
        {
            if (_EndMiles != value)
            {
                _EndMiles = value;
                OnPropertyChanged("EndMiles");
            }
        }
    }

    /// <summary>
    /// Never leaves SelectedCustomer null: a null customer becomes an empty Customer, and
    /// CustomerID is set to the empty-Guid text.
    /// </summary>
    private void SelectCustomer(Customer customer)
    {
        if (customer != null)
        {
            Application.Current.Properties["CustomerID"] = customer.NameID.ToString();
            SelectedCustomer = customer;
        }
        else
        {
            Application.Current.Properties["CustomerID"] = Guid.Empty.ToString();
            SelectedCustomer = new Customer();
        }
    }

    public Customer SelectedCustomer
    {
        get { return _SelectedCustomer; }
        set
        {
            if (_SelectedCustomer != value)
            {
                _SelectedCustomer = value;
                OnPropertyChanged("SelectedCustomer");
            }
        }
    }

    public string SelectedLocation
    {
        get { return _selectedLocation; }
        set
        {
            if (_selectedLocation != value)
            {
                _selectedLocation = value;
                OnPropertyChanged("SelectedLocation");
            }
        }
    }

    public int SelectedVehicleIndex
    {
        get { return _SelectedVehicleIndex; }
        set
        {
            if (_SelectedVehicleIndex != value)
            {
                _SelectedVehicleIndex = value;
                OnPropertyChanged("SelectedVehicleIndex");
            }
        }
    }

    public bool AreButtonsEnabled
    {
        get { return _AreButtonsEnabled; }
        set
        {
            if (_AreButtonsEnabled != value)
            {
                _AreButtonsEnabled = value;
                OnPropertyChanged("AreButtonsEnabled");
            }
        }
    }

    /// <summary>
    /// Only replaced by the vehicle load. Replacing the collection raises "Vehicles", while later
    /// Add calls raise the collection's own change events.
    /// </summary>
    public ObservableCollection<Vehicle> Vehicles
    {
        get
        {
            return this._vehicles;
        }

        private set
        {
            if (this._vehicles != value)
            {
                this._vehicles = value;
                this.OnPropertyChanged("Vehicles");
            }
        }
    }

    /// <summary>
    /// Read-only; the SelectedVehicle setter updates the backing field and raises
    /// "SelectedVehicleName" itself.
    /// </summary>
    public string SelectedVehicleName
    {
        get { return _SelectedVehicleName; }
    }

    public ICommand CommandSaveMileage;

    public ICommand CommandCustomerSearchView;

    public ICommand CommandVehicleChange;

    public ICommand CommandBindVehicleForm;

    public ICommand CommandLoadVehicles;

    public ICommand CommandOverrideToggled;

    /// <summary>
    /// Time of the last status-driven rebind, compared with Constants.REFRESH_VEHICLE_MILEAGE_RATE
    /// in milliseconds. It starts at DateTime.MinValue, so the first qualifying status update
    /// always rebinds.
    /// </summary>
    private DateTime lastRefreshed;
    /// <summary>
    /// When true, the next status update rebinds the form whatever the work status or elapsed time.
    /// Both places that act on it set it back to false.
    /// </summary>
    private bool RefreshVehicleForm;

    public VehicleMileageViewModel(IPageService pageService)
    {
        try
        {
            _pageService = pageService;
            CommandSaveMileage = new Command(SaveMileage);
            // Each run pushes a new customer-search page and subscribes to its view model. When a
            // customer is picked, it is stored first, and then its name is copied into
            // OverrideText.
            CommandCustomerSearchView = new Command(async () => (await _pageService.PushAsync<CustomerSearchViewModel>()).CustomerSelected += (source, customer) =>
            {
                SelectCustomer(customer);
                ProcessOnPageSelected(source, customer);
            });
            CommandVehicleChange = new Command(ProcessVehicleChange);
            CommandBindVehicleForm = new Command(ProcessCommandBindVehicleForm);
            CommandLoadVehicles = new Command(ProcessCommandLoadVehicles);
            CommandOverrideToggled = new Command<bool>(OverrideChange);

            // Both the stored property and the setting start at Color.Default, the same color
            // OverrideChange(false) restores.
            Application.Current.Properties["OverrideColor"] = Color.Default;
            OverrideColor = Color.Default;
            CrossConnectivity.Current.ConnectivityChanged += (async (sender, state) =>
            {
                // Online with a bearer token and a work status at or below Busy: pending records
                // are uploaded, and the form is rebound only if the upload reports success and no
                // vehicles are loaded. Online in any other state: the form is rebound straight
                // away. Every reconnect then resets the form. Going offline only leaves override
                // mode.
                if (state.IsConnected)
                {
                    //[ES-960] Adding condition to only call API if user is authenticated
                    if (!string.IsNullOrWhiteSpace(Constants.BearerToken) && App.UserStatus.WorkStatus <= (int)Constants.TimeStatus.Busy)
                    {
                        //This call is here to push all upload activities to ensure that the database
                        //has no records in it before pulling down new data. This should help
                        //to prevent the database breaking when changing accounts on a single device.
                        if ((await this.UploadPendingRecords()) && (Vehicles == null || Vehicles.Count == 0))
                        {
                            CommandBindVehicleForm.Execute(null);
                        }
                    }
                    else
                    {
                        CommandBindVehicleForm.Execute(null);
                    }

                    this.ResetForm();
                }
                else
                {
                    InOverride = false;
                }
            });

            // Lets side effects follow property changes: saving the customer ID, looking up the
            // customer for a vehicle, and setting EndMiles from StartMiles.
            this.PropertyChanged += VehicleMileageViewModel_PropertyChanged;

            StatusChecker.UserStatusUpdated += StatusChecker_UserStatusUpdated;

            if (Application.Current.Properties.ContainsKey("LocationID"))
            {
                // If LocationID holds something other than a string, the cast gives null, which
                // also differs from the empty-Guid text, so the load runs in that case too.
                if ((Application.Current.Properties["LocationID"] as string) != Guid.Empty.ToString() &&
                    (Vehicles == null || Vehicles.Count == 0))
                {
                    // Vehicles is always null at this point in construction, so the load runs
                    // whenever a non-empty LocationID is stored.
                    CommandLoadVehicles?.Execute(null);
                }

                // Vehicles are added later in a posted continuation, which repeats this
                // one-vehicle check once the list is filled.
                if (Vehicles != null)
                {
                    if (Vehicles.Count == 1)
                    {
                        SelectVehicle(Vehicles[0]);
                    }
                }
            }
            HandleOfflineMode();
        }
        catch (Exception ex)
        {
            ActivityLogger.WriteError("Error", Logger, ex.Message, ex.StackTrace);
        }
    }

    private async void VehicleMileageViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "SelectedCustomer")
        {
            // SelectedCustomer is null for a moment when the vehicle's customer lookup finds none;
            // the lookup then replaces it with an empty Customer.
            Application.Current.Properties["CustomerID"] = SelectedCustomer?.NameID.ToString() ?? Guid.Empty.ToString();
        }
        else if (e.PropertyName == "SelectedVehicle")
        {
            if (SelectedVehicle != null && SelectedVehicle.ID != 0)
            {
                // Looks up the customer linked to the vehicle ID for the user's location. Each
                // assignment to SelectedCustomer raises this handler again, which updates
                // CustomerID.
                SelectedCustomer = (Customer)await new HTTPService().GetData(typeof(Customer), CommonUtilities.GetApiController<Customer>()
                    + "?$filter=VehicleID eq " + this.SelectedVehicle.ID + "&uolevel=3&cust360=1&AssignedVendorID=" + App.USERLOCATION);

                if (SelectedCustomer == null)
                {
                    SelectedCustomer = new Customer();
                    SelectedCustomer.VehicleID = SelectedVehicle?.ID ?? 0;
                    SelectedCustomer.UnitOfWorkID = App.USERLOCATION;
                }
            }
        }
        else if (e.PropertyName == "StartMiles")
        {
            // "--" marks no reading and clears EndMiles. Any other start value sets EndMiles to
            // "Pending" only while EndMiles is null. Example: StartMiles "1520" with EndMiles null
            // gives "Pending", while StartMiles "--" gives "".
            if (StartMiles != "--")
            {
                if (EndMiles == null)
                {
                    EndMiles = "Pending";
                }
            }
            else
            {
                EndMiles = "";
            }
        }
    }

    private async void StatusChecker_UserStatusUpdated(object sender, EventArgs e)
    {
        await Task.Run(() =>
                       {
                           // Runs off the main thread. It rebinds when the work status is 3 or 4
                           // and more than the refresh interval has passed since the last rebind,
                           // or when a rebind was requested. The command itself is sent back to
                           // the main thread.
                           if (((App.UserStatus.WorkStatus == 3 || App.UserStatus.WorkStatus == 4) &&
                                (DateTime.UtcNow - this.lastRefreshed).TotalMilliseconds > Constants.REFRESH_VEHICLE_MILEAGE_RATE) || this.RefreshVehicleForm)
                           {
                               this.lastRefreshed = DateTime.UtcNow;
                               this.RefreshVehicleForm = false;
                               Device.BeginInvokeOnMainThread(() =>
                                                              {
                                                                  CommandBindVehicleForm.Execute(null);
                                                              });
                           }
                       });
    }

    /// <summary>
    /// Needs Vehicles to be non-null. It only sets the index and does not assign SelectedVehicle.
    /// </summary>
    private void SelectVehicle(Vehicle vehicle)
    {
        SelectedVehicleIndex = Vehicles.IndexOf(vehicle);
    }

    public Vehicle SelectedVehicle
    {
        get { return _SelectedVehicle; }
        set
        {
            if (_SelectedVehicle != value)
            {
                _SelectedVehicle = value;

                this.Logger = "SelectVehicle set - " + ((this.SelectedVehicle == null) ? "Null" : SelectedVehicle.ID.ToString());

                // An ID of 0 counts as no vehicle, so VehicleID, the name and StartMiles are left
                // as they were.
                if (SelectedVehicle != null && SelectedVehicle.ID != 0)
                {
                    Application.Current.Properties["VehicleID"] = this.SelectedVehicle.ID.ToString();
                    _SelectedVehicleName = this.SelectedVehicle.Description;
                    if (SelectedVehicle.LastUsed != DateTime.MinValue)
                    {
                        // StartMiles holds the vehicle's last odometer reading. It is empty only
                        // when the vehicle has never been used.
                        StartMiles = this.SelectedVehicle.Odometer.ToString();
                    }
                    else
                    {
                        StartMiles = null;
                    }
                }
                else
                {
                    SelectedVehicle = _SelectedVehicle;
                }
            }

            // Raised on every assignment, even an unchanged one, so each set runs the
            // PropertyChanged handler again, including its customer lookup.
            OnPropertyChanged("SelectedVehicle");
            OnPropertyChanged("SelectedVehicleName");
        }
    }

    /// <summary>
    /// Trace: setting StartMiles to null can make the handler set EndMiles to "Pending", but the
    /// next line sets EndMiles back to null, so the form ends with both empty and index 0. On UWP
    /// the vehicle list is not reloaded.
    /// </summary>
    public void ResetForm()
    {
        try
        {
            this.Logger = "Resetting vehicle mileage page.";
            StartMiles = null;
            EndMiles = null;
            SelectedVehicleIndex = 0;
            SelectedCustomer = new Customer();
            if (Device.RuntimePlatform != Device.UWP)
                this.CommandLoadVehicles.Execute(null);
            HandleOfflineMode();
        }
        catch (Exception ex)
        {
            ActivityLogger.WriteError("Error", this.Logger, ex.Message, ex.StackTrace);
        }
    }

    private async void CustomerSearchProcess()
    {
        try
        {
            // SelectedVehicle.ID is read without a null check. The only caller shown runs this
            // after ProcessVehicleChange has checked SelectedVehicle.
            if (SelectedCustomer != null)
            {
                string _searchURI = CommonUtilities.GetApiController<Customer>()
                                    + "?$filter=VehicleID eq " + SelectedVehicle.ID.ToString()
                                    + "&AssignedVendorID=" + App.USERLOCATION
                                    + "&uolevel=3&cust360=1";
                this.Logger = "CustomerSearchProcess - " + _searchURI;
                // Setting a blank customer first clears the old one during the request, and its
                // change event rewrites CustomerID.
                SelectedCustomer = new Customer();

                DataTable _resultsDT = (DataTable)await new HTTPService().GetData(typeof(DataTable), _searchURI);
                if (_resultsDT.Rows.Count > 0)
                {
                    // Every returned row is parsed into the same Customer object, in order.
                    foreach (DataRow row in _resultsDT.Rows)
                    {
                        this.SelectedCustomer.ParseDataRow(row);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            ActivityLogger.WriteError("Error", this.Logger, ex.Message, ex.StackTrace);
        }
    }

    private async void ProcessVehicleChange()
    {
        try
        {
            if (SelectedVehicle != null)
            {
                this.Logger = "ProcessVehicleChange - " + SelectedVehicle.ID;
                // The stored RESumeDate and SentinelDate values are cleared whenever a vehicle is
                // chosen.
                if (Application.Current.Properties.ContainsKey("RESumeDate"))
                {
                    Application.Current.Properties.Remove("RESumeDate");
                }

                if (Application.Current.Properties.ContainsKey("SentinelDate"))
                {
                    Application.Current.Properties.Remove("SentinelDate");
                }

                string _searchURI = CommonUtilities.GetApiController<Vehicle>()
                                    + "?$filter=ID eq " + SelectedVehicle.ID.ToString()
                                    + "&$orderby=LastUsed desc&uolevel=3&dolevel=1&useNoLock=1";

                DataTable _resultsDT = (DataTable)await new HTTPService().GetData(typeof(DataTable), _searchURI);
                // Rows come ordered by LastUsed, newest first, and the break keeps only the first
                // one.
                if (_resultsDT.Rows.Count > 0)
                {
                    foreach (DataRow row in _resultsDT.Rows)
                    {
                        this.SelectedVehicle.ParseDataRow(row);
                        break;
                    }
                }
                // Replaces the odometer value the SelectedVehicle setter put in StartMiles with
                // the mileage returned by VehicleStore.
                StartMiles = (await VehicleStore.GetVehicleMileageAsync(App.AuthToken, SelectedVehicle.ID)).ToString();

                // Not awaited, so the customer lookup finishes after this method returns. Its
                // errors are logged inside it.
                CustomerSearchProcess();
            }
            else
            {
                this.Logger = "ProcessVehicleChange - null";

                // With no vehicle, the start mileage and override text are cleared, and the
                // override field is limited to one character, as OverrideChange does for empty
                // text.
                StartMiles = null;
                OverrideText = null;
                OverrideMaxLength = 1;
            }
        }
        catch (Exception ex)
        {
            ActivityLogger.WriteError("Error", this.Logger, ex.Message, ex.StackTrace);
        }
    }

    private async void ProcessCommandBindVehicleForm()
    {
        try
        {
            // Checks the user status and applies offline handling. After a 100 ms delay it clears
            // the forced-refresh flag, so a status update coming in that time can still force a
            // rebind.
            StatusChecker.Instance.CheckCurrentUserStatus();
            HandleOfflineMode();
            await Task.Delay(100);
            this.RefreshVehicleForm = false;
        }
        catch (Exception ex)
        {
            ActivityLogger.WriteError("Error", Logger, ex.Message, ex.StackTrace);
        }
    }

    private void ProcessCommandLoadVehicles()
    {
        try
        {
            Vehicles = new ObservableCollection<Vehicle>();
            // Holds the collection created for this load. The continuation compares against it to
            // tell whether a later load has replaced the list.
            var vehicles = Vehicles;
            // Vehicles is replaced with an empty collection first, so the UI shows no stale
            // entries while the fetch runs. The continuation adds vehicles on the main thread.
            // It is not caught by this try block, so it logs a failed fetch itself.
            this.GetLocationVehicles().ContinueWith(
            v => Device.BeginInvokeOnMainThread(async () =>
            {
                List<Vehicle> _resultsDT;
                try
                {
                    // Awaiting the finished task rethrows a fetch failure here, so the failure is
                    // logged and nothing is added.
                    _resultsDT = await v;
                }
                catch (Exception ex)
                {
                    ActivityLogger.WriteError("Error", Logger, ex.Message, ex.StackTrace);
                    return;
                }

                // A newer load has replaced the list; its own continuation fills that one.
                if (Vehicles != vehicles)
                {
                    return;
                }

                foreach (Vehicle vehicle in _resultsDT)
                {
                    // store the vehicle in the list
                    Vehicles.Add(vehicle);

                    // store the vehicle on the user's local device
                    SaveMyVehicle(vehicle);
                }

                // With exactly one vehicle, the index is set so it is preselected.
                if (Vehicles.Count == 1)
                {
                    SelectVehicle(Vehicles[0]);
                }
            })).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            ActivityLogger.WriteError("Error", Logger, ex.Message, ex.StackTrace);
        }
    }

    /// <summary>
    /// Trace: v true clears the text, turns the color white, sets the max length to 1 and sets
    /// InOverride to true. v false with OverrideText "ABC" restores the default color and sets the
    /// max length to 6, but leaves InOverride as it was.
    /// </summary>
    private void OverrideChange(bool v)
    {
        try
        {
            this.Logger = "OverrideChange - " + v;

            if (v)
            {
                //this will either clear the text when there is a long press,
                //or reset all of the overrides after a successful save.
                OverrideText = null;
                OverrideColor = Color.White;
            }
            else
            {
                OverrideColor = Color.Default;
            }

            // The current override state is stored in the application properties whatever the
            // text.
            Application.Current.Properties["OverrideEnabled"] = v;

            OverrideMaxLength = (OverrideText == null) ? 1 : 6;

            if (OverrideText == null)
            {
                InOverride = v;
            }
        }
        catch (Exception ex)
        {
            ActivityLogger.WriteError("Error", Logger, ex.Message, ex.StackTrace);
        }
    }

    /// <summary>
    /// Runs after SelectCustomer in the customer-search callback. A null customer leaves
    /// OverrideText unchanged.
    /// </summary>
    private void ProcessOnPageSelected(object source, Customer customer)
    {
        try
        {
            if (customer != null)
            {
                OverrideText = customer.Name;
            }

            HandleOfflineMode();
        }
        catch (Exception ex)
        {
            ActivityLogger.WriteError("Error", Logger, ex.Message, ex.StackTrace);
        }
    }
}
}
