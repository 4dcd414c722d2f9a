/*
 * Exposes the app-wide account list and current account for binding. On construction it fetches
 * accounts from the registered IAccountService once and caches them in App.Accounts, reusing that
 * cache in later instances. CurrentAccount reads and writes App.CurrentAccount, so every view
 * model shares the same selection.
 */
using SymeVex.Interfaces;
using SymeVex.Models;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace SymeVex.ViewModels
{
    class AccountsViewModel : BaseViewModel
    {
        readonly IAccountService _accountService;

        public Account CurrentAccount
        {
            get
            {
                return App.CurrentAccount;
            }
            set
            {
                App.CurrentAccount = value;
                OnPropertyChanged();
            }
        }

        public List<Account> Accounts { get; set; }

        public AccountsViewModel()
        {
            _accountService = DependencyService.Get<IAccountService>();
            LoadData();
        }

        /// <summary>
        /// Runs unawaited from the constructor, so the constructor returns before the list is
        /// filled.
        /// </summary>
        async void LoadData()
        {
            if (App.Accounts == null)
            {
                Accounts = App.Accounts = await _accountService.GetAccounts();
            }
            else
            {
                Accounts = App.Accounts;
            }

            if (App.CurrentUser != null && App.IsSuperViewer)
            {
                // Super viewers also see their own account; the list is copied first, so the
                // cached App.Accounts keeps its original entries.
                Accounts = new List<Account>(Accounts) { App.CurrentUser.Account };
            }

            // The empty property name tells bindings that every property may have changed, so
            // Accounts is re-read after the await.
            OnPropertyChanged();
        }

        /// <summary>
        /// Set the current account to the newly selected one and refresh the bound values
        /// </summary>
        public void SetAccount(Account account)
        {
            if (account == null)
            {
                return;
            }

            // Writes App.CurrentAccount directly rather than through CurrentAccount; the next line
            // raises the change instead.
            App.CurrentAccount = account;
            OnPropertyChanged();
        }
    }
}
