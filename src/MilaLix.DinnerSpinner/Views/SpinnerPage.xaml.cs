/*
 * Runs the restaurant spinner screen by passing taps on the five spinner items and swipes on the
 * spinner to the view model's commands, and by answering its "StartSpin", "StopSpin" and "Select"
 * messages. The view model is the page's XAML binding context. The page listens for these messages
 * only while it is visible. The optional spin flag starts a spin when the page appears and is
 * cleared when the page disappears.
 */
using System;
using System.Threading.Tasks;
using MilaLix.DinnerSpinner.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MilaLix.DinnerSpinner.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SpinnerPage : ContentPage
    {
        /// <summary>
        /// This is read from BindingContext on each access, so every member below needs the XAML to
        /// have set it to a SpinnerViewModel.
        /// </summary>
        private SpinnerViewModel _bindingContext => BindingContext as SpinnerViewModel;
        private bool _spin;

        public SpinnerPage()
        {
            Init();
        }

        public SpinnerPage(bool spin, LocationViewModel locationViewModel)
        {
            // Init must run first, so that the binding context exists before the location is
            // copied into it.
            Init();
            _spin = spin;

            // A set Location wins over LocationText, and blank or whitespace text leaves the view
            // model as it was.
            if (locationViewModel.Location != null)
            {
                _bindingContext.Location = locationViewModel.Location;
            }
            else if (!string.IsNullOrWhiteSpace(locationViewModel.LocationText))
            {
                _bindingContext.LocationText = locationViewModel.LocationText;
            }
        }

        private void Init()
        {
            InitializeComponent();

            SpinnerView.Item1.Clicked += Item_Clicked;
            SpinnerView.Item2.Clicked += Item_Clicked;
            SpinnerView.Item3.Clicked += Item_Clicked;
            SpinnerView.Item4.Clicked += Item_Clicked;
            SpinnerView.Item5.Clicked += Item_Clicked;
        }

        private void Item_Clicked(object sender, EventArgs e)
        {
            var item = sender as Controls.SpinnerItemView;
            _bindingContext.SelectRestaurantCommand.Execute(item.Restaurant);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            MessagingCenter.Subscribe<SpinnerViewModel, bool?>(this, "StartSpin", async (s, isSwipeUp) => await StartSpin(s, isSwipeUp));
            MessagingCenter.Subscribe<SpinnerViewModel>(this, "StopSpin", StopSpin);
            MessagingCenter.Subscribe<SpinnerViewModel, RestaurantViewModel>(this, "Select", async (s, r) => await SelectRestaurant(s, r));

            // Clearing the flag on disappearing stops a second spin when the user returns from the
            // detail page.
            if (_spin)
            {
                _bindingContext.SpinCommand.Execute(false);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            MessagingCenter.Unsubscribe<SpinnerViewModel, bool?>(this, "StartSpin");
            MessagingCenter.Unsubscribe<SpinnerViewModel>(this, "StopSpin");
            MessagingCenter.Unsubscribe<SpinnerViewModel, RestaurantViewModel>(this, "Select");

            _spin = false;
        }

        private async Task StartSpin(SpinnerViewModel s, bool? isSwipeUp) => await SpinnerView.StartSpin(isSwipeUp);
        private void StopSpin(SpinnerViewModel s) => SpinnerView.StopSpin();

        private async Task SelectRestaurant(SpinnerViewModel s, RestaurantViewModel r)
        {
            // Selections made during a spin, and null restaurants, are ignored, so a detail page
            // opens only once the spinner has stopped.
            if (!SpinnerView.IsSpinning && r != null)
            {
                await Navigation.PushAsync(new DetailPage(r));
            }
        }

        private void SpinnerView_SwipeSpinDown(object sender, EventArgs e)
        {
            // A down swipe passes false, and the up-swipe handler passes true.
            _bindingContext.SpinCommand.Execute(false);
        }

        private void SpinnerView_SwipeSpinUp(object sender, EventArgs e)
        {
            _bindingContext.SpinCommand.Execute(true);
        }
    }
}
