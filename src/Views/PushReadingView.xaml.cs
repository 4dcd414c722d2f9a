/*
 * Modal page that takes a list of vessels, hands it to a view model for selection and records an
 * analytics event when opened. Submit sends the push-reading request for the selection, tells the
 * user, then closes the modal, while Cancel closes it without sending anything.
 */
using SymeVex.Models.Vessel;
using SymeVex.ViewModels;
using Microsoft.AppCenter.Analytics;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeVex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PushReadingView : ContentPage
    {
        readonly PushReadingViewModel ViewModel;

        public PushReadingView(List<Vessel> vessels)
        {
            InitializeComponent();
            // One instance serves as both binding context and field, so the XAML bindings and the
            // handlers share the same selection.
            BindingContext = ViewModel = new PushReadingViewModel(vessels);
            Analytics.TrackEvent("Push Reading event");
        }

        async void OnSubmit(object sender, EventArgs eventArgs)
        {
            // With nothing selected, Submit returns silently and the page stays open.
            if (ViewModel.SelectedItems == null || ViewModel.SelectedItems.Count == 0)
            {
                return;
            }

            // The alert and the close wait for this task, so they run only after it completes.
            await ViewModel.OnPushReadingCommandExecute();
            await DisplayAlert("Notification",
                "New readings request sent. New readings may take up to 15 minutes to populate.", "OK");
            await Navigation.PopModalAsync();
        }

        void OnCancel(object sender, EventArgs eventArgs)
        {
            // The pop is not awaited, so the handler returns before the modal has finished
            // closing.
            Navigation.PopModalAsync();
        }
    }
}
