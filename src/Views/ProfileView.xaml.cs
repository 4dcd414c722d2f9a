/*
 * Code-behind for the account page: it builds its view model and logs an analytics event on
 * construction, then handles the logout and update buttons. The update button opens a modal editor
 * seeded with the app's current user.
 */
using SymeVex.Interfaces;
using SymeVex.Models;
using SymeVex.ViewModels;
using Microsoft.AppCenter.Analytics;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeVex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileView : ContentPage
    {
        private readonly ProfileViewModel _profileViewModel;
        private readonly IAuthService _authService;

        public ProfileView()
        {
            InitializeComponent();
            _authService = DependencyService.Get<IAuthService>();
            
            // The same instance is kept in a field so the update handler can read its loading
            // flag.
            BindingContext = _profileViewModel = new ProfileViewModel();
            Analytics.TrackEvent("Account event");
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // When the page leaves the screen, this drops its subscription to the "Update User"
            // message that UpdateUserProfileViewModel sends with a User.
            MessagingCenter.Unsubscribe<UpdateUserProfileViewModel, User>(this, "Update User");
        }

        public async void OnLogoutBtn_Clicked(object sender, EventArgs e)
        {
            await _authService.LogoutAsync();
        }

        public async void OnUpdateBtn_Clicked(object sender, EventArgs e)
        {
            // Taps are ignored while the view model reports loading, so no editor opens during a
            // load.
            if (_profileViewModel.IsLoading)
            {
                return;
            }

            await Navigation.PushModalAsync(new NavigationPage(new UpdateUserProfile(new UpdateUserProfileViewModel(App.CurrentUser))));
        }
    }
}
