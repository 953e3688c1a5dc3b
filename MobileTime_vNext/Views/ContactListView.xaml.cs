/*
 * Code-behind for a contact list page that creates its ContactViewModel over a new PageService and
 * passes search text, selection, call, message, email and pull-to-refresh on to view model
 * commands. Each appearance reapplies the current search text, so returning to the page keeps the
 * list filtered as before.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MobileTime_vNext.ViewModels;

using Plugin.Connectivity;
using Xamarin.Forms.PlatformConfiguration;

namespace MobileTime_vNext.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactListView : ContentPage
    {
        ContactViewModel viewModel;

        public ContactListView()
        {
            InitializeComponent();
            BindingContext = viewModel = new ContactViewModel(new PageService());
        }

        protected override void OnAppearing()
        {
            // The entry may still be empty or null on the first appearance; FilterList receives
            // the text unchanged.
            viewModel.FilterList(txtContact.Text);
        }

        public ContactViewModel ViewModel
        {
            set
            {
                viewModel = value;
                BindingContext = value;
            }
        }

        private void OnContact_TextChanged(object sender, TextChangedEventArgs e)
        {

            viewModel.FilterList(txtContact.Text);
        }

        private void ContactList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Selection is not cleared here, so tapping the already selected contact raises no new
            // event.
            viewModel.OnSelectContactCommand.Execute(e.SelectedItem);
        }

        private void Call_Clicked(object sender, EventArgs e)
        {
            viewModel.OnCallCommand.Execute(null);
        }

        private void Message_Clicked(object sender, EventArgs e)
        {
            viewModel.OnMessageCommand.Execute(null);
        }

        private void Email_Clicked(object sender, EventArgs e)
        {
            viewModel.OnEmailCommand.Execute(null);
        }

        protected void ListItems_Refreshing(object sender, EventArgs e)
        {
            viewModel.OnRefershCommnd.Execute(null);
        }
    }
}
