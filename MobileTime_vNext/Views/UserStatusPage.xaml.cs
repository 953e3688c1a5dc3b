/*
 * The page's two click handlers run the punch commands of the view model given to the constructor,
 * and that same view model is the page's binding context.
 */
using System;
using MobileTime_vNext.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MobileTime_vNext.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserStatusPage : ContentPage
    {
        UserStatusViewModel viewModel;

        public UserStatusPage(UserStatusViewModel viewModel)
        {
            InitializeComponent();
            BindingContext = this.viewModel = viewModel;
        }

        private void PunchIn_Clicked(object sender, EventArgs e) => viewModel.CommandPunchIn.Execute(null);

        private void PunchOut_Clicked(object sender, EventArgs e) => viewModel.CommandPunchOut.Execute(null);
    }
}
