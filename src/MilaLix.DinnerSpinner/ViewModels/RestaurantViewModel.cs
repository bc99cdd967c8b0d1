/*
 * Flattens a Yelp Business into what a restaurant card shows and, when the business is closed,
 * works out how long until it next opens. Times count in minutes from Monday 00:00, so a start
 * later this week and one early next week compare on one weekly cycle. The one-argument
 * constructor uses DateTime.Now.
 */
using System;
using System.Linq;
using MilaLix.DinnerSpinner.Models;

namespace MilaLix.DinnerSpinner.ViewModels
{
    public class RestaurantViewModel
    {
        const int MinutesInWeek = 7 * 24 * 60;

        public RestaurantViewModel(Business business) : this(business, DateTime.Now) { }

        public RestaurantViewModel(Business business, DateTime now)
        {
            Name = business.Name;
            // Categories join as "Pizza, Italian"; missing categories give an empty string.
            Type = string.Join(", ", business.Categories?.Select(c => c.Title) ?? Enumerable.Empty<string>());
            Stars = business.Rating;
            ReviewCount = business.ReviewCount;
            Cost = business.Price;
            Phone = business.DisplayPhone;
            ImageUrl = business.ImageUrl;
            Url = business.Url;
            var hours = business.BusinessHours?.FirstOrDefault();
            IsOpen = hours?.IsOpenNow ?? false;
            if (!IsOpen && hours?.Open?.Count > 0)
            {
                // Yelp's day 0 is Monday; DayOfWeek's is Sunday.
                var minuteOfWeek = ((int)now.DayOfWeek + 6) % 7 * 1440 + now.Hour * 60 + now.Minute;
                var minutes = hours.Open
                    .Select(o => o.Day * 1440 + int.Parse(o.Start.Substring(0, 2)) * 60 + int.Parse(o.Start.Substring(2, 2)))
                    .Min(start => (start - minuteOfWeek + MinutesInWeek) % MinutesInWeek);
                // Integer division drops leftover minutes: 150 gives 2 hours. OpensAt stays null
                // when open or without hours.
                OpensAt = minutes >= 60 ? $"{minutes / 60} hours" : $"{minutes} minutes";
            }
        }

        public string Name { get; }
        public string Type { get; }
        public double Stars { get; }
        public int ReviewCount { get; }
        public string Cost { get; }
        public string Phone { get; }
        public string ImageUrl { get; }
        public string Url { get; }
        public bool IsOpen { get; }
        public string OpensAt { get; }
    }
}
