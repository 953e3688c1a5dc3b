/*
 * Declares creating a project for a named customer with a description, returning a long.
 */
namespace MobileTime_vNext.Services
{
    using System.Threading.Tasks;
    using Models;

    public interface IProjectStore
    {
        System.Threading.Tasks.Task<long> CreateProjectAsync(string AuthToken, string CustomerName, string Description);
    }
}
