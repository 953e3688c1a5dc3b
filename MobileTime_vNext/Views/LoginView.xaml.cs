/*
 * Code-behind for a login page. A tap runs the LoginViewModel's login command, and the view
 * model's AuthFailed event is routed to OnAuthenticationCompleted as a failure, which shows an
 * unauthorized-access alert.
 */
using MobileTime_vNext.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MobileTime_vNext.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginView : ContentPage
    {
        public LoginView(LoginViewModel viewModel)
        {
            InitializeComponent();
            ViewModel = viewModel;
            viewModel.AuthFailed += (sender, e) => OnAuthenticationCompleted(false, null);
        }
        private void OnTapGestureRecognizerTapped(object sender, EventArgs args)
        {
            ((LoginViewModel)BindingContext).LoginCommand.Execute(null);
        }

        public LoginViewModel ViewModel
        {
            set { this.BindingContext = value; }
        }

        /// <summary>
        /// Only the failed case acts, and a success with its token does nothing here. Exceptions
        /// thrown while starting the alert are swallowed, and the Retry or Quit choice is not read
        /// here.
        /// </summary>
        public void OnAuthenticationCompleted(bool isAuthenticated, string token)
        {
            if (!isAuthenticated)
            {
                try
                {
                    Application.Current.MainPage.DisplayAlert("Unauthorized Access", @"You have not been authorized to use this application. Please log in with a different Microsoft account or contact your system administrator for access.", "Retry", "Quit");
                }
                catch
                {
                }
            }
        }
    }
}
