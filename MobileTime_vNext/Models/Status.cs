/*
 * Work-status codes: 0 is Unavailable and 1 is Available.
 */
namespace MobileTime_vNext.Models
{
    public enum Status
    {
        Unavailable = 0,
        Available = 1
    }
}
