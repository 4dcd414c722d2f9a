/*
 * Declares async fetch and update of the current user, plus a synchronous mobile login update by
 * user id.
 */
using System.Threading.Tasks;
using SymeVex.Models;

namespace SymeVex.Interfaces
{
    public interface IUserService
    {
        Task<User> GetCurrentUser();

        Task<User> UpdateUser(User user);

        void UpdateMobileLogin(string userId);
    }
}
