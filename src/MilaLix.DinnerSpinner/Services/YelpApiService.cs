/*
 * Sends Yelp business searches for restaurants, at most 50 per call, either by place name or by
 * coordinates. Both go through one HttpClient whose base address and bearer key come from the
 * environment. Both public overloads build a query and share Search, which returns the businesses
 * list or throws YelpApiException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using MilaLix.DinnerSpinner.Models;
using Newtonsoft.Json;

namespace MilaLix.DinnerSpinner.Services
{
    // Yelp's business search for restaurants near a place or a position. YELP_API_URL and YELP_API_KEY set where it asks.
    public class YelpApiService
    {
        readonly HttpClient _client;

        public YelpApiService()
        {
            // Without YELP_API_URL the public Yelp v3 address is used; without YELP_API_KEY the
            // bearer token is empty.
            _client = new HttpClient { BaseAddress = new Uri(Environment.GetEnvironmentVariable("YELP_API_URL") ?? "https://api.yelp.com/v3/") };
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Environment.GetEnvironmentVariable("YELP_API_KEY") ?? "");
        }

        public Task<List<Business>> SearchAsync(string location) => Search("location=" + Uri.EscapeDataString(location));

        public Task<List<Business>> SearchAsync(double latitude, double longitude)
            => Search(string.Format(CultureInfo.InvariantCulture, "latitude={0}&longitude={1}", latitude, longitude));

        async Task<List<Business>> Search(string query)
        {
            using var response = await _client.GetAsync("businesses/search?categories=restaurants&limit=50&" + query);
            var json = await response.Content.ReadAsStringAsync();
            if (!response.IsSuccessStatusCode)
                throw new YelpApiException(JsonConvert.DeserializeObject<ErrorResponse>(json)?.Error?.Description ?? response.ReasonPhrase);
            return JsonConvert.DeserializeObject<SearchResponse>(json).Businesses;
        }
    }

    // An error answer of Yelp's, with its description.
    public class YelpApiException : Exception
    {
        public YelpApiException(string message) : base(message) { }
    }
}
