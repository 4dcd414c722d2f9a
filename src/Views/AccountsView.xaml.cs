/*
 * Code-behind for an account-selection page: it creates an AccountsViewModel as binding context,
 * keeps a picker's selection in line with the app's current account name, and passes picked or
 * user-default accounts to the view model's SetAccount.
 */
using SymeVex.Models;
using SymeVex.ViewModels;

using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeVex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountsView : ContentPage
    {
        readonly AccountsViewModel ViewModel;

        public AccountsView()
        {
            InitializeComponent();

            BindingContext = ViewModel = new AccountsViewModel();

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // IndexOf gives -1 when the name is not among the picker's items, which leaves nothing
            // selected.
            AccountPicker.SelectedIndex = AccountPicker.Items.IndexOf(App.CurrentAccount.AccountName);
        }

        public void OnSelectAccountBtn_Clicked(object sender, EventArgs e)
        {
            AccountPicker.Focus();
        }

        public void OnSelectAccount(object sender, EventArgs e)
        {
            // Handles a cleared selection, so SetAccount never receives an empty choice.
            if (AccountPicker.SelectedItem == null) return;
            ViewModel.SetAccount(AccountPicker.SelectedItem as Account);
        }

        public void OnSetDefaultAccount (object sender, EventArgs e)
        {
            ViewModel.SetAccount(App.CurrentUser.Account);
            // Reads the current account again after SetAccount, so the picker shows whichever
            // account is current at that point.
            AccountPicker.SelectedIndex = AccountPicker.Items.IndexOf(App.CurrentAccount.AccountName);
        }
    }
}
