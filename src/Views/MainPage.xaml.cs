/*
 * Main tabbed page that hides the Accounts tab by permission and then polls the signed-in user
 * every five minutes. If the server returns no user, or the user's roles or assigned accounts
 * differ from those held in App.CurrentUser, polling stops and an alert is shown. Logout then
 * happens when the alert is dismissed or after 15 seconds, whichever comes first, and the
 * auto-logout timer's Enabled flag keeps the second path from logging out again.
 */
using System.Linq;
using System.Timers;
using SymeVex.Interfaces;
using SymeVex.Models;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;
using TabbedPage = Xamarin.Forms.TabbedPage;

namespace SymeVex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : TabbedPage
    {
        private readonly IUserService _userService;
        private readonly IAuthService _authService;
        private readonly IAccountService _accountService;
        /// <summary>
        /// Polls every 300000 ms (five minutes); System.Timers.Timer raises Elapsed off the UI
        /// thread.
        /// </summary>
        private readonly Timer _userCheckTimer = new Timer();
        /// <summary>
        /// Fallback that logs out if the alert is still open after 15 seconds.
        /// </summary>
        private readonly Timer _autoLogoutTimer = new Timer();

        public MainPage()
        {
            InitializeComponent();

            _authService = DependencyService.Get<IAuthService>();
            _userService = DependencyService.Get<IUserService>();
            _accountService = DependencyService.Get<IAccountService>();

            // With no token the login view replaces the main page, but construction continues, so
            // the first poll sees this page is no longer MainPage and disposes its timer.
            if (Settings.AccessToken == string.Empty)
            {
                Application.Current.MainPage = new LoginView();
            }

            // && binds tighter than ||, so a null Children list gives null == 0, which is false
            // and keeps the tab.
            if (!App.IsSuperAdmin && !App.IsSuperViewer && (!App.IsAdmin && !App.HasViewChildrenAccountsPermission || App.CurrentAccount.Children?.Count == 0))
            {
                Children.Remove(Children.FirstOrDefault(item => item.Title == "Accounts"));
            }

            _userCheckTimer.Elapsed += CheckCurrentUser;
            _userCheckTimer.Interval = 300000;
            _userCheckTimer.Enabled = true;
        }

        private async void CheckCurrentUser(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            if (App.CurrentUser == null || Application.Current.MainPage != this)
            {
                _userCheckTimer.Dispose(); // signed out, or this page was replaced: nothing left to check
                return;
            }

            var user = await _userService.GetCurrentUser();

            if (user != null)
            {
                // Comparing serialized JSON treats any change in values or order as a changed
                // profile.
                if (JsonConvert.SerializeObject(user.Roles) != JsonConvert.SerializeObject(App.CurrentUser.Roles))
                {
                    _userCheckTimer.Stop();
                    ShowAlertAndLogout("Your user profile has been updated, please log back in to continue. If you have any questions please contact your account administrator or the SelveRen support team.");
                }
                else if (JsonConvert.SerializeObject(user.AssignedAccounts) != JsonConvert.SerializeObject(App.CurrentUser.AssignedAccounts))
                {
                    _userCheckTimer.Stop();
                    ShowAlertAndLogout("Your user profile has been updated, please log back in to continue. If you have any questions please contact your account administrator or the SelveRen support team.");
                }
            }
            else
            {
                // A null user is handled the same as a changed profile.
                _userCheckTimer.Stop();
                ShowAlertAndLogout("Your user profile has been updated, please log back in to continue. If you have any questions please contact your account administrator or the SelveRen support team.");
            }
        }

        private async void AutoLogout(object sender, ElapsedEventArgs e)
        {
            // Stopping first makes this a one-shot timer.
            _autoLogoutTimer.Stop();
            await _authService.LogoutAsync();
        }

        private void ShowAlertAndLogout(string message)
        {
            // The alert needs the UI thread, and the timer callback that calls this runs
            // elsewhere.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                _autoLogoutTimer.Interval = 15000;
                _autoLogoutTimer.Enabled = true;
                _autoLogoutTimer.Elapsed += AutoLogout;

                DisplayAlert("Notification", message, "OK").ContinueWith(async (task) =>
                {
                    // Enabled is false once AutoLogout has stopped the timer, so this path skips a
                    // second logout.
                    if (!_autoLogoutTimer.Enabled)
                    {
                        return; // the auto logout has run already
                    }
                    _autoLogoutTimer.Stop();
                    await _authService.LogoutAsync();
                });
            });
        }
    }
}
