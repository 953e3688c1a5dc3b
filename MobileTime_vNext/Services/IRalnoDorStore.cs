using System.Collections.Generic;
using System.Threading.Tasks;

namespace MobileTime_vNext.Services
{
    /// <summary>
    /// Contact store, generic over the contact type. Each call takes a contact as its query or
    /// payload.
    /// </summary>
    public interface IRalnoDorStore<Contact>
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        Task<Contact> UpdateSubscriber(Contact contact);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        Task<List<Contact>> GetSubscriber(Contact contact);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        Task<List<Contact>> GetPhoneBook(Contact contact);
    }
}
