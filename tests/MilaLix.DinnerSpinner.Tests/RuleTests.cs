/*
 * Tests the rules under the pages: the Yelp search mapped into restaurant view models, the time
 * until a closed restaurant opens, and the value converters bound in the pages. The search test
 * calls PhoneRun.Ready so the local server is running first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using MilaLix.DinnerSpinner.Converters;
using MilaLix.DinnerSpinner.Models;
using MilaLix.DinnerSpinner.Services;
using MilaLix.DinnerSpinner.ViewModels;
using Xunit;

public class RuleTests
{
    [Fact]
    public async Task YelpSearch_GivesTheRestaurantsOfAPlace_OrYelpsDescriptionOfTheError()
    {
        PhoneRun.Ready();
        var yelp = new YelpApiService();
        var portland = (await yelp.SearchAsync("Portland")).Select(b => new RestaurantViewModel(b)).ToList();
        // The full search returns seven restaurants, although the spinner shows five of them.
        Assert.Equal(7, portland.Count);
        var sushi = portland.Single(r => r.Name == "Pearl District Sushi");
        Assert.Equal(("Sushi Bars, Japanese", 4.5, 198, "$$$", "(503) 555-0204"), (sushi.Type, sushi.Stars, sushi.ReviewCount, sushi.Cost, sushi.Phone));
        Assert.Equal("https://www.yelp.com/biz/pearl-district-sushi-portland", sushi.Url);
        // A business with no price level gets a null Cost.
        Assert.Null(portland.Single(r => r.Name == "Hawthorne Vegan Kitchen").Cost);

        var nearby = await yelp.SearchAsync(40.44, -79.99);
        Assert.Equal("Three Rivers Noodle Bar", nearby[0].Name);
        Assert.Equal(7, nearby.Count);

        // Yelp's error description becomes the exception message, the same text the spinner page
        // shows.
        var error = await Assert.ThrowsAsync<YelpApiException>(() => yelp.SearchAsync("Atlantis"));
        Assert.Equal("Could not execute search, try specifying a more exact location.", error.Message);
    }

    [Fact]
    public void OpensAt_IsTheTimeUntilTheNextOpening()
    {
        // Day 0 is Monday, as the first check shows: it opens at 11:00 Monday and 11:30 Tuesday.
        var closed = new Business
        {
            BusinessHours = new List<BusinessHours> { new BusinessHours { Open = new List<OpenHours>
            {
                new OpenHours { Day = 0, Start = "1100" },
                new OpenHours { Day = 1, Start = "1130" }
            } } }
        };
        var monday = new DateTime(2026, 12, 7);
        Assert.Equal("40 minutes", new RestaurantViewModel(closed, monday.AddHours(10).AddMinutes(20)).OpensAt);
        // At 23:00 Monday the next opening is 11:30 Tuesday, 12.5 hours away, shown as "12 hours";
        // under an hour is shown in minutes.
        Assert.Equal("12 hours", new RestaurantViewModel(closed, monday.AddHours(23)).OpensAt);
        // At 12:00 Tuesday the next opening is 11:00 the following Monday: six days less one hour,
        // 143 hours.
        Assert.Equal("143 hours", new RestaurantViewModel(closed, monday.AddDays(1).AddHours(12)).OpensAt);
    }

    [Fact]
    public void Converters_ThatThePagesRelyOn()
    {
        object Convert(Xamarin.Forms.IValueConverter converter, object value, object parameter = null)
            => converter.Convert(value, typeof(bool), parameter, CultureInfo.InvariantCulture);

        Assert.Equal(false, Convert(new InverseBoolConverter(), true));
        Assert.Equal(true, Convert(new InverseBoolConverter(), false));
        Assert.Equal(true, Convert(new IsNullToBoolConverter(), null));
        Assert.Equal(false, Convert(new IsNullToBoolConverter(), "$$"));
        // The "true" parameter inverts IsNullToBoolConverter, so non-null gives true.
        Assert.Equal(true, Convert(new IsNullToBoolConverter(), "$$", "true"));
        Assert.Equal(false, Convert(new IsNullToBoolConverter(), null, "true"));
        // A non-empty string gives true and an empty one false.
        Assert.Equal(true, Convert(new EmptyStringToBoolConverter(), "(412) 555-0101"));
        Assert.Equal(false, Convert(new EmptyStringToBoolConverter(), ""));
    }
}
