/*
 * Newtonsoft.Json shapes for a Yelp search answer and for the error body YelpApiService reads when
 * a request fails. Only Businesses is passed on.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace MilaLix.DinnerSpinner.Models
{
    public class SearchResponse
    {
        [JsonProperty("businesses")] public List<Business> Businesses { get; set; }
        [JsonProperty("total")] public int Total { get; set; }
    }

    public class ErrorResponse
    {
        [JsonProperty("error")] public Error Error { get; set; }
    }

    public class Error
    {
        [JsonProperty("code")] public string Code { get; set; }
        [JsonProperty("description")] public string Description { get; set; }
    }
}
