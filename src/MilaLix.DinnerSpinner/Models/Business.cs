/*
 * Newtonsoft.Json shapes for one business of a Yelp search answer, mapped by JSON name onto the
 * properties, with Category, BusinessHours and OpenHours as its nested lists. RestaurantViewModel
 * reads these to build a restaurant card.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace MilaLix.DinnerSpinner.Models
{
    // A business of Yelp's business search.
    public class Business
    {
        [JsonProperty("name")] public string Name { get; set; }
        [JsonProperty("image_url")] public string ImageUrl { get; set; }
        [JsonProperty("url")] public string Url { get; set; }
        [JsonProperty("review_count")] public int ReviewCount { get; set; }
        [JsonProperty("categories")] public List<Category> Categories { get; set; }
        [JsonProperty("rating")] public double Rating { get; set; }
        [JsonProperty("price")] public string Price { get; set; }
        [JsonProperty("display_phone")] public string DisplayPhone { get; set; }
        /// <summary>
        /// RestaurantViewModel reads only the first entry. A null or empty list leaves the
        /// restaurant shown as closed, with no opening time.
        /// </summary>
        [JsonProperty("business_hours")] public List<BusinessHours> BusinessHours { get; set; }
    }

    public class Category
    {
        [JsonProperty("title")] public string Title { get; set; }
    }

    public class BusinessHours
    {
        [JsonProperty("open")] public List<OpenHours> Open { get; set; }
        /// <summary>
        /// When true, RestaurantViewModel skips working out the next opening.
        /// </summary>
        [JsonProperty("is_open_now")] public bool IsOpenNow { get; set; }
    }

    // day 0 is Monday; start is "HHMM".
    public class OpenHours
    {
        /// <summary>
        /// Combined with Start into a minute of the week, counting from Monday 00:00.
        /// </summary>
        [JsonProperty("day")] public int Day { get; set; }
        [JsonProperty("start")] public string Start { get; set; }
    }
}
