/*
 * Code-behind for a page that binds to a user-profile view model and closes itself as a modal page
 * when cancel fires.
 */
using System;

using SymeVex.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeVex.Views
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class UpdateUserProfile : ContentPage
  {
    UpdateUserProfileViewModel ViewModel;

    public UpdateUserProfile(UpdateUserProfileViewModel viewModel)
    {
      InitializeComponent();

      // One instance serves as both field and binding context, so XAML bindings and code share
      // state.
      BindingContext = ViewModel = viewModel;
    }

    public void OnCancel(object sender, EventArgs e)
    {
      // Pops the top modal page, so this page must be shown modally.
      Navigation.PopModalAsync();
    }
  }
}
