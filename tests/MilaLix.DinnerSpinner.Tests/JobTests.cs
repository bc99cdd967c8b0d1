/*
 * End-to-end tests that start the app with PhoneRun.Start and script it through text commands and
 * taps on numbered screen lines. Each check reads the text screen, whose first line names the
 * current page as "== PageName", or the output log, where dialing and browsing show up as "dial:"
 * and "browser:" lines. Expected restaurant names come from YelpApiService, queried once when the
 * class loads against the same server the app uses, so the checks never hard-code the lists.
 */
using System.Linq;
using System.Threading.Tasks;
using MilaLix.DinnerSpinner.Services;
using MilaLix.DinnerSpinner.ViewModels;
using Xamarin.Essentials;
using Xunit;

public class JobTests
{
    static readonly string[] Pittsburgh = Names("Pittsburgh"), Portland = Names("Portland");

    static string[] Names(string city)
    {
        // Calling Ready runs PhoneRun's static constructor, so the server is started and the
        // environment variables are set before this search.
        PhoneRun.Ready();
        // Static field initializers cannot await, so the search is run on the thread pool and
        // blocked on with Result.
        return Task.Run(() => new YelpApiService().SearchAsync(city)).Result.Select(b => b.Name).ToArray();
    }

    /// <summary>
    /// Counts screen lines that end with any of the names, so "[3] Pearl District Sushi" counts
    /// once and lines with other text after a name do not count.
    /// </summary>
    static int Shown(Phone phone, string[] names) => phone.Screen().Count(line => names.Any(line.EndsWith));

    /// <summary>
    /// The default four seconds lets the spin settle: the swipe test finds no names after 0.5
    /// seconds and five after 4 seconds in total.
    /// </summary>
    static async Task Spin(Phone phone, string place, double seconds = 4)
    {
        await phone.Act("type " + place);
        await phone.Tap("Spin for Dinner");
        await phone.Act("wait " + seconds);
    }

    [Fact]
    public void Start_TakesThePhonesPositionWhenLocationIsAllowed()
    {
        // With a GPS fix and location allowed, the search box is left empty and only its
        // placeholder offers the current location.
        PhoneRun.Start("--gps 40.44,-79.99", (phone, output) =>
        {
            var screen = phone.Screen();
            Assert.Equal("== LandingPage", screen[0]);
            Assert.Contains("search: \"\" placeholder: \"Current Location\"", screen);
            Assert.Contains("[2] Spin for Dinner", screen);
            Assert.Contains("[4] Privacy Policy", screen);
            return Task.CompletedTask;
        });
        PhoneRun.Start("--gps 40.44,-79.99 --deny-location", (phone, output) =>
        {
            Assert.DoesNotContain(phone.Screen(), line => line.Contains("Current Location"));
            return Task.CompletedTask;
        });
        // With location services off, tapping the map marker explains how to search instead of
        // taking a position.
        PhoneRun.Start("--gps 40.44,-79.99 --location-off", async (phone, output) =>
        {
            await phone.Tap("image: ic_map-marker-alt");
            Assert.Contains("Allow location access to search near you, or type a place.", phone.Screen());
        });
    }

    [Fact]
    public void Spin_ShowsFiveRestaurantsOfThePlace_OrSaysWhatIsWrong()
    {
        PhoneRun.Start("", async (phone, output) =>
        {
            await Spin(phone, "Pittsburgh");
            Assert.Equal("== SpinnerPage", phone.Screen()[0]);
            Assert.Equal(5, Shown(phone, Pittsburgh));
        });
        PhoneRun.Start("", async (phone, output) =>
        {
            // An empty place with no location gives a prompt; "back" returns to the landing page
            // before the next spin.
            await Spin(phone, "", 1);
            Assert.Contains("Type a place, or tap the marker to use your location.", phone.Screen());
            await phone.Act("back");
            await Spin(phone, "Atlantis", 1);
            Assert.Contains("Could not execute search, try specifying a more exact location.", phone.Screen());
        });
        // The GPS fix is Portland's, so after the marker tap and an empty typed place, the five
        // names shown are Portland's even though Pittsburgh was typed first.
        PhoneRun.Start("--gps 45.52,-122.68", async (phone, output) =>
        {
            await phone.Act("type Pittsburgh");
            await phone.Tap("image: ic_map-marker-alt");
            await Spin(phone, "");
            Assert.Equal(5, Shown(phone, Portland));
        });
    }

    [Fact]
    public void SpinAgain_SwipeSpinsAndSearchesTheNewPlace_ThreeItemsOnASmallScreen()
    {
        PhoneRun.Start("", async (phone, output) =>
        {
            await Spin(phone, "Portland");
            // Swipe down spins again with the newly typed place; halfway through the spin no names
            // of either city are visible.
            await phone.Act("type pittsburgh");
            await phone.Act("swipe down");
            await phone.Act("wait 0.5");
            Assert.Equal(0, Shown(phone, Pittsburgh.Concat(Portland).ToArray()));
            await phone.Act("wait 3.5");
            Assert.Equal(5, Shown(phone, Pittsburgh));
        });
        // On a 720x1280 screen at scale 2, only three of the five results fit.
        PhoneRun.Start("--screen 720x1280@2", async (phone, output) =>
        {
            await Spin(phone, "Portland");
            Assert.Equal(3, Shown(phone, Portland));
        });
    }

    [Fact]
    public void Details_ShowTheTappedRestaurant_AndItsPhoneRowDials()
    {
        PhoneRun.Start("", async (phone, output) =>
        {
            await Spin(phone, "97209");
            await phone.Tap("Pearl District Sushi");
            var screen = phone.Screen();
            Assert.Equal("== DetailPage: Pearl District Sushi", screen[0]);
            Assert.Contains("198 Reviews", screen);
            Assert.Contains("$$$ |", screen);
            // Tapping the phone row writes a "dial:" line to the output log instead of placing a
            // call.
            await phone.Tap("(503) 555-0204");
            Assert.Contains("dial: (503) 555-0204", output.ToString());
        });
    }

    [Fact]
    public void Links_OpenTheirSitesInTheBrowser()
    {
        PhoneRun.Start("", async (phone, output) =>
        {
            await phone.Tap("Privacy Policy");
            await phone.Tap("image: ii_logo_wide_blue");
            await Spin(phone, "", 0.1);
            await phone.Tap("image: yelp_logo");
            // Only "browser:" lines are compared, trimmed so line-ending whitespace does not
            // matter, and their order must match the tap order.
            Assert.Equal(new[] { BaseViewModel.PrivacyPolicyUrl, BaseViewModel.InfinityUrl, BaseViewModel.YelpUrl }.Select(u => "browser: " + u),
                output.ToString().Split('\n').Where(l => l.StartsWith("browser:")).Select(l => l.Trim()));
        });
    }

    [Fact]
    public void Offline_ShowsTheOfflinePageUntilTheNetworkIsBack()
    {
        PhoneRun.Start("", async (phone, output) =>
        {
            await phone.Act("offline");
            Assert.Equal("== ErrorOfflinePage", phone.Screen()[0]);
            await phone.Tap("Refresh");
            Assert.Equal("== ErrorOfflinePage", phone.Screen()[0]);
            await phone.Act("online");
            Assert.Equal("== LandingPage", phone.Screen()[0]);
            await phone.Act("offline");
            // Setting the network directly, without the "online" command, leaves the offline page
            // shown until Refresh checks the network again.
            DeviceHost.Network = NetworkAccess.Internet;
            await phone.Tap("Refresh");
            Assert.Equal("== LandingPage", phone.Screen()[0]);
            await Spin(phone, "97209");
            await phone.Tap("Pearl District Sushi");
            // Losing and regaining the network on the detail page must bring back that same detail
            // page, not the landing page.
            await phone.Act("online");
            await phone.Act("offline");
            await phone.Act("online");
            Assert.Equal("== DetailPage: Pearl District Sushi", phone.Screen()[0]);
        });
    }

    [Fact]
    public void Back_ReturnsFromDetailsToTheSpinnerAndToTheLandingPage()
    {
        PhoneRun.Start("", async (phone, output) =>
        {
            await Spin(phone, "97209");
            await phone.Tap("Pearl District Sushi");
            await phone.Act("back");
            Assert.Equal("== SpinnerPage", phone.Screen()[0]);
            await phone.Act("back");
            Assert.Equal("== LandingPage", phone.Screen()[0]);
        });
    }
}
