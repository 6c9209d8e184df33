/*
 * Asynchronously fetches a stub's string content by name or numeric id.
 */
using System.Threading.Tasks;

namespace PririVo.Tricks.Data.Domain.Interfaces
{
    public interface IStubRepository
    {
        Task<string> GetStubAsync(string stubName);
        Task<string> GetStubAsync(int stubId);
    }
}
