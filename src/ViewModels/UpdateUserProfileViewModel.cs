/*
 * Edits a User through bound name, phone and email properties and saves it with the IUserService
 * taken from DependencyService. The constructor substitutes a new User when given null, and the
 * four properties pass straight through to that object. UpdateCommand runs UpdateUser, which sets
 * IsBusy around the service call, sends the returned user on MessagingCenter, then pops the
 * current modal page.
 */
using SymeVex.Interfaces;
using SymeVex.Models;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace SymeVex.ViewModels
{
    public class UpdateUserProfileViewModel : BaseViewModel
    {
        public User UserToUpdate;

        private readonly IUserService _userService;

        private bool isBusy;

        /// <summary>
        /// Calls OnPropertyChanged on every set, even when the value is unchanged.
        /// </summary>
        public bool IsBusy
        {
            get => isBusy;
            set
            {
                isBusy = value;
                OnPropertyChanged();
            }
        }

        public string FirstName
        {
            get => UserToUpdate?.FirstName;
            // The setters write straight to UserToUpdate without a null check and do not call
            // OnPropertyChanged.
            set => UserToUpdate.FirstName = value;
        }

        public string LastName
        {
            get => UserToUpdate?.LastName;
            set => UserToUpdate.LastName = value;
        }

        public string PhoneNumber
        {
            get => UserToUpdate?.PhoneNumber;
            set => UserToUpdate.PhoneNumber = value;
        }

        public string Email
        {
            get => UserToUpdate?.Email;
            set => UserToUpdate.Email = value;
        }

        public ICommand UpdateCommand { get; set; }

        public UpdateUserProfileViewModel(User userToUpdate)
        {
            _userService = DependencyService.Get<IUserService>();

            IsBusy = false;

            // The fallback to new User() keeps the setters from hitting a null object when no user
            // is passed.
            UserToUpdate = userToUpdate is null ? new User() : userToUpdate;
            UpdateCommand = new Command(async () => await UpdateUser());
        }

        private async Task UpdateUser()
        {
            IsBusy = true;
            var user = await _userService.UpdateUser(UserToUpdate);
            IsBusy = false;

            // Subscribers to "Update User" with this sender type receive the user returned by the
            // service, which need not be the same object as UserToUpdate.
            MessagingCenter.Send(this, "Update User", user);

            // The modal pop happens only after the message is sent, so subscribers see the update
            // before the page closes.
            await Application.Current.MainPage.Navigation.PopModalAsync();
        }
    }
}
