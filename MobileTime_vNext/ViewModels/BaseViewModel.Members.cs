using System.Collections.Generic;
using System.Runtime.CompilerServices;
using MobileTime_vNext.Classes;
using MobileTime_vNext.Data;
using MobileTime_vNext.Models;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Plugin.Connectivity;
using Xamarin.Forms;

namespace MobileTime_vNext.ViewModels
{
    public partial class BaseViewModel
    {
        /// <summary>
        /// The local database (the dashboard's data manager).
        /// </summary>
        protected AppDatabase _DBMgr => App.Database;

        /// <summary>
        /// The sign-in library's helpers: settings and checks, the authenticator, the app's
        /// registration, the user data access, the signed-in user and the permissions.
        /// </summary>
        protected static ClientLibrary _CL => ClientLibrary.Current;
        protected static UserAuthenticator _UA { get; } = new UserAuthenticator();
        protected static AppLogin _AL { get; } = new AppLogin();
        protected static UserDataAccess _UserDA { get; } = new UserDataAccess();
        protected User _User { get; } = new User();
        protected static IPermissions _PS => CrossPermissions.Current;

        /// <summary>
        /// Navigation of the page on screen.
        /// </summary>
        public INavigation Navigation => Application.Current.MainPage.Navigation;

        /// <summary>
        /// Sets the field and raises PropertyChanged when the value changed; true when it did.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = "")
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected void ShowLoader() => IsBusy = true;

        protected void HideLoader() => IsBusy = false;

        protected void IsLoadingTrans(bool loading) => IsBusy = loading;

        protected bool IsInternet() => CrossConnectivity.Current.IsConnected;

        /// <summary>
        /// Tells the user that the server can't be reached.
        /// </summary>
        protected void CannotConnect()
        {
            Device.BeginInvokeOnMainThread(async () =>
                await Application.Current.MainPage.DisplayAlert("Cannot connect", "No connection to the server. Please try again later.", "OK"));
        }
    }
}
