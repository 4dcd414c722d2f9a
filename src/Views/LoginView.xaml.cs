/*
 * Runs the login page, whose button handler checks connectivity, shows the spinner and calls the
 * auth service's login. A failed login shows an alert and restores the button, and a success
 * records the mobile login, registers the device for notifications, loads accounts and swaps the
 * app's main page. All services are resolved once in the constructor.
 */
using SymeVex.Interfaces;
using SymeVex.Services;
using SymeVex.Services.Interfaces;
using SymeVex.Services.Shared;
using IdentityModel.Client;
using IdentityModel.OidcClient;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeVex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginView : ContentPage
    {
        private readonly IAuthService _authService;
        private readonly INotificationRegistrationService _notificationRegistrationService;
        private readonly IUserService _userService;
        private readonly IAccountService _accountService;

        public LoginView()
        {
            InitializeComponent();
            _authService = DependencyService.Get<IAuthService>();
            _userService = DependencyService.Get<IUserService>();
            _accountService = DependencyService.Get<IAccountService>();
            Spinner.IsRunning = false;
            CopyRightLabel.Text = $"Copyright © {DateTime.Now.Year} Contoso Ltd";

            // Comes from its own container, not DependencyService like the other services.
            _notificationRegistrationService = NotificationServiceContainer.Resolve<INotificationRegistrationService>();
        }

        public async void OnLoginBtn_Clicked(object sender, EventArgs e)
        {
            // Returns without any alert, and the button and spinner stay as they are.
            if (_authService.HasNoConnection())
            {
                return;
            }

            Spinner.IsRunning = true;
            LoginBtn.IsVisible = false;
            LoginResult loginResult = await _authService.LoginAsync();
            // Results
            if (loginResult.IsError || !string.IsNullOrEmpty(loginResult.Error))
            {
                // A message containing "task was canceled" gets no alert, but the button and
                // spinner are still restored.
                if (!loginResult.Error.Contains("task was canceled"))
                {
                    await DisplayAlert("Authentication failed", $"{loginResult?.Error}", "OK");
                }
                LoginBtn.IsVisible = true;
                Spinner.IsRunning = false;
            }
            else
            {
                // Success!
                _userService.UpdateMobileLogin(App.CurrentUser.Id);
                // The continuation turns a registration fault into an alert instead of an
                // exception, so login goes on to accounts and the main page.
                await _notificationRegistrationService.RegisterDeviceAsync()
                    .ContinueWith(task =>
                    {
                        if (task.IsFaulted)
                        {
                            ShowAlert(task.Exception.GetBaseException().Message);
                        }
                    }
                );
                await _accountService.GetAccounts();

                // Replacing MainPage ends this page, so accounts are awaited first.
                Application.Current.MainPage = new MainPage();
            }
            
        }

        private void ShowAlert(string message)
        {
            // A ContinueWith callback can run off the UI thread, so the alert is marshalled to the
            // main thread.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                DisplayAlert("Notification", message, "OK").ContinueWith(task =>
                {
                    if (task.IsFaulted)
                    {
                        throw task.Exception;
                    }
                });
            });
        }
    }
}
