// Replacement for the app's transit services: the city list, Search, DeepSearch and GetResults, computed from cities.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Unicode;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace TransitApi
{
    public class City
    {
        public string code { get; set; }
        public string name { get; set; }
        public Dictionary<string, List<string>> lines { get; set; }
    }

    public static class TransitServer
    {
        public static WebApplication Start(string url)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls(url);
            builder.Services.ConfigureHttpJsonOptions(options =>
            {
                options.SerializerOptions.PropertyNamingPolicy = null;
                options.SerializerOptions.Encoder = JavaScriptEncoder.Create(UnicodeRanges.All);
            });
            WebApplication app = builder.Build();
            List<City> cities = JsonSerializer.Deserialize<List<City>>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "cities.json")));

            app.MapGet("/zuoche/china/index", () => cities.Select(city => new { city.code, city.name }));
            app.MapGet("/Zuoche/China/Search/", (string si, string di, string m) =>
            {
                City city = cities.FirstOrDefault(c => c.code == m);
                List<string> stations = Stations(city);
                string result = "-1";
                if (stations.Contains(si) && stations.Contains(di))
                    result = Routes(city, si, di).Count > 0 ? "0" : "-1";
                else if (stations.Any(s => s.Contains(si ?? "")) && stations.Any(s => s.Contains(di ?? "")))
                    result = "1";
                return new { result };
            });
            app.MapGet("/Zuoche/China/DeepSearch/", (string si, string di, string m) =>
            {
                City city = cities.FirstOrDefault(c => c.code == m);
                var stations = Stations(city).Select((name, i) => new { key = m + (i + 1).ToString("D2"), value = name }).ToList();
                return new { siList = stations.Where(s => s.value.Contains(si ?? "")), diList = stations.Where(s => s.value.Contains(di ?? "")) };
            });
            app.MapGet("/Zuoche/China/GetResults/", (string si, string di, string m) =>
            {
                List<string> routes = Routes(cities.FirstOrDefault(c => c.code == m), si, di);
                return new { result = routes.Count > 0 ? "0" : "-1", title = si + " → " + di, resultList = routes.Select(route => new { Name = route }) };
            });
            app.Start();
            return app;
        }

        private static List<string> Stations(City city)
        {
            return city == null ? new List<string>() : city.lines.Values.SelectMany(line => line).Distinct().ToList();
        }

        private static List<string> Routes(City city, string si, string di)
        {
            var routes = new List<string>();
            if (city == null)
                return routes;
            foreach (var line in city.lines.Where(l => l.Value.Contains(si) && l.Value.Contains(di)))
            {
                routes.Add(Leg(line, si, di));
            }
            if (routes.Count > 0)
                return routes;
            foreach (var first in city.lines.Where(l => l.Value.Contains(si)))
            {
                foreach (var second in city.lines.Where(l => l.Value.Contains(di)))
                {
                    string transfer = first.Value.FirstOrDefault(second.Value.Contains);
                    if (transfer != null)
                        routes.Add(Leg(first, si, transfer) + "，在" + transfer + "换乘" + Leg(second, transfer, di));
                }
            }
            return routes;
        }

        private static string Leg(KeyValuePair<string, List<string>> line, string from, string to)
        {
            int start = line.Value.IndexOf(from), end = line.Value.IndexOf(to);
            IEnumerable<string> stops = line.Value.Skip(Math.Min(start, end)).Take(Math.Abs(end - start) + 1);
            return line.Key + " " + string.Join("→", start <= end ? stops : stops.Reverse()) + "（" + Math.Abs(end - start) + "站）";
        }
    }
}
