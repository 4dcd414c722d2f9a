/*
 * Shows notifications in a Telerik data grid whose bindings come from the NotificationViewModel
 * passed in. Selecting an unread row marks that single notification as read through the view
 * model. The clear-all button raises a confirmation alert on the main thread and, if the user
 * accepts, marks all notifications as read.
 */
#nullable enable
using SymeVex.Interfaces;
using SymeVex.Models;
using SymeVex.ViewModels;
using Microsoft.AppCenter.Analytics;
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.XamarinForms.DataGrid;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeVex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationView : ContentPage
    {
        /// <summary>
        /// The same instance is the BindingContext, so the grid's bindings and these handlers act
        /// on one shared view model.
        /// </summary>
        readonly NotificationViewModel ViewModel;
        readonly INotificationService _notificationService;
        public NotificationView(NotificationViewModel notificationViewModel)
        {
            InitializeComponent();

            _notificationService = DependencyService.Get<INotificationService>();
            BindingContext = ViewModel = notificationViewModel;

            Analytics.TrackEvent("Notification View event");
        }

        public void OnClearAllBtn_Clicked(object sender, System.EventArgs e)
        {
            ShowAlert("This action will mark all notifications as read. Do you want to proceed?");
        }

        public async void OnGridSelectionChanged(object sender,
                                                       DataGridSelectionChangedEventArgs e)
        {
            var notification = e.AddedItems.FirstOrDefault() as NotificationGridData;
            // Returns when the change only removed rows, when the added item is not
            // NotificationGridData, or when it is already read.
            if (notification == null || notification.IsRead)
                return;

            await ViewModel.MarkAsRead(new List<string> {notification.NotificationId});
        }

        private void ShowAlert(string message)
        {
            MainThread.BeginInvokeOnMainThread(() => //Move to UI thread
            {
                DisplayAlert("Message", message, "OK", "Cancel")
                .ContinueWith(async task =>
                {
                    if (task.IsFaulted)
                        throw task.Exception;
                    
                    // DisplayAlert yields true only for the "OK" button, so "Cancel" changes
                    // nothing.
                    if(task.Result)
                        await ViewModel.MarkAllAsRead();
                });
            });
        }
    }
}
