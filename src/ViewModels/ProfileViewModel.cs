/*
 * Fills the profile page with the signed-in user's details and their account's details. A load
 * fetches the current user, stores it in App.CurrentUser and formats name, roles and permissions.
 * It then fetches that user's account by id and formats its name, address, point of contact and
 * subscriptions. IsLoading blocks overlapping loads, and ShowUser and ShowAccount are cleared
 * during the fetch and set again afterwards. An "Update User" message from
 * UpdateUserProfileViewModel reformats the user fields without reloading.
 */
using System.Threading.Tasks;
using SymeVex.Interfaces;
using SymeVex.Models;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace SymeVex.ViewModels
{
    /// <summary>
    /// Provides user and account details to the profile page
    /// </summary>
    public class ProfileViewModel : BaseViewModel
    {
        private readonly IAccountService _accountService;
        private readonly IUserService _userService;
        private readonly IAuthService _authService;

        /// <summary>
        /// True only while account details are shown and the app reports a super-admin or admin
        /// role; writes are ignored.
        /// </summary>
        public bool ShowEditAccountButton { get => ShowAccount && App.IsSuperAdminOrAdmin; set { } }

        /// <summary>
        /// Always reads false and ignores writes, so anything bound to it always sees false.
        /// </summary>
        public bool IsRefreshing { get => false; set { } }

        public bool IsLoading { get; set; }
        public bool ShowAccount { get; set; }
        public bool ShowUser { get; set; }

        public Account Account { get; set; }

        public string FullName { get; set; }
        public string Roles { get; set; }
        public string Permissions { get; set; }
        public string Email { get; set; }
        public string PhoneNumber { get; set; }

        // Account
        public string AccountName { get; set; }
        public string AccountAddress { get; set; }
        public string POC { get; set; }
        public string AccountEmail { get; set; }

        public List<Subscription> Subscriptions { get; set; }

        public ICommand LoadDataCommand { get; set; }

        public ProfileViewModel()
        {
            _accountService = DependencyService.Get<IAccountService>();
            _userService = DependencyService.Get<IUserService>();
            _authService = DependencyService.Get<IAuthService>();

            // A reload through this command returns early while another load is still running.
            LoadDataCommand = new Command(async () => await LoadData());

            IsLoading = false;
            ShowAccount = ShowUser = true;

            // Profile edits arrive here with the updated User, refreshing the displayed user
            // fields without a network call.
            MessagingCenter.Subscribe<UpdateUserProfileViewModel, User>(this, "Update User", (sender, user) =>
            {
                GenerateUser(user);
            });

            InitializeData();
        }

        private async void InitializeData()
        {
            await LoadData();
        }

        private async Task LoadData()
        {
            // Both guards leave every property unchanged.
            if (IsLoading || _authService.HasNoConnection())
            {
                return;
            }

            IsLoading = true;

            ShowAccount = ShowUser = false;

            // Replaces the app-wide current user, so other view models reading App.CurrentUser see
            // the refreshed value.
            App.CurrentUser = await _userService.GetCurrentUser();

            ShowUser = true;

            // With no user or no account, the user fields keep their previous values, the account
            // is not fetched, and both sections are shown again.
            if (App.CurrentUser == null || App.CurrentUser?.Account == null)
            {
                IsLoading = false;
                ShowAccount = true;

                return;
            }

            GenerateUser(App.CurrentUser);

            Account = await _accountService.GetAccountById(App.CurrentUser.Account.AccountId);

            IsLoading = false;
            ShowAccount = true;

            GenerateAccount(Account);

        }

        /// <summary>
        /// Populate the UI content for the user data
        /// </summary>
        private void GenerateUser(User user)
        {
            if (user == null)
            {
                return;
            }

            FullName = user.FirstName + " " + user.LastName;
            // Role names are joined with ", "; for example, roles Admin and Viewer give "Admin,
            // Viewer".
            Roles = string.Join(", ", user.Roles.Select(x => x.Name.ToString()).ToArray());

            // Claims from all roles are concatenated in role order, so a claim held by two roles
            // is listed twice.
            var claims = new List<string>();
            user.Roles.ForEach(role =>
            {
                claims.AddRange(role.Claims);
            });
            Permissions = string.Join(", ", claims.Select(x => x.ToString()).ToArray());

            Email = user.Email;
            PhoneNumber = user.PhoneNumber;

            OnPropertyChanged();
        }

        /// <summary>
        /// Populate the UI content for the user's account details
        /// </summary>
        private void GenerateAccount(Account account)
        {
            if (account == null)
            {
                return;
            }

            AccountName = account.AccountName;

            AccountAddress = BuildAddressString(account.Address) ?? "n/a";

            // The first user flagged PointOfContact supplies both the name and the email; when
            // there is none, both show "n/a".
            POC = account.Users.Find(user => user.PointOfContact)?.FullName ?? "n/a";
            AccountEmail = account.Users.Find(user => user.PointOfContact)?.Email ?? "n/a";

            Subscriptions = account.Subscriptions;

            if (Subscriptions != null && Subscriptions.Count > 0)
            {
                Subscriptions.ForEach(sub =>
                {
                    // The cut-off date is shown as a two-digit day, an abbreviated month name and
                    // a four-digit year, using the current culture.
                    sub.CutOffDttmString = sub.CutOffDttm.ToString("dd MMM yyyy");
                });
            }

            OnPropertyChanged();
        }

        private string BuildAddressString(Address address)
        {
            if (address == null)
            {
                return "n/a";
            }

            // The parts are joined with ", " without checking for empty parts.
            return address.AddressLine1 + ", " + address.City + ", " + address.State + ", " + address.Zip;
        }
    }
}
