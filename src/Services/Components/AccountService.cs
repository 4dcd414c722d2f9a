/*
 * Loads the accounts the signed-in user may pick from and caches them on App. If the user's
 * account has children and the user is an admin or holds the view-children permission, the child
 * accounts are fetched and an "All Accounts" entry is added; other users get the dropdown
 * endpoint's list. A non-empty result is sorted by name into App.Accounts. App.AccountIds then
 * receives every real ID, and the material lookup posts that list when "All Accounts" is selected.
 */
using System;
using System.Collections.Generic;
using SymeVex.Interfaces;
using SymeVex.Models;
using SymeVex.Services.Interfaces;
using Xamarin.Forms;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Linq;
using System.Net.Http;

namespace SymeVex.Services.Components
{
    public class AccountService : IAccountService
    {
        private readonly IHttpService _httpService;
        private readonly IVesselService _vesselService;

        public AccountService()
        {
            _httpService = DependencyService.Get<IHttpService>();
            _vesselService = DependencyService.Get<IVesselService>();
        }
        
        public async Task<Account> GetAccountById(string accountId)
        {
            return await _httpService.GetAsync<Account>($"api/account/getaccountbyid/{accountId}");
        }

        public async Task<List<Account>> GetAccounts()
        {
            List<Account> accounts = new List<Account>();

            if(App.CurrentUser.Account.Children?.Count > 0 && (App.IsAdmin || App.HasViewChildrenAccountsPermission))
            {
                accounts = await _httpService.GetAsync<List<Account>>($"api/account/GetAllChildrenAccounts/{App.CurrentUser.Account.AccountId}");

                // The added entry uses "All Accounts" as both ID and name, and other code compares
                // against this exact text. The null-conditional skips the add when the request
                // returned null.
                accounts?.Add(new Account
                {
                    AccountId = "All Accounts",
                    AccountName = "All Accounts"
                });
            }
            else
            {
                accounts = await _httpService.GetAsync<List<Account>>($"api/account/GetAccountsForDropdown");
            }
            

            // Null or empty results return early, so App.Accounts and App.AccountIds keep their
            // previous values.
            if (accounts == null || accounts?.Count == 0)
            {
                return accounts;
            }

            // Sorting by name places the "All Accounts" entry among the real accounts. For
            // example, names "B" and "A" give "A", "All Accounts", "B".
            App.Accounts = accounts.OrderBy(account => account.AccountName).ToList();
            // The list is rebuilt on each call and never holds the "All Accounts" entry.
            App.AccountIds = new List<string>();

            App.Accounts?.ForEach(a => {
                if (a.AccountId != "All Accounts")
                {
                    App.AccountIds.Add(a.AccountId);
                }
            });

            return App.Accounts;
        }
    }
}
