using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Threading.Tasks;
using MobileTime_vNext.Models;
using Xamarin.Forms;

namespace MobileTime_vNext.ViewModels
{
    public partial class ContactViewModel
    {
        public void FilterList(string filter) => LoadContactsCommand.Execute(filter);

        /// <summary>
        /// No filter asks for the whole phone book (and fills the dashboard's contact table),
        /// a filter asks for the matching subscribers. A reply for a filter that has since
        /// changed is dropped; no rows show as an empty list. A new list has no selection.
        /// </summary>
        private async Task LoadContactsAsync(string filter)
        {
            _filteredText = filter;
            IsBusy = true;
            try
            {
                var query = new Contact { Name = filter };
                var list = (string.IsNullOrEmpty(filter) ? await RalnoDorStore.GetPhoneBook(query) : await RalnoDorStore.GetSubscriber(query)) ?? new List<Contact>();
                if (_filteredText != filter)
                    return;
                _SelectedContact = null;
                Contacts = new ObservableCollection<Contact>(list);
                OnPropertyChanged(nameof(IsNotEmptyData));
                if (string.IsNullOrEmpty(filter))
                    await App.Database.SaveContactsAsync(list);
            }
            catch (HttpRequestException)
            {
                CannotConnect();
            }
            catch (Exception ex)
            {
                await _pageService.DisplayAlert("Error", ex.Message, "OK");
            }
            finally
            {
                if (_filteredText == filter)
                    IsBusy = false;
            }
        }

        private async Task SelectContactAsync(Contact c) => _SelectedContact = c;

        private Task CallContactAsync() => OpenContactAsync("tel:", _SelectedContact?.PhoneNumber);

        private Task EmailContactAsync() => OpenContactAsync("mailto:", _SelectedContact?.Email);

        private Task MessageContactAsync() => OpenContactAsync("sms:", _SelectedContact?.PhoneNumber);

        /// <summary>Reloads the list for the current filter.</summary>
        private Task SelectContactsAsync() => LoadContactsAsync(_filteredText);

        private async Task OpenContactAsync(string scheme, string address)
        {
            if (_SelectedContact == null)
                await _pageService.DisplayAlert("Alert", "Please select a contact first.", "OK");
            else if (string.IsNullOrWhiteSpace(address))
                await _pageService.DisplayAlert("Alert", "The selected contact has no address for this.", "OK");
            else
                Device.OpenUri(new Uri(scheme + address.Replace(" ", "")));
        }
    }
}
