/*
 * Boots the Xamarin.Forms app: it registers service implementations with DependencyService, builds
 * an OIDC client from Constants and a browser from DependencyService, subscribes to
 * push-notification actions, and opens the login page inside a navigation stack. Static properties
 * hold the signed-in user, account and role flags as process-wide state that any page can read. On
 * resume, the current user is fetched again if a user id is stored. Both resuming and dismissing a
 * notification alert broadcast "RefreshQuickView" through MessagingCenter.
 */
using SymeVex.Interfaces;
using SymeVex.Models;
using SymeVex.Services.Shared;
using SymeVex.Views;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Browser;
using System.Collections.Generic;
using Xamarin.Forms;

using SymeVex.Services.Components;
using SymeVex.Services.Interfaces;
using Xamarin.Essentials;

namespace SymeVex
{
    public partial class App : Application
    {
        /// <summary>
        /// Static, so the value lives for the whole process and is shared by every page rather than
        /// held per view.
        /// </summary>
        public static User CurrentUser { get; set; }
        public static int UserNotificationCount { get; set; }
        public static Account CurrentAccount { get; set; }
        public static bool IsSuperAdmin { get; set; }
        public static bool IsSuperViewer { get; set; }
        public static bool IsAdmin { get; set; }
        public static bool HasViewChildrenAccountsPermission { get; set; }
        public static bool IsSuperAdminOrAdmin { get; set; }
        public static List<Account> Accounts { get; set; }
        public static List<string> AccountIds { get; set; }
        public static OidcClient OidcClient;
        public App()
        {
            InitializeComponent();

            // Services must be registered before the next line, because CreateOidcClient resolves
            // through DependencyService.
            InitializeServices();

            OidcClient = CreateOidcClient();

            // The App instance stays subscribed for its lifetime, so each triggered push action
            // ends up in ShowActionAlert.
            NotificationServiceContainer.Resolve<IPushNotificationActionService>().ActionTriggered += NotificationActionTriggered;

            // Wrapping the login view in a NavigationPage gives later pages a stack to push onto.
            MainPage = new NavigationPage(new LoginView());
        }

        private void InitializeServices()
        {
            DependencyService.Register<IAccountService, AccountService>();
            DependencyService.Register<IUserService, UserService>();
            DependencyService.Register<IAuthService, AuthService>();
            DependencyService.Register<IVesselService, VesselService>();
            DependencyService.Register<IMaterialService, MaterialService>();
            DependencyService.Register<ISiteService, SiteService>();
            DependencyService.Register<IHttpService, HttpService>();
            DependencyService.Register<IConversionService, ConversionService>();
            DependencyService.Register<IReadingService, ReadingService>();
            DependencyService.Register<IStatePersistentService, StatePersistenceService>();
            DependencyService.Register<INotificationService, NotificationService>();
            DependencyService.Register<IToast>();
        }

        private OidcClient CreateOidcClient()
        {
            // GlobalInstance makes DependencyService return one shared browser instance, not a new
            // one per call.
            var browser = DependencyService.Get<IBrowser>(DependencyFetchTarget.GlobalInstance);
            var options = new OidcClientOptions
            {
                Authority = Constants.AuthorityUri,
                ClientId = Constants.ClientId,
                Scope = Constants.Scope,
                RedirectUri = Constants.RedirectUri,
                PostLogoutRedirectUri = Constants.RedirectUri,
                Browser = browser
            };
            return new OidcClient(options);
        }
        protected override void OnStart()
        {

        }

        protected override void OnSleep()
        {
        }

        protected override async void OnResume()
        {
            base.OnResume();
            // The user is fetched again only when an id is stored, so a resume before sign-in
            // makes no call.
            if (!string.IsNullOrEmpty(Settings.CurrentUserId))
            {
                await DependencyService.Get<IUserService>().GetCurrentUser();
            }
            // Sent whether or not a user was fetched, so listeners refresh on every resume.
            MessagingCenter.Send(this, "RefreshQuickView");
        }

        private void NotificationActionTriggered(object sender, string e)
        {
            ShowActionAlert(e);
        }

        private void ShowActionAlert(string message)
        {
            // The alert is marshalled to the main thread because the notification event can arrive
            // on another thread.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                // A null message is shown as an empty string. If MainPage is null, no alert
                // appears and the continuation never runs.
                MainPage?.DisplayAlert("Notification", message ?? "", "OK").ContinueWith(task =>
                {
                    // This broadcast runs before the fault check, so it is sent whether the alert
                    // completed or faulted.
                    MessagingCenter.Send(this, "RefreshQuickView");

                    if (!task.IsFaulted)
                    {
                        return;
                    }

                    if (task.Exception != null)
                    {
                        throw task.Exception;
                    }
                });
            });
        }
    }
}
