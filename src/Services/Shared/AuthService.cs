/*
 * Signs the user in and out through App.OidcClient. After a successful login, it stores the user
 * id and tokens in Settings, loads the current user, and sets the App-wide role flags and current
 * account from that user's roles. Logout clears the stored user, switches to LoginView and ends
 * the session at the identity provider. Both methods turn exceptions into a result with Error set.
 */
using SymeVex.Interfaces;
using SymeVex.Models;
using SymeVex.Views;
using IdentityModel.OidcClient;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SymeVex.Services.Shared
{
    public class AuthService : IAuthService
    {
        public AuthService()
        {
        }

        public async Task<LoginResult> LoginAsync()
        {
            try
            {
                var loginResult = await App.OidcClient.LoginAsync(new LoginRequest());

                // An error result is returned before Settings or App is touched, so a failed login
                // leaves the previous values in place.
                if (loginResult.IsError)
                {
                    return loginResult;
                }

                // Takes the second claim and keeps only the text after its first colon, trimmed.
                // For example, a claim printed as "sub: abc123" gives "abc123". If there are fewer
                // than two claims, ElementAt throws, and the catch below returns the message as an
                // error.
                Settings.CurrentUserId = loginResult.User.Claims.ElementAt(1).ToString().Split(':')[1].Trim();
                Settings.AccessToken = loginResult?.AccessToken ?? string.Empty;
                Settings.IdentityToken = loginResult?.IdentityToken ?? string.Empty;

                // This call comes after the tokens are saved; HttpService, for one, returns null
                // when Settings.AccessToken is empty.
                App.CurrentUser = await DependencyService.Get<IUserService>().GetCurrentUser();

                if (App.CurrentUser != null)
                {
                    App.IsAdmin = App.CurrentUser.Roles?.Find(role => role.Name.ToLower() == "admin") != null;
                    // Comparing with "== true" turns a null Roles list into false.
                    App.HasViewChildrenAccountsPermission =
                        App.CurrentUser.Roles?.Exists(role => role.Claims.Contains("VIEW CHILD ACCOUNTS")) == true;

                    // A null Children list makes "?.Count > 0" false, so the pseudo-account "All
                    // Accounts" is used only when the account has at least one child.
                    if ((App.IsAdmin || App.HasViewChildrenAccountsPermission) &&
                        App.CurrentUser.Account.Children?.Count > 0)
                    {
                        App.CurrentAccount = new Account { AccountId = "All Accounts", AccountName = "All Accounts" };
                    }
                    else
                    {
                        App.CurrentAccount = App.CurrentUser.Account;
                    }

                    App.IsSuperAdmin = App.CurrentUser.Roles?.Find(role => role.Name.ToLower() == "superadmin") != null;
                    App.IsSuperViewer = App.CurrentUser.Roles?.Find(role => role.Name.ToLower() == "superviewer") != null;
                    // This flag is computed on its own from the roles, not by combining IsAdmin
                    // and IsSuperAdmin.
                    App.IsSuperAdminOrAdmin = App.CurrentUser.Roles?.Find(role => role.Name.ToLower() == "superadmin" || role.Name.ToLower() == "admin") != null;
                }

                return loginResult;
            }
            catch (Exception ex)
            {
                return new LoginResult { Error = ex.Message };
            }
        }

        public async Task<LogoutResult> LogoutAsync()
        {
            try
            {
                // When offline, the method returns null rather than a LogoutResult, so callers
                // must check for null.
                if (HasNoConnection())
                {
                    return null;
                }

                // The identity token is kept at this step because the provider logout below still
                // sends it as IdTokenHint.
                Settings.CurrentUserId = Settings.AccessToken = String.Empty;
                App.CurrentUser = null;

                // The page switch is only queued on the main thread, so it may run before or after
                // the provider logout finishes.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    Application.Current.MainPage = new LoginView();
                });

                return await App.OidcClient.LogoutAsync(new LogoutRequest { IdTokenHint = Settings.IdentityToken });
            }
            catch (Exception e)
            {
                return new LogoutResult { Error = e.Message };
            }
        }

        public bool HasNoConnection()
        {
            // An Unknown network state counts as no connection. The alert is shown without being
            // awaited, and the result is returned right away.
            var hasNoConnection = Connectivity.NetworkAccess == NetworkAccess.None ||
                                  Connectivity.NetworkAccess == NetworkAccess.Unknown;

            if (hasNoConnection)
            {
                App.Current.MainPage.DisplayAlert("Connection failed", "Please check your internet connection.", "OK");
            }
            return hasNoConnection;
        }
    }
}
