/*
 * Landing screen that asks for location permission when its view model has no location, and pushes
 * a spinner page for each "Spin" message the view model sends while the page is visible.
 */
using MilaLix.DinnerSpinner.ViewModels;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace MilaLix.DinnerSpinner.Views
{
    [DesignTimeVisible(false)]
    public partial class LandingPage : ContentPage
    {
        /// <summary>
        /// Evaluates to null unless the binding context is a LandingViewModel, so
        /// InitializeComponent must set one before the constructor reads it.
        /// </summary>
        LandingViewModel _bindingContext => BindingContext as LandingViewModel;

        public LandingPage()
        {
            InitializeComponent();

            if (_bindingContext.Location == null)
            {
                _bindingContext.CheckLocationPermissionCommand.Execute(null);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Paired with the unsubscribe on disappearing, so a hidden page never navigates and
            // repeated appearances don't stack subscriptions.
            MessagingCenter.Subscribe<LandingViewModel>(this, "Spin", async s => await Spin(s));
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            MessagingCenter.Unsubscribe<LandingViewModel>(this, "Spin");
        }

        async Task Spin(LandingViewModel sender)
        {
            await Navigation.PushAsync(new SpinnerPage(true, sender));
        }
    }
}
