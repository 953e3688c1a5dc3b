/*
 * Exposes contact actions to a Xamarin.Forms view as commands, each routed through an async void
 * wrapper to the async method of matching name. Contacts raises a property change when replaced,
 * and IsNotEmptyData is derived from the current contact list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using MobileTime_vNext.Models;
using MobileTime_vNext.Views;
using MobileTime_vNext.Services;
using System.Windows.Input;

namespace MobileTime_vNext.ViewModels
{
    public partial class ContactViewModel : BaseViewModel
    {

        public string Logger;
        private IPageService _pageService;
        public List<String> IconAvailableStatus;
        public Contact _SelectedContact;
        private string _filteredText;
        private bool _IsNotEmptyData;

        public Contact SelectedContact
        {
            set => _SelectedContact = value;
        }

        public string filteredText
        {
            set => _filteredText = value;
        }

        public bool IsNotEmptyData
        {
            set => _IsNotEmptyData = value;

            // Computed from _Contacts, not from the value the setter stores: null or an empty list
            // gives false, and a list of three contacts gives true.
            get => _Contacts == null || _Contacts.Count == 0 ?   false : true ;
        }



        public ICommand OnCallCommand { get; private set; }
        public ICommand OnEmailCommand { get; private set; }
        public ICommand OnMessageCommand { get; private set; }
        public ICommand OnSelectContactCommand { get; private set; }
        public ICommand SelectContactsCommand       { get; private set; }
        public ICommand LoadContactsCommand { get; private set; }
        public ICommand OnRefershCommnd         { get; private set; }
        public ObservableCollection<Contact> _Contacts {  get;  private set; }

        public ObservableCollection<Contact> Contacts
        {
            get => _Contacts; 
            // Assigning here notifies bindings through the caller member name "Contacts"; writing
            // _Contacts directly would change the list without notification.
            private set
            {
                _Contacts = value;
                OnPropertyChanged(); 
                
            }
        }

        public ContactViewModel(IPageService pageService)
        {
            _pageService = pageService;
            OnCallCommand = new Command(CallContact);
            OnEmailCommand = new Command(EmailContact);
            OnMessageCommand = new Command(MessageContact);
            // Command<Contact> passes the command parameter, typically the tapped item, on to
            // SelectContact.
            OnSelectContactCommand = new Command<Contact>(SelectContact);
            SelectContactsCommand = new Command(GetSelectedContacts);
            LoadContactsCommand = new Command<string>(LoadContactsFromSearch);
            // Refresh and search share LoadContactsAsync: refresh passes a null filter, search
            // passes the typed text.
            OnRefershCommnd = new Command(LoadContacts);
        }
        /// <summary>
        /// These wrappers adapt Command's synchronous Action to async work, so each command returns
        /// before its task completes.
        /// </summary>
        private async void LoadContacts() => await LoadContactsAsync(null);
        private async void CallContact() => await CallContactAsync();
        private async void EmailContact() => await EmailContactAsync();
        private async void MessageContact() => await MessageContactAsync();
        private async void SelectContact(Contact c) => await SelectContactAsync(c);
        private async void LoadContactsFromSearch(string filter) => await LoadContactsAsync(filter);

        private async void GetSelectedContacts() => await SelectContactsAsync();

    }
}
