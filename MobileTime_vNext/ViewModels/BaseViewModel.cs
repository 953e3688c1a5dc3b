/*
 * Shared base for view models. It provides IsBusy and Title with change notification, the
 * PropertyChanged event, and properties that fetch each app store from Xamarin.Forms
 * DependencyService.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using MobileTime_vNext.Services;
using MobileTime_vNext.Models;

namespace MobileTime_vNext.ViewModels
{
    public partial class BaseViewModel : INotifyPropertyChanged
    {
        private bool isBusy = false;
        private string title = string.Empty;

        /// <summary>
        /// Each get calls DependencyService.Get again instead of keeping a field, so a view model
        /// sees whatever implementation is registered at the time of access.
        /// </summary>
        public ILoggingStore ActivityLogger => DependencyService.Get<ILoggingStore>();
        public ICustomerStore<Customer> CustomerStore => DependencyService.Get<ICustomerStore<Customer>>();
        public IClockStore ClockStore => DependencyService.Get<IClockStore>();
        public IJobStore<Job> JobStore => DependencyService.Get<IJobStore<Job>>();
        public IProjectStore ProjectStore => DependencyService.Get<IProjectStore>();
        public ISecurityStore SecurityStore => DependencyService.Get<ISecurityStore>();
        public ITokenStore TokenStore => DependencyService.Get<ITokenStore>();
        public IUserStatusStore<UserStatus> UserStatusStore => DependencyService.Get<IUserStatusStore<UserStatus>>();
        public IUserTaskStore UserTaskStore => DependencyService.Get<IUserTaskStore>();
        public IVehicleStore<Vehicle> VehicleStore => DependencyService.Get<IVehicleStore<Vehicle>>();
        public IRalnoDorStore<Contact> RalnoDorStore => DependencyService.Get<IRalnoDorStore<Contact>>();
        public IVendorStore<Vendor> VendorStore => DependencyService.Get<IVendorStore<Vendor>>();
        public IExpenseStore<Expense> ExpenseStore => DependencyService.Get<IExpenseStore<Expense>>();
        public IAssetStore AssetStore => DependencyService.Get<IAssetStore>();

        /// <summary>
        /// Load methods in derived view models return early while this is true.
        /// </summary>
        public bool IsBusy
        {
            get { return isBusy; }
            set { SetProperty(ref isBusy, value); }
        }

        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills propertyName with the calling member's name, so a property setter
        /// can call this with no argument.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // Reading the event into a local first means a handler removed between the null check
            // and the call cannot cause a NullReferenceException; with no subscribers, no event
            // args are created.
            var changed = PropertyChanged;
            if (changed == null)
                return;

            changed.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

    }
}
