/*
 * Sets up the application when it is constructed: it starts version tracking, records the screen
 * size in pixels and in device-independent units along with the platform, shows the shell and
 * registers the Yelp service for dependency lookup. From OnStart on, it watches connectivity
 * changes and passes them to the current shell as offline or online messages. The handler is
 * removed on sleep and added again on resume. OnStart also starts App Center analytics and crash
 * reporting.
 */
using MilaLix.DinnerSpinner.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace MilaLix.DinnerSpinner
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        /// <summary>
        /// These static values are filled in once by the constructor and can then be read anywhere
        /// in the app.
        /// </summary>
        public static double ScreenWidthPixels;
        public static double ScreenWidth;
        public static double ScreenHeightPixels;
        public static double ScreenHeight;
        public static DevicePlatform DeviceOS;

        public App()
        {
            InitializeComponent();

            VersionTracking.Track();

            DisplayInfo mainDisplayInfo = DeviceDisplay.MainDisplayInfo;

            ScreenWidthPixels = mainDisplayInfo.Width;
            // Dividing by density turns physical pixels into device-independent units, so 1080
            // pixels at density 3 gives 360.
            ScreenWidth = ScreenWidthPixels / mainDisplayInfo.Density;

            ScreenHeightPixels = mainDisplayInfo.Height;
            ScreenHeight = ScreenHeightPixels / mainDisplayInfo.Density;

            DeviceOS = DeviceInfo.Platform;

            MainPage = new AppShell();

            DependencyService.Register<YelpApiService>();
        }

        protected override void OnStart()
        {
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;

            AppCenter.Start("ios={ios-app-secret};android={android-app-secret};", typeof(Analytics), typeof(Crashes));
        }

        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // Any access level other than None, including local or constrained access, is reported
            // as online.
            if (e.NetworkAccess == NetworkAccess.None)
            {
                MessagingCenter.Send(Shell.Current, AppShell.OFFLINE);
            }
            else if (e.NetworkAccess != NetworkAccess.None)
            {
                MessagingCenter.Send(Shell.Current, AppShell.ONLINE);
            }
        }

        protected override void OnSleep()
        {
            // Paired with OnResume, removing the handler here keeps it from running while asleep
            // and stops it from being attached twice.
            Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
        }

        protected override void OnResume()
        {
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
        }
    }
}
