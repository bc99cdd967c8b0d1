/*
 * Drives the spinner screen. A spin searches Yelp by the typed place, or by the known position
 * when no text is given, then shuffles the results and shows up to five as Restaurant1 to
 * Restaurant5. Spin brackets the work with StartSpin and StopSpin messages and with IsAppDisabled,
 * which the finally block clears even after an early return or an error. Picking a card sends a
 * Select message carrying that restaurant.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MilaLix.DinnerSpinner.Services;
using Xamarin.Forms;

namespace MilaLix.DinnerSpinner.ViewModels
{
    public class SpinnerViewModel : LocationViewModel
    {
        /// <summary>
        /// DisplayThreeItems is true on screens shorter than this height.
        /// </summary>
        const double SmallScreenHeight = 700;
        static readonly Random _random = new Random();

        RestaurantViewModel _restaurant1, _restaurant2, _restaurant3, _restaurant4, _restaurant5;
        bool _isAppDisabled;

        public SpinnerViewModel()
        {
            SpinCommand = new Command<bool?>(async isSwipeUp => await Spin(isSwipeUp));
            SelectRestaurantCommand = new Command<RestaurantViewModel>(restaurant => MessagingCenter.Send(this, "Select", restaurant));
        }

        public bool DisplayThreeItems => App.ScreenHeight < SmallScreenHeight;

        public bool IsAppDisabled
        {
            get => _isAppDisabled;
            set => SetProperty(ref _isAppDisabled, value);
        }

        // Restaurant1 is the middle item of the spinner.
        public RestaurantViewModel Restaurant1 { get => _restaurant1; set => SetProperty(ref _restaurant1, value); }
        public RestaurantViewModel Restaurant2 { get => _restaurant2; set => SetProperty(ref _restaurant2, value); }
        public RestaurantViewModel Restaurant3 { get => _restaurant3; set => SetProperty(ref _restaurant3, value); }
        public RestaurantViewModel Restaurant4 { get => _restaurant4; set => SetProperty(ref _restaurant4, value); }
        public RestaurantViewModel Restaurant5 { get => _restaurant5; set => SetProperty(ref _restaurant5, value); }

        public ICommand SelectRestaurantCommand { get; }

        async Task Spin(bool? isSwipeUp)
        {
            IsAppDisabled = true;
            // Sent before any check so the view starts its spin at once. The finally block's
            // StopSpin ends it on every path.
            MessagingCenter.Send(this, "StartSpin", isSwipeUp);
            try
            {
                // Typed text wins over a known position. With neither, no request is made and the
                // current picks stay.
                if (string.IsNullOrWhiteSpace(LocationText) && Location == null)
                {
                    ShowErrorMessage("Type a place, or tap the marker to use your location.");
                    return;
                }
                var yelp = DependencyService.Get<YelpApiService>();
                var businesses = string.IsNullOrWhiteSpace(LocationText)
                    ? await yelp.SearchAsync(Location.Latitude, Location.Longitude)
                    : await yelp.SearchAsync(LocationText.Trim());
                // Ordering by a random key shuffles the list. With fewer than five results the
                // extra slots become null, so three businesses leave Restaurant4 and Restaurant5
                // empty.
                var picks = businesses.OrderBy(b => _random.Next()).Take(5).Select(b => new RestaurantViewModel(b)).ToList();
                Restaurant1 = picks.ElementAtOrDefault(0);
                Restaurant2 = picks.ElementAtOrDefault(1);
                Restaurant3 = picks.ElementAtOrDefault(2);
                Restaurant4 = picks.ElementAtOrDefault(3);
                Restaurant5 = picks.ElementAtOrDefault(4);
            }
            catch (YelpApiException e)
            {
                // Yelp's own description is shown as it came.
                ShowErrorMessage(e.Message);
            }
            catch (Exception)
            {
                // Any other failure, such as a network error, gets this fixed message instead.
                ShowErrorMessage("Restaurants couldn't be found right now. Please try again.");
            }
            finally
            {
                MessagingCenter.Send(this, "StopSpin");
                IsAppDisabled = false;
            }
        }
    }
}
