/*
 * Backs an expense-entry page. It gathers a receipt photo, vendor, amount or gallons, expense
 * type, customer and job, checks them, and posts the expense as JSON to the API. On success it
 * stores the receipt image on the device and raises ExpenseSaved. The vendor, job and customer
 * pickers are separate pages, opened modally on a phone and pushed onto the navigation stack
 * elsewhere. Their selection events come back to handlers here, which fill VendorName,
 * SelectedCustomer and SelectedJob, reload ExpenseTypes and close the page. TaskId should be set
 * before a vendor search or a save, because both put it into their requests.
 */
using MobileTime_vNext.Models;
using MobileTime_vNext.Services;
using MobileTime_vNext.Views;
using Newtonsoft.Json;
using Plugin.Media;
using System;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Plugin.Connectivity;

namespace MobileTime_vNext.ViewModels
{
    /// <summary>
    /// Holds the expense form's state. Most commands raise IsLoading while they work and clear it
    /// at the end, including on their caught error paths.
    /// </summary>
    public class ExpenseViewModel : BaseViewModel
    {       
        /// <summary>
        /// Raised only after the server accepts a save, ExpenseID is set and the image file is
        /// written; subscribers can then read ExpenseID.
        /// </summary>
        public event System.EventHandler ExpenseSaved;
        /// <summary>
        /// The commands are created in the constructor. Each wraps an async method, so Execute
        /// starts the work and returns before it finishes.
        /// </summary>
        public ICommand CommandTakePhotoClick;
        public ICommand CommandPickPhotoClick;
        public ICommand CommandShowVendorSearch;
        public ICommand CommandSaveExpense;
        public ICommand CommandResetExpense;
        public ICommand CommandExpenseChange;
        public ICommand CommandJobSearchView;
        public ICommand CommandRefreshJobSelection;

        #region private properties
        /// <summary>
        /// Backing fields. Those of set-only properties (_taskId, _imageData, _EndMiles) are read
        /// directly by the methods below.
        /// </summary>
        private bool isLoading;
        /// <summary>
        /// Goes into the task lookup on save and into the expense-type URL after a vendor is
        /// chosen.
        /// </summary>
        private int _taskId;
        private ImageSource imageSource;
        /// <summary>
        /// The receipt bytes sent in the payload and written to the device after a successful save.
        /// The photo commands and the Photo property fill it.
        /// </summary>
        private byte[] _imageData;    
        private string _vendorName;
        private string _ReceiptNumber;
        private string _PageTitle;
        private double? _Amount;
        private double? _Gallons;
        private bool _IsGasReciept;
        private int? _EndMiles;
        private ObservableCollection<ExpenseType> _ExpenseTypes;
        private ExpenseType _SelectedExpenseType;
        private MobileTime_vNext.Models.Customer _selectedCustomer;
        private MobileTime_vNext.Models.Job _selectedJob;
        private Models.Image _Photo;
        /// <summary>
        /// The last job chosen through ExecuteCustomerJobSelectionChanged.
        /// ExecuteRefreshJobSelection copies it into SelectedJob.
        /// </summary>
        private MobileTime_vNext.Models.Job _jobSearchJob;
        #endregion
   
        #region setter getter
        public bool IsLoading { get { return isLoading; } set { isLoading = value; OnPropertyChanged("IsLoading"); } }
        public int TaskId { set { _taskId = value; OnPropertyChanged("TaskId"); } }       
        public ImageSource ImageSource { set { imageSource = value; OnPropertyChanged("ImageSource"); } }
        /// <summary>
        /// Set-only, so the save reads _imageData directly.
        /// </summary>
        public byte[] imageData { set { _imageData = value; OnPropertyChanged("imageData"); } }   
        public string VendorName { get { return _vendorName; } set { _vendorName = value; OnPropertyChanged("VendorName"); } }
        public string ReceiptNumber { get { return _ReceiptNumber; } set { _ReceiptNumber = value; OnPropertyChanged("ReceiptNumber"); } }
        public string PageTitle { get { return _PageTitle; } set { _PageTitle = value; OnPropertyChanged("PageTitle"); } }
        public double? Amount { get { return _Amount; } set { _Amount = value; OnPropertyChanged("Amount"); } }
        public double? Gallons { get { return _Gallons; } set { _Gallons = value; OnPropertyChanged("Gallons"); } }
        public bool IsGasReciept { get { return _IsGasReciept; } set { _IsGasReciept = value; OnPropertyChanged("IsGasReciept"); } }
        /// <summary>
        /// Stored and announced only; the save payload never reads it.
        /// </summary>
        public int? EndMiles { set { _EndMiles = value; OnPropertyChanged("EndMiles"); } }
        /// <summary>
        /// Choosing a type also decides whether the form is a gas receipt: a type with IsFuel true
        /// sets IsGasReciept, and null or any other type clears it. The save's checks branch on
        /// that flag.
        /// </summary>
        public ExpenseType SelectedExpenseType { get { return _SelectedExpenseType; } set { _SelectedExpenseType = value; IsGasReciept = value?.IsFuel == true; OnPropertyChanged("SelectedExpenseType"); } }
        public MobileTime_vNext.Models.Customer SelectedCustomer { get { return _selectedCustomer; } set { _selectedCustomer = value; OnPropertyChanged("SelectedCustomer"); } }
        public MobileTime_vNext.Models.Job SelectedJob { get { return _selectedJob; } set { _selectedJob = value; OnPropertyChanged("SelectedJob"); } }
        public ObservableCollection<ExpenseType> ExpenseTypes { private set; get; }
        /// <summary>
        /// The receipt photo; its bytes are what the save keeps.
        /// </summary>
        public Models.Image Photo { get { return _Photo; } set { _Photo = value; imageData = value?.BitmapData; } }
        /// <summary>
        /// The saved expense's id; 0 until the save.
        /// </summary>
        public long ExpenseID { get; set; }
        public string Location { get; set; }
        /// <summary>
        /// The device's position, "latitude,longitude".
        /// </summary>
        public string CurrentLocation => FormattableString.Invariant($"{Settings.MobileLatitude},{Settings.MobileLongitude}");
        public int PunchInLocationType { get; set; }
        /// <summary>
        /// Vendors can't be searched: the device is offline. Message and Cancel then tell the user.
        /// </summary>
        public bool ShowPopup => !IsInternet();
        public string Message => "Please check your internet connection";
        public string Cancel => "OK";
        public bool ShowVendorPopup { get; set; }
        /// <summary>
        /// Reloads the account codes (the expense types of no particular vendor).
        /// </summary>
        public ICommand CommandLoadAccountCodes { get; }
        /// <summary>
        /// Kept so the job search's selection can be detached from this view model.
        /// </summary>
        public JobsSearchViewModel JobSearch { get; set; }
        #endregion
        /// <summary>
        /// A fixed tag string set in the constructor.
        /// </summary>
        private string Logger;
        /// <summary>
        /// Supplies alerts, modal pushes and pops, and the top-modal lookup used when closing
        /// search pages.
        /// </summary>
        private IPageService _pageService;

        /// <summary>
        /// Wires each command to its async method and starts with an empty ExpenseTypes collection,
        /// which FetchStringData or a vendor choice fills later.
        /// </summary>
        public ExpenseViewModel(IPageService pageService)
        {

            this.ExpenseTypes = new ObservableCollection<ExpenseType>();
            this.CommandTakePhotoClick = new Command(async () => await ExecuteTakePhotoClick());
            this.CommandPickPhotoClick = new Command(async () => await ExecutePickPhotoClick());         
            this.CommandShowVendorSearch = new Command(async () => await ExecuteShowVendorSearch());
            this.CommandSaveExpense = new Command(async () => await ExecuteSaveExpense());
            this.CommandResetExpense = new Command(async () => await ExecuteResetExpense());
            this.CommandExpenseChange = new Command<ExpenseType>(async (ExpenseType x) => await ExecuteExpenseChange(x));
            CommandJobSearchView = new Command(async () => await ExecuteJobSearchView());
            this.CommandRefreshJobSelection = new Command(async () => await ExecuteRefreshJobSelection());
            this.CommandLoadAccountCodes = new Command(async () => await GetAccountCode());
            this.Logger = "[MUI][v1.1][Expense ViewModel]";
            _pageService = pageService;
           

            IsLoading = false;
        }

        private async Task ExecuteTakePhotoClick()
        {
           
            // The media plugin must be initialised before its camera flags are read.
            await CrossMedia.Current.Initialize();

            // Stops with an alert when the device cannot take photos or has no camera.
            if (!CrossMedia.Current.IsTakePhotoSupported || !CrossMedia.Current.IsCameraAvailable)
            {
                await _pageService.DisplayAlert("No Camera", ":( No camera Available", "OK");
                return;
            }

            // Medium size at 80% quality keeps the image small, since its bytes travel in the JSON
            // payload.
            MediaFile file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
            {
                PhotoSize = PhotoSize.Medium,
                CompressionQuality = 80
            });

            // A cancelled capture returns null and leaves the current image unchanged.
            if (file != null)
            {
                // The preview opens a new stream each time it loads. The saved bytes come from a
                // separate stream passed through the orientation helper.
                ImageSource = ImageSource.FromStream(() => file.GetStream());
                imageData = ImageOrientatation.FixUIImageOrientation(file.GetStream(), true);                
            }
        }

        /// <summary>
        /// Same as taking a photo, but picks from the gallery with no camera check. A cancelled
        /// pick leaves the image unchanged.
        /// </summary>
        private async Task ExecutePickPhotoClick()
        {
           

            MediaFile file = await CrossMedia.Current.PickPhotoAsync();

            if (file != null)
            {
                ImageSource = ImageSource.FromStream(() => file.GetStream());
                imageData = ImageOrientatation.FixUIImageOrientation(file.GetStream(), true);                
            }
        }    
      

        /// <summary>
        /// Checks the form, builds an Expense, posts it, and on success stores the image and raises
        /// ExpenseSaved. Every outcome ends with IsLoading cleared, including the catch.
        /// </summary>
        private async Task ExecuteSaveExpense()
        {          
            try {
                    IsLoading = true;

                    await Task.Delay(500);

                    // Every check writes to the same ErrorMessage, so only the last failing one is
                    // shown. For example, a missing amount plus a missing expense type shows only
                    // "Expense Type is required".
                    string ErrorMessage = "";

                    bool IsValid = true;
                    double GasGallon = 0;
                               

                // A zero amount always fails. A null amount fails only for a non-gas receipt.
                // Example: a gas receipt with Amount null passes here, but with Amount 0 it fails.
                if ((this.Amount == null && !this.IsGasReciept) || this.Amount == 0)
                {
                    ErrorMessage = "Amount is required";
                    IsValid = false;
                }

                // A gas receipt also needs non-zero gallons, a job or a customer, and a receipt
                // number. Any other receipt needs only the receipt number.
                if (this.IsGasReciept)
                {
                    GasGallon = this.Gallons ?? 0;

                    if (this.Gallons == null || GasGallon == 0)
                    {
                        ErrorMessage = "Gallons/Galleons is required";
                        IsValid = false;
                    }

                   

                    if (this.SelectedJob == null && this.SelectedCustomer == null)
                    {
                        ErrorMessage = "Job/Customer is required";
                        IsValid = false;
                    }

                    // Only null counts as missing. An empty or blank receipt number passes unless
                    // ValidateField has already turned it into null.
                    if (this.ReceiptNumber == null)
                    {
                        ErrorMessage = "Receipt Number is required";
                        IsValid = false;
                    }
                }
                else
                {

                    if (this.ReceiptNumber == null)
                    {
                        ErrorMessage = "Receipt Number is  required";
                        IsValid = false;
                    }


                }




                if (this.SelectedExpenseType == null)
                {
                    ErrorMessage = "Expense Type is required";
                    IsValid = false;
                }





                    // Every input needed below has passed the checks above, including
                    // SelectedExpenseType, which is read without a null check.
                    if (IsValid)
                    {
                        int _customerId = 0;
                        int _jobId;
                        int _vendorId;
                        string _reference;
                        int? _eqmtId;
                        double? _totalMiles;
                        int _expenseTypeId;
                        int? _laborTypeId = null;
                        bool _IsBillable;
                        int _sourceId;
                        int _apPayment;

                        _IsBillable = false;
                        // Fixed values for an entry made on the phone: mobile source and a default
                        // AP payment of 0.
                        _sourceId = (int)Reference.ExpenseSourceType.MOBILE; //Source From Mobile
                        _apPayment = 0; // Default             
                        _reference = this.ReceiptNumber;
                        // A selected job wins over a separately selected customer, because the
                        // customer id is then the job's own CustomerId. With neither selected,
                        // both ids stay 0.
                        _jobId = (this.SelectedJob == null) ? 0 : this.SelectedJob.ID;
                       
                        _customerId = (this.SelectedJob == null) ? (this.SelectedCustomer == null ? 0 : this.SelectedCustomer.NameID) : this.SelectedJob.CustomerId ?? 0;
                        
                        


                         // The expense is billable when it resolves to a job or a customer.
                         // Example: no job and customer NameID 12 gives job 0, customer 12,
                         // billable. Job ID 5 with a null CustomerId gives job 5, customer 0,
                         // still billable.
                         if(_jobId > 0)
                        {
                            _IsBillable = true;
                        }
                        else if(_customerId>0)
                        {
                            _IsBillable = true;
                        }

                        // The vendor goes only by name: vendor id 0, and no equipment or mileage.
                        _vendorId = 0;
                        
                        _eqmtId = null;
                        _totalMiles = null;

                        // The task item for _taskId supplies apEmplid, sent as CustomerEmployeeId.
                        var responseStatus = await DependencyService.Get<IObtainTask>().GetTaskItemResponse(_taskId);
                        var _url = MTGeneral.MT_API_URI + "/api/Expense/SaveExpense";

                       _expenseTypeId = this.SelectedExpenseType.IX_ExpenseType;


                        Expense _payload = new Expense();

                        _payload.CustomerId = _customerId;
                        _payload.JobId = _jobId;
                        _payload.VendorId = _vendorId;
                        _payload.VendorInvoiceNbr = _reference;
                        _payload.VendorName = this.VendorName;
                        _payload.EquipmentId = _eqmtId;
                        _payload.TotalMiles = _totalMiles;
                        _payload.CustomerEmployeeId = responseStatus.apEmplid;
                        _payload.ExpenseType = _expenseTypeId; 
                        // A gas receipt may come without an amount; it sends 0.
                        _payload.ReceiptAmt = this.Amount ?? 0;
                        _payload.Gallons = this.Gallons??0; //Gas Reciept
                        _payload.IsBillable = _IsBillable;
                        _payload.SourceId = _sourceId;
                        _payload.APPayment = _apPayment;
                        _payload.LaborTypeId = _laborTypeId;
                        _payload.Image = _imageData;
                        _payload.IsGasReciept = this.IsGasReciept;

              
                    // Newtonsoft serialises the whole payload, receipt bytes included, into one
                    // JSON body for the POST.
                    string _postData = JsonConvert.SerializeObject(_payload);

                    //call Api
                    var dataObject = await HttpRequestHelper.httpPOST(_url, _postData, MTGeneral.constIsNotGET);

                    // A null response and a response that did not succeed both get the same
                    // generic alert. The form keeps its values so the user can retry.
                    if (dataObject != null)
                    {
                        if (dataObject.Succeeded)
                        {

                            IFileSystem _fileHandler =  DependencyService.Get<IFileSystem>();
                            // The image is stored only after the server accepts the expense, under
                            // the value the server returned. A failed save leaves no file; the
                            // receipt also went to the server with the expense.
                            ExpenseID = Convert.ToInt64(dataObject.Value);
                            await _fileHandler.SaveImage(dataObject.Value.ToString(), _imageData);
                          

                            //Network call sucessful. Process the response
                            ExpenseSaved?.Invoke(this, new EventArgs());

                        }
                        else
                        {
                            await _pageService.DisplayAlert("Error", "An error occurred while processing ", "Ok");
                        }
                    }
                    else
                    {
                        await _pageService.DisplayAlert("Error", "An error occurred while processing ", "Ok");
                    
                }

                    }
                    else
                    {
                        // Invalid input sends nothing and shows the last message collected above.
                        await _pageService.DisplayAlert("Invalid data", ErrorMessage, "Ok");
                    }

                    IsLoading = false;
            }
            catch (Exception ex)
            {
                // Any exception, from the task lookup, the POST or the file write, ends here with
                // the shared error text. ExpenseSaved is not raised.
                await _pageService.DisplayAlert("Oops", MTGeneral.ErrorMessage, "Ok");
                IsLoading = false;
            }

        }
        /// <summary>
        /// Clears the form for a new entry. Setting Photo to null also clears the image bytes
        /// through its setter, and clearing SelectedExpenseType clears IsGasReciept. ExpenseTypes
        /// and TaskId are kept.
        /// </summary>
        private async Task ExecuteResetExpense()
        {
            IsLoading = true;
            ImageSource = null;
            Photo = null;
            VendorName = null;
            ReceiptNumber = null;
            Amount = null;
            Gallons = null;
            EndMiles = null;
            SelectedExpenseType = null;
            SelectedCustomer = null;
            SelectedJob = null;
            ExpenseID = 0;
            this.IsLoading = false;
        }

        /// <summary>
        /// Opens a fresh vendor search each time and subscribes to its VendorSelected event. The
        /// view model and page are created here and not kept.
        /// </summary>
        private async Task ExecuteShowVendorSearch()
        {
            IsLoading = true;
            await Task.Delay(100);

            var _vendorSearch = new VendorSearchViewModel(_pageService);
            VendorSearchView _vendorPage = new VendorSearchView(_vendorSearch);
            _vendorPage.Title = "Vendors";
            _vendorSearch.VendorSelected += VendorSearch_VendorSelectionEvent;
           

            // On a phone the page goes inside its own NavigationPage as a modal, so it has a title
            // bar. Elsewhere it is pushed onto the current stack.
            if (DependencyService.Get<ISystemHelper>().GetTargetDeviceIdiom() == TargetIdiom.Phone)
            {
                await Navigation.PushModalAsync(new NavigationPage(_vendorPage));
            }
            else
            {
                await Navigation.PushAsync(_vendorPage);
            }

            IsLoading = false;
        }
        /// <summary>
        /// Handles a vendor pick. It records the name, closes the vendor page, then reloads the
        /// expense types for that vendor's relation type. A customer-contact vendor also loads its
        /// customer and leads on to job selection.
        /// </summary>
        private async void VendorSearch_VendorSelectionEvent(object source, Vendor Vendor)
        {
            
               
                // A null vendor clears the name.
                VendorName = Vendor?.Name;
            // The vendor page closes the way it was opened: modal on a phone, from the stack
            // elsewhere.
            if (DependencyService.Get<ISystemHelper>().GetTargetDeviceIdiom() == TargetIdiom.Phone)
            {
                await Navigation.PopModalAsync();
            }
            else
            {
                await Navigation.PopAsync();
            }
            // A bypass vendor keeps only the name. The expense types and the selections stay as
            // they were.
            if (Vendor != null && Vendor.byPass)
            {
                IsLoading = false;
                return;
            }
          
                if (Vendor != null && !Vendor.byPass)//By Pass Does Not Have Any Relation Type
                {
                    // Stays 0 when RelationType matches neither the vendor nor the
                    // customer-contact value; that 0 then goes into the URL.
                    int _vendorTypeCode = 0;

                    if (Vendor.RelationType.ToUpper() == Reference.VendorRelationType.VENDOR)
                    {
                        _vendorTypeCode = (int)Reference.VendorType.Vendor;
                    }
                    else if (Vendor.RelationType.ToUpper() == Reference.VendorRelationType.CUSTOMER_CONTACT)
                    {
                        _vendorTypeCode = (int)Reference.VendorType.Customer;
                    }

                    // Cleared before the request, so a failed fetch leaves no types to pick.
                    ExpenseTypes.Clear();

                    int _checkMaster = 1;
                    // The path segments are the task id, a literal "null", the master flag 1,
                    // another "null", and the vendor type code.
                    var _url = MTGeneral.MT_API_URI + "/api/Expense/GetExpenseType/" + _taskId + "/null/" + _checkMaster + "/null/"+ _vendorTypeCode;
                    //call Api 
                    var dataObject = await HttpRequestHelper.httpGET(_url, "GET");

                    if (dataObject != null)
                    {
                        if (dataObject.Succeeded)
                        {
                            //Network call sucessful. Process the response
                            var serializeData = dataObject.Value.ToString();
                       

                            // The response value is JSON text of an ExpenseType array. Each item
                            // is appended to the bound collection.
                            var ExpenseListResponse = JsonConvert.DeserializeObject<ExpenseType[]>(serializeData);
                            if (ExpenseListResponse != null)
                            {
                            ExpenseTypes.ToList().RemoveAll(x => x.etcl_reimbursable == 0);
                                foreach (var y in ExpenseListResponse)
                                {
                                ExpenseTypes.Add(y);
                                }                                    
                            }

                        }
                        else
                        {
                            await _pageService.DisplayAlert("Error", "An error occurred while fetching expenses: Code:" + dataObject.Code + ", Message:" + dataObject.Message, "Ok");
                        }
                    }
                    else
                    {
                        await _pageService.DisplayAlert("Error", "An error occurred while fetching expenses ", "Ok");
                    }

                   
                    // Looks in the freshly loaded list for the type whose IX_ExpenseType equals
                    // the numeric value of VendorType.Customer. It is null when the list has no
                    // such type or the fetch failed.
                    ExpenseType _expenseType = ExpenseTypes.FirstOrDefault(x => x.IX_ExpenseType == (int)Reference.VendorType.Customer);

                // Only a customer-contact vendor goes on to load the customer that apCustomerId
                // points to.
                if (Vendor.RelationType.ToUpper() == Reference.VendorRelationType.CUSTOMER_CONTACT)
                {
                    

                    //Get Associated Customer Object 
                    var _url1 = MTGeneral.MT_API_URI + "/api/Customer/GetCustomerInfo/" + Vendor.apCustomerId + "";
                                                        

                    //call Api
                    var dataObject1 = await HttpRequestHelper.httpGET(_url1, "GET");

                    if (dataObject1 != null)
                    {
                        if (dataObject1.Succeeded)
                        {
                            //Network call sucessful. Process the response
                            var serializeData = dataObject1.Value.ToString();
                            
                            var CustomerResponse = JsonConvert.DeserializeObject<MobileTime_vNext.Models.Customer>(serializeData);



                            if (CustomerResponse != null)
                            {
                               
                                // The customer comes straight from the server, and the expense
                                // type becomes the customer type found above, which may be null.
                                this.SelectedCustomer = CustomerResponse;
                                this.SelectedExpenseType = _expenseType;
                                bool _showSearchView = false;
                                // Passing false skips the check that a job or customer is
                                // selected, so the job search opens for this customer.
                                await ExecuteJobSearchView(false);

                                // Decides the job. A single-job customer takes jobs[0]. A
                                // multi-job customer with exactly one job takes it unless that job
                                // is a bypass one. Any other multi-job customer goes on to the
                                // customer search.
                                if (this.SelectedCustomer.IsMultipleJobs)
                                {
                                    _showSearchView = true;
                                     if (this.SelectedCustomer.jobs.Length == 1)
                                    {
                                        if (this.SelectedCustomer.jobs[0].byPass)
                                        {
                                          _showSearchView = true;                                       
                                        }
                                        else
                                        {
                                          this.SelectedJob = this.SelectedCustomer.jobs[0];
                                           _showSearchView = false;
                                         }

                                    }
                                    
                                }
                                else
                                {
                                    // Assumes a single-job customer's jobs array has at least one
                                    // entry.
                                    this.SelectedJob = this.SelectedCustomer.jobs[0];
                                    _showSearchView = false;
                                }


                                if (_showSearchView)
                                {
                                   await ExecuteShowCustomerSearch(); //Customer has multiple jobs. Redirect to Job Selection Page. Do not Inclide Bypass 
                                }

                                // Closes the topmost modal when it is a NavigationPage, which is
                                // how a phone shows the job search.
                                if (_pageService.GetTopModal() != null && _pageService.GetTopModal().GetType() == typeof(NavigationPage))
                                {
                                    await _pageService.PopModalAsync();
                                }

                            }
                            else
                            {
                                await _pageService.DisplayAlert("Error", "An error occurred while fetching customer information.", "Ok");
                            }

                        }
                        else
                        {
                            await _pageService.DisplayAlert("Error", "An error occurred while fetching customer information. Code:" + dataObject1.Code + ", Message:" + dataObject1.Message, "Ok");
                        }
                    }
                    else
                    {
                        await _pageService.DisplayAlert("Error", "An error occurred while fetching customer information.", "Ok");
                    }
                }
                else
                {
                    // A plain vendor leaves the expense type empty, so the user must pick one from
                    // the list just loaded.
                    this.SelectedExpenseType = null;
                }
                   

                }
                else
                {
                // Reached only when Vendor is null. The list falls back to the static account
                // codes, the same source GetAccountCode uses, and the type is cleared.
                ExpenseTypes.Clear();
                int _checkMaster = 0;
                ExpenseTypes.ToList().RemoveAll(x => x.etcl_reimbursable == 0);
                ExpenseType[] _expenseTypesStatic = MTGeneral.getExpenseTypes(_checkMaster);

                foreach (ExpenseType _expenseStatic in _expenseTypesStatic)
                {
                    ExpenseTypes.Add(_expenseStatic);
                }

                this.SelectedExpenseType = null;

            }                
                  
        }

        /// <summary>
        /// Applies the user's expense-type pick. The customer type needs an open customer or job
        /// and may open the customer search. Any other type is set at once, and null does nothing.
        /// </summary>
        private async Task ExecuteExpenseChange(ExpenseType x)
        {
           

                if (x != null)
                {

                    // Compared by the numeric value of VendorType.Customer, as in the vendor
                    // handler.
                    if (x.IX_ExpenseType == (int)Reference.VendorType.Customer)
                    {
                      bool _showMessage = false;


                        // The selected job's status is checked first, and the customer's only when
                        // no job is selected. Either must read "IN PROGRESS OPEN" in any letter
                        // case.
                        if (this.SelectedJob != null)
                        {
                        if (!this.SelectedJob.Status.ToUpper().Equals("IN PROGRESS OPEN"))
                        {
                            _showMessage = true;
                        }
                    } else
                        {
                        if(this.SelectedCustomer != null)
                        {
                        if(!this.SelectedCustomer.Status.ToUpper().Equals("IN PROGRESS OPEN"))
                            {
                                _showMessage = true;
                            }
                        }
                        }

                    // A closed job or customer shows an alert with the type's name, and the type
                    // is not set.
                    if (_showMessage)
                    {
                        await _pageService.DisplayAlert("You selected:", x.Name, "OK");

                    }
                    else
                    {




                   // With no customer the type is not set yet. The customer search opens so the
                   // user can choose one first.
                   if (this.SelectedCustomer == null)
                    {
                            await ExecuteShowCustomerSearch(); //Customer  is not Selected. Redirect to Customer Selection Page 
                        }
                        else
                        {
                            this.SelectedExpenseType = x;
                            // A multi-job customer with more than one job also opens the customer
                            // search; with one job or fewer, the type is simply set.
                            if (this.SelectedCustomer.IsMultipleJobs)
                            {
                                if (this.SelectedCustomer.jobs.Length > 1)
                                {
                                    await ExecuteShowCustomerSearch(); //Customer has multiple jobs. Redirect to Job Selection Page. Do not Inclide Bypass 
                                }
                            }
                        }
                       
                    }
                }
                    else
                    {
                        this.SelectedExpenseType = x;
                    }
                }          

        }

        /// <summary>
        /// Opens the job search for the selected customer. If only a job is selected, it uses a
        /// customer made from that job's CustomerId and Name. Pass false to skip the check that
        /// something is selected.
        /// </summary>
        private async Task ExecuteJobSearchView(bool _requireSecondCheck=true)
        {
          
            // With nothing selected, the device speaks a prompt and the search does not open.
            if (_requireSecondCheck && _selectedJob == null && _selectedCustomer== null)
            {


                await DependencyService.Get<ISystemHelper>().Speak("Please Select Vendor First");
                return;
            }


            IsLoading = true;

            await Task.Delay(100);

            // Kept in JobSearch so the selection handlers can later detach from this instance.
            // With only a job, the search lists the jobs of the job's customer.
            this.JobSearch = new JobsSearchViewModel(this.SelectedCustomer ?? new MobileTime_vNext.Models.Customer { NameID = _selectedJob.CustomerId ?? 0, Name = _selectedJob.Name }, _pageService);
                     
            // The handler detaches itself from JobSearch once a job is picked, so each job search
            // delivers at most one pick.
            this.JobSearch.JobSelected += JobSearch_JobSelected;

            // A phone opens the page modally inside a NavigationPage; other devices push it onto
            // the stack.
            if (DependencyService.Get<ISystemHelper>().GetTargetDeviceIdiom() == TargetIdiom.Phone)
            {
                await Navigation.PushModalAsync(new NavigationPage(new JobSearchView(this.JobSearch, _pageService)));
            }
            else
            {
                await Navigation.PushAsync(new JobSearchView(this.JobSearch, _pageService));
            }

            IsLoading = false;

            
        }

        /// <summary>
        /// Handles a job pick from the job search: it keeps a real job, detaches the handler, and
        /// closes a modal search.
        /// </summary>
        private async void JobSearch_JobSelected(object source, MobileTime_vNext.Models.Job job)
        {
           
            try
            {
                IsLoading = true;

                // IDs 0 and -1 do not replace SelectedJob, so the earlier selection stays.
                if (!(job.ID == 0 || job.ID==-1))
                {
                    SelectedJob = job;
                }

                if (this.JobSearch != null)
                {
                    this.JobSearch.JobSelected -= JobSearch_JobSelected;
                }
                                         

                // Only a phone's modal NavigationPage is closed here. A search pushed onto the
                // stack is not popped by this handler.
                if (_pageService.GetTopModal() != null && _pageService.GetTopModal().GetType() == typeof(NavigationPage))
                {
                    await _pageService.PopModalAsync();//After user is done with search, took him back on expense page.
                }


                // An exception anywhere above clears IsLoading and shows the job-selection alert.
                IsLoading = false;
            }
            catch (Exception ex)
            {                
                IsLoading = false;
                await _pageService.DisplayAlert("Error", "An error occurred while selecting the job.", "Ok");
            }
        }
        /// <summary>
        /// Copies the job kept by ExecuteCustomerJobSelectionChanged into SelectedJob. This needs a
        /// current JobSearch and a kept job; otherwise nothing changes.
        /// </summary>
        private async Task ExecuteRefreshJobSelection()
        {           
                IsLoading = true;
            await Task.Delay(100);

                if (this.JobSearch != null && _jobSearchJob != null)
                {
                    this.SelectedJob = _jobSearchJob;

                }
               
                IsLoading = false;
           
            
        }
  
        /// <summary>
        /// Opens a customer search that reports back through CustomerSelectionChangeEvent.
        /// </summary>
        private async Task ExecuteShowCustomerSearch()
        {         
            IsLoading = true;
            await Task.Delay(100);

            // This instance is held only in the local variable, not in JobSearch.
            var _customerPage = new CustomerSearchViewModel(_pageService);

            _customerPage.Title = "Customers";
            // The page raises the event when a customer is picked.
            _customerPage.CustomerSelected += CustomerSelectionChangeEvent;//Old Way

          

            // On a phone the page is pushed modally through the page service without a
            // NavigationPage wrapper, unlike the vendor and job pages.
            if (DependencyService.Get<ISystemHelper>().GetTargetDeviceIdiom() == TargetIdiom.Phone)
            {
                await _pageService.PushModalAsync(new CustomerSearchView(_customerPage, _pageService));  //we may be modal page.
            }
            else
            {
               await  Navigation.PushAsync(new CustomerSearchView(_customerPage, _pageService));
        }
          

            IsLoading = false;
        }

        /// <summary>
        /// Switches to a new customer. It carries the old customer's LaborType over and picks the
        /// only job of a single-job customer. A customer with the same NameID as the current one
        /// changes nothing.
        /// </summary>
        private async Task ExecuteCustomerSelectionChanged(MobileTime_vNext.Models.Customer customer)
        {
            try
            {
                IsLoading = true;

                
                if (customer != null && SelectedCustomer != null && customer.NameID == SelectedCustomer.NameID)
                {
                    IsLoading = false;
                    return;
                }
                       
                // Read before SelectedCustomer is replaced. With no previous customer, the new one
                // gets LaborType 0.
                int _selectedLaborType = 0;
                if(SelectedCustomer !=null)
                {
                     _selectedLaborType = SelectedCustomer.LaborType;
                }
               

                SelectedCustomer = customer;

                if (SelectedCustomer != null)
                {
                    // This writes into the customer object that was passed in, not a copy.
                    SelectedCustomer.LaborType = _selectedLaborType;
                }

                         // Only a positive NameID with a single job selects jobs[0]. Otherwise
                         // SelectedJob is left as it was, not cleared.
                         if (SelectedCustomer != null && SelectedCustomer.NameID > 0)
                        {

                            if (SelectedCustomer != null && !SelectedCustomer.IsMultipleJobs)
                            {
                                SelectedJob = SelectedCustomer.jobs[0];
                            }

                        }

                        
                        IsLoading = false;
                
            }
            catch (Exception ex)
            {                
                IsLoading = false;
            }
        }
        /// <summary>
        /// Makes the chosen job current. It links the job to the selected customer, copies the
        /// job's LaborType onto the customer, and keeps the job for a later refresh.
        /// </summary>
        private async Task ExecuteCustomerJobSelectionChanged(MobileTime_vNext.Models.Job job)
        {
            try
            {
                IsLoading = true;


                // The job takes the selected customer's id, and its name when it has none, so the
                // save resolves the customer through the job. With no customer selected the job
                // keeps its own.
                job.CustomerId = SelectedCustomer?.NameID ?? job.CustomerId;

                if (job.Name == null)
                {
                    job.Name = SelectedCustomer?.Name;
                }

                // The customer's labor type follows the job just chosen.
                if (SelectedCustomer!=null)

                {
                    SelectedCustomer.LaborType = job.LaborType;
                   
                }

               

                SelectedJob = job;
               
                   
                    if (this.JobSearch != null)
                    {
                        // Kept with the page so ExecuteRefreshJobSelection can read it.
                        _jobSearchJob = job;
                    }




                IsLoading = false;
            }
            catch (Exception ex)
            {
                
                IsLoading = false;
                await _pageService.DisplayAlert("Error", "An error occurred while selecting the job.", "Ok");
            }
        }
          
      

        /// <summary>
        /// Handles a pick from the customer search. It sets the customer, resets the job, closes
        /// the page and detaches itself.
        /// </summary>
        private async void CustomerSelectionChangeEvent(object source, MobileTime_vNext.Models.Customer customer)
        {

           

            try
            {
                IsLoading = true;
                await Task.Delay(100);
               
                SelectedCustomer = customer;
                // Cleared first, so an earlier customer's job never stays with the new customer.
                SelectedJob = null; // Reset Job For New Customer       

                // A single-job customer with a positive NameID takes jobs[0]; otherwise the job
                // stays empty for the user to choose.
                if(SelectedCustomer.NameID > 0 && !SelectedCustomer.IsMultipleJobs)
                {
                    SelectedJob = SelectedCustomer.jobs[0];
                    
                }
                   
                if (DependencyService.Get<ISystemHelper>().GetTargetDeviceIdiom() == TargetIdiom.Phone)
                {
                    // A phone closes the modal without animation; other devices pop the pushed
                    // page.
                    await Navigation.PopModalAsync(false);
                }
                else
                {
                    await Navigation.PopAsync();
                }

                // Detached from the page that raised it, so it delivers no other customer.
                ((CustomerSearchViewModel)source).CustomerSelected -= CustomerSelectionChangeEvent;
                IsLoading = false;
            }
            catch (Exception ex)
            {
                await _pageService.DisplayAlert("Error", "An error occurred while fetching customer information.", "Ok");
                IsLoading = false;
            }

        }

        /// <summary>
        /// Loads the account codes when the page has none and no vendor is chosen yet (a vendor
        /// brings its own expense types).
        /// </summary>
        public async Task FetchStringData()
        {
            // Example: on first appearance with no vendor, the empty list is filled with account
            // codes. Once a vendor is named, its own types are kept.
            if (ExpenseTypes.Count == 0 && string.IsNullOrEmpty(VendorName))
                await GetAccountCode();
        }

        /// <summary>
        /// The page is on screen again, so nothing is loading for it.
        /// </summary>
        public void OnAppearing()
        {
            // Also clears a busy state left by a command that opened a search page before
            // returning.
            IsLoading = false;
        }

        /// <summary>
        /// Blank text counts as not entered, as the save's checks expect.
        /// </summary>
        public void ValidateField()
        {
            // Turns blank text into null, so the save's null checks treat spaces as missing.
            if (string.IsNullOrWhiteSpace(VendorName))
                VendorName = null;
            if (string.IsNullOrWhiteSpace(ReceiptNumber))
                ReceiptNumber = null;
        }

        /// <summary>
        /// Starts the vendor search command and returns without waiting for the page to open.
        /// </summary>
        public void UpdateVendors()
        {
            CommandShowVendorSearch.Execute(null);
        }

        /// <summary>
        /// Replaces the expense types with the account codes.
        /// </summary>
        public async Task GetAccountCode()
        {
            // The static list is read on a worker thread. The collection is cleared only
            // afterwards, so it is not empty while the list loads.
            var _expenseTypesStatic = await Task.Run(() => MTGeneral.getExpenseTypes(0));
            ExpenseTypes.Clear();
            // Replaces the whole list; any vendor-specific types loaded earlier are dropped.
            foreach (ExpenseType _expenseStatic in _expenseTypesStatic)
            {
                ExpenseTypes.Add(_expenseStatic);
            }
        }
    }
}
