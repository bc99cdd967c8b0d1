/*
 * Holds the place to search near as typed text or a device position. A non-blank LocationText
 * clears Location, and LocationCommand empties LocationText once the position is taken. Both
 * commands run CheckLocationPermission, which requests when-in-use permission only when it is not
 * already granted, then reads the last known fix before asking for a fresh one. SpinCommand is
 * never set here, only by derived view models.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace MilaLix.DinnerSpinner.ViewModels
{
    // The place to search near: a typed place, else the phone's position.
    public class LocationViewModel : BaseViewModel
    {
        Location _location;
        string _locationText;

        public LocationViewModel()
        {
            CheckLocationPermissionCommand = new Command(async () => await CheckLocationPermission());
            LocationCommand = new Command(async () => await UseCurrentLocation());
        }

        public Location Location
        {
            get => _location;
            set
            {
                SetProperty(ref _location, value);
                // LocationPlaceHolder is computed from Location, so its change must be raised here
                // or bound placeholders keep the old text.
                OnPropertyChanged(nameof(LocationPlaceHolder));
            }
        }

        // Typing a place stops using the phone's position.
        public string LocationText
        {
            get => _locationText;
            set
            {
                SetProperty(ref _locationText, value);
                if (!string.IsNullOrWhiteSpace(value)) Location = null;
            }
        }

        public string LocationPlaceHolder => Location != null ? "Current Location" : "Enter a city or zip code";

        public ICommand CheckLocationPermissionCommand { get; }
        public ICommand LocationCommand { get; }
        public ICommand SpinCommand { get; protected set; }

        async Task<bool> CheckLocationPermission()
        {
            var status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
            if (status != PermissionStatus.Granted)
                status = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
            if (status != PermissionStatus.Granted) return false;
            // The cached fix is used when present; only a null one leads to a fresh request. An
            // exception such as location services being off gives false with Location unchanged,
            // while null from both calls still counts as success.
            try { Location = await Geolocation.GetLastKnownLocationAsync() ?? await Geolocation.GetLocationAsync(); }
            catch (Exception) { return false; }
            return true;
        }

        async Task UseCurrentLocation()
        {
            // An empty string is blank, so the LocationText setter leaves the new Location in
            // place.
            if (await CheckLocationPermission())
                LocationText = string.Empty;
            else
                ShowErrorMessage("Allow location access to search near you, or type a place.");
        }
    }
}
