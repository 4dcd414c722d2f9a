/*
 * Declares async retrieval of all accounts and of one account by its string id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SymeVex.Models;

namespace SymeVex.Interfaces
{
    public interface IAccountService
    {
        Task<List<Account>> GetAccounts();

        Task<Account> GetAccountById(string accountId);
    }
}
