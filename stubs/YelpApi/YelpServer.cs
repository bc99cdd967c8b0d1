// Stand-in for Yelp's API, written for this app: its business search (GET /businesses/search) over the made-up
// restaurants of restaurants.json, on 127.0.0.1. Its JSON keeps Yelp's field names and shape.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

public record Restaurant(string Name, string[] Categories, double Rating, int ReviewCount, string Price, string Phone,
    double Lat, double Lon, string Address, string City, string State, string Zip, string Hours, int[] Closed);

public static class YelpServer
{
    const double RadiusMeters = 40000;
    static readonly JsonSerializerOptions Yelp = new JsonSerializerOptions
    {
        PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower,
        DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull
    };

    // Usage: YelpApi PORT [KEY]; the key it accepts is KEY, else YELP_API_KEY.
    public static void Main(string[] args)
    {
        var port = int.Parse(args[0]);
        Start(port, args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("YELP_API_KEY"));
        Console.WriteLine($"Yelp replacement on http://127.0.0.1:{port}/");
        Thread.Sleep(Timeout.Infinite);
    }

    public static HttpListener Start(int port, string key)
    {
        var data = JsonSerializer.Deserialize<Restaurant[]>(typeof(YelpServer).Assembly.GetManifestResourceStream("restaurants.json"),
            new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                var context = await listener.GetContextAsync();
                var (status, body) = Answer(context.Request, data, key);
                var bytes = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(body, Yelp));
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes);
                context.Response.Close();
            }
        });
        return listener;
    }

    static (int, object) Error(int status, string code, string description) => (status, new { Error = new { Code = code, Description = description } });

    static (int, object) Answer(HttpListenerRequest request, Restaurant[] data, string key)
    {
        // The only query parameters read are location, latitude, longitude, offset and limit.
        // term, categories, price, sort_by, open_now and Yelp's other filters are ignored here,
        // but Yelp filters and sorts by them.
        var query = request.QueryString;
        var authorization = request.Headers["Authorization"];
        if (string.IsNullOrEmpty(authorization)) return Error(401, "TOKEN_MISSING", "An access token must be supplied in order to use this endpoint.");
        if (authorization != "Bearer " + key) return Error(401, "TOKEN_INVALID", "Invalid access token or authorization header.");
        if (request.Url.AbsolutePath.TrimEnd('/') != "/businesses/search") return Error(404, "NOT_FOUND", "Resource could not be found.");
        IEnumerable<(Restaurant, double?)> found;
        var location = query["location"]?.Trim();
        if (!string.IsNullOrEmpty(location))
        {
            // A location matches only a city, a state, a ZIP or "City, State" exactly, ignoring
            // case. Any other text gives LOCATION_NOT_FOUND here, while Yelp geocodes free-form
            // addresses and place names.
            found = data.Where(r => new[] { r.City, r.State, r.Zip, r.City + ", " + r.State }.Contains(location, StringComparer.OrdinalIgnoreCase))
                .Select(r => (r, (double?)null)).ToList();
            if (!found.Any()) return Error(400, "LOCATION_NOT_FOUND", "Could not execute search, try specifying a more exact location.");
        }
        else if (double.TryParse(query["latitude"], NumberStyles.Float, CultureInfo.InvariantCulture, out var latitude)
            && double.TryParse(query["longitude"], NumberStyles.Float, CultureInfo.InvariantCulture, out var longitude))
            found = data.Select(r => (r, (double?)Distance(latitude, longitude, r.Lat, r.Lon))).Where(f => f.Item2 <= RadiusMeters).OrderBy(f => f.Item2).ToList();
        else
            return Error(400, "VALIDATION_ERROR", "Please specify a location or a latitude and longitude");
        var offset = int.TryParse(query["offset"], out var o) ? o : 0;
        var limit = int.TryParse(query["limit"], out var l) ? Math.Min(l, 50) : 20;
        var now = DateTime.Now;
        // This stub's response has no region object, which Yelp's search response includes.
        return (200, new
        {
            Businesses = found.Skip(offset).Take(limit).Select(f => Business(f.Item1, f.Item2, now)).ToList(),
            Total = found.Count()
        });
    }

    static object Business(Restaurant r, double? distance, DateTime now)
    {
        var id = string.Concat((r.Name + " " + r.City).ToLowerInvariant().Where(c => char.IsLetterOrDigit(c) || c == ' ')).Replace(' ', '-');
        var hours = r.Hours.Split('-');
        var open = Enumerable.Range(0, 7).Where(day => !r.Closed.Contains(day))
            .Select(day => new { IsOvernight = string.CompareOrdinal(hours[1], hours[0]) <= 0, Start = hours[0], End = hours[1], Day = day }).ToList();
        var minuteOfWeek = ((int)now.DayOfWeek + 6) % 7 * 1440 + now.Hour * 60 + now.Minute;
        var isOpenNow = open.Any(h =>
        {
            var start = h.Day * 1440 + Minutes(h.Start);
            var end = h.Day * 1440 + Minutes(h.End) + (h.IsOvernight ? 1440 : 0);
            return (minuteOfWeek >= start && minuteOfWeek < end) || (minuteOfWeek + 7 * 1440 >= start && minuteOfWeek + 7 * 1440 < end);
        });
        var phone = r.Phone.Length == 12 ? $"({r.Phone.Substring(2, 3)}) {r.Phone.Substring(5, 3)}-{r.Phone.Substring(8)}" : "";
        return new
        {
            Id = id,
            Alias = id,
            r.Name,
            ImageUrl = $"https://s3-media1.fl.yelpcdn.com/bphoto/{id}/o.jpg",
            Url = $"https://www.yelp.com/biz/{id}",
            r.ReviewCount,
            Categories = r.Categories.Select(c => new { Alias = c.ToLowerInvariant().Replace(' ', '_'), Title = c }),
            r.Rating,
            Coordinates = new { Latitude = r.Lat, Longitude = r.Lon },
            r.Price,
            Location = new { Address1 = r.Address, r.City, ZipCode = r.Zip, Country = "US", r.State, DisplayAddress = new[] { r.Address, $"{r.City}, {r.State} {r.Zip}" } },
            r.Phone,
            DisplayPhone = phone,
            Distance = distance,
            BusinessHours = new[] { new { Open = open, HoursType = "REGULAR", IsOpenNow = isOpenNow } }
        };
    }

    static int Minutes(string hhmm) => int.Parse(hhmm.Substring(0, 2)) * 60 + int.Parse(hhmm.Substring(2));

    static double Distance(double lat1, double lon1, double lat2, double lon2)
    {
        const double EarthRadius = 6371000;
        double Radians(double degrees) => degrees * Math.PI / 180;
        var a = Math.Pow(Math.Sin(Radians(lat2 - lat1) / 2), 2)
            + Math.Cos(Radians(lat1)) * Math.Cos(Radians(lat2)) * Math.Pow(Math.Sin(Radians(lon2 - lon1) / 2), 2);
        return 2 * EarthRadius * Math.Asin(Math.Sqrt(a));
    }
}
