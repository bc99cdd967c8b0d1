/*
 * Backs the detail screen of one chosen restaurant. Its commands dial the phone, share the name
 * and Yelp link, and open the Yelp page, each reading Restaurant at the moment it runs. Title is
 * derived from Restaurant's name.
 */
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace MilaLix.DinnerSpinner.ViewModels
{
    public class DetailViewModel : BaseViewModel
    {
        RestaurantViewModel _restaurant;

        public DetailViewModel()
        {
            PhoneCommand = new Command(() => PhoneDialer.Open(Restaurant.Phone));
            ShareCommand = new Command(async () => await Share.RequestAsync(new ShareTextRequest { Title = Restaurant.Name, Text = Restaurant.Name, Uri = Restaurant.Url }));
            // Yelp's search gives no website of the restaurant's own, so both open its Yelp page.
            RestaurantYelpCommand = new Command(async () => await Browser.OpenAsync(Restaurant.Url));
            RestaurantWebsiteCommand = RestaurantYelpCommand;
        }

        public RestaurantViewModel Restaurant
        {
            get => _restaurant;
            set
            {
                // Title is raised after every set, even when SetProperty found the same restaurant
                // and raised nothing, so views bound to Title always refresh.
                SetProperty(ref _restaurant, value);
                OnPropertyChanged(nameof(Title));
            }
        }

        public string Title => Restaurant?.Name;

        public ICommand PhoneCommand { get; }
        public ICommand ShareCommand { get; }
        public ICommand RestaurantYelpCommand { get; }
        public ICommand RestaurantWebsiteCommand { get; }
    }
}
