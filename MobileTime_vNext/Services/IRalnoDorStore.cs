/*
 * Declares an async store over a caller-chosen type, here named Contact, that updates a subscriber
 * and returns subscriber and phone-book lists.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MobileTime_vNext.Services
{
    public interface IRalnoDorStore<Contact>
    {
        Task<Contact> UpdateSubscriber(Contact contact);

        Task<List<Contact>> GetSubscriber(Contact contact);

        Task<List<Contact>> GetPhoneBook(Contact contact);
    }
}
