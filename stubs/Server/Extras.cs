// Stand-in for the phone app's back end, a directions service and a URL shortener:
// the directions service, the URL shortener and the back end's transport documents.
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace EvnoTor.Routes.Stubs.Server
{
    public static class Extras
    {
        /// <summary>The one average speed every leg's duration is computed from.</summary>
        public const double AverageSpeedKmh = 40;

        private const double EarthRadiusMetres = 6371000;
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>Great-circle (haversine) distance in metres.</summary>
        public static double Haversine((double Lat, double Lon) a, (double Lat, double Lon) b)
        {
            double Rad(double deg) => deg * Math.PI / 180;
            double h = Math.Pow(Math.Sin(Rad(b.Lat - a.Lat) / 2), 2) + Math.Cos(Rad(a.Lat)) * Math.Cos(Rad(b.Lat)) * Math.Pow(Math.Sin(Rad(b.Lon - a.Lon) / 2), 2);
            return 2 * EarthRadiusMetres * Math.Asin(Math.Min(1, Math.Sqrt(h)));
        }

        private static (double Lat, double Lon)? Point(string s)
        {
            var parts = (s ?? "").Split(',', StringSplitOptions.TrimEntries);
            return parts.Length == 2 && double.TryParse(parts[0], NumberStyles.Float, Inv, out var lat) && double.TryParse(parts[1], NumberStyles.Float, Inv, out var lon)
                && Math.Abs(lat) <= 90 && Math.Abs(lon) <= 180 ? (lat, lon) : null;
        }

        private static string DurationText(int seconds)
        {
            int mins = Math.Max(1, (int)Math.Round(seconds / 60.0)), h = mins / 60, m = mins % 60;
            string Min(int n) => $"{n} min{(n == 1 ? "" : "s")}";
            return h == 0 ? Min(m) : $"{h} hour{(h == 1 ? "" : "s")}" + (m > 0 ? " " + Min(m) : "");
        }

        /// <summary>
        /// Each leg is a straight great-circle line at one fixed speed rather than a road route, so
        /// its distance and duration are not what a directions service would give.
        /// </summary>
        private static object Leg((double Lat, double Lon) a, (double Lat, double Lon) b)
        {
            int metres = (int)Math.Round(Haversine(a, b));
            int seconds = (int)Math.Round(metres / (AverageSpeedKmh * 1000 / 3600));
            return new
            {
                distance = new { value = metres, text = metres < 1000 ? $"{metres} m" : (metres / 1000.0).ToString("0.0", Inv) + " km" },
                duration = new { value = seconds, text = DurationText(seconds) },
                start_location = new { lat = a.Lat, lng = a.Lon },
                end_location = new { lat = b.Lat, lng = b.Lon }
            };
        }

        private static string Escape(string s) => s.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");

        /// <summary>A one-page PDF (Helvetica, WinAnsi) showing the given lines.</summary>
        public static byte[] Pdf(IEnumerable<string> lines)
        {
            string text = string.Join("\n", lines.Select((l, i) => $"BT /F1 12 Tf 50 {790 - i * 20} Td ({Escape(l)}) Tj ET"));
            string[] objects =
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
                $"<< /Length {Encoding.Latin1.GetByteCount(text)} >>\nstream\n{text}\nendstream"
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(Encoding.Latin1.GetByteCount(pdf.ToString()));
                pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
            }
            int xref = Encoding.Latin1.GetByteCount(pdf.ToString());
            pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
            foreach (int o in offsets) pdf.Append($"{o:0000000000} 00000 n \n");
            pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            return Encoding.Latin1.GetBytes(pdf.ToString());
        }

        public static void Map(WebApplication app)
        {
            var S = StubServer.Store;

            // Directions: origin, destination and waypoints=optimize:true|lat,lon|... Waypoints are
            // put nearest-first (greedy, from the origin) unless the request says optimize:false.
            app.MapGet("/directions/json", (HttpRequest q) =>
            {
                var origin = Point(q.Query["origin"]);
                var destination = Point(q.Query["destination"]);
                var waypoints = new List<(double Lat, double Lon)>();
                bool optimize = true, valid = origin != null && destination != null;
                foreach (string part in ((string)q.Query["waypoints"] ?? "").Split('|', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
                {
                    if (part.StartsWith("optimize:", StringComparison.OrdinalIgnoreCase)) { optimize = !part.EndsWith("false", StringComparison.OrdinalIgnoreCase); continue; }
                    // A via: point becomes a full stop with its own leg here, where a directions
                    // service passes through it without stopping.
                    var p = Point(part.StartsWith("via:", StringComparison.OrdinalIgnoreCase) ? part[4..] : part);
                    if (p == null) valid = false; else waypoints.Add(p.Value);
                }
                if (!valid)
                    return Results.Json(new { status = "INVALID_REQUEST", error_message = "origin, destination and waypoints must be lat,lon", routes = Array.Empty<object>() }, statusCode: 400);

                var order = new List<int>();
                var left = Enumerable.Range(0, waypoints.Count).ToList();
                var current = origin.Value;
                while (left.Count > 0)
                {
                    var here = current;
                    // Picks the nearest remaining point to the previous stop, a greedy order that
                    // can be longer than the shortest order an optimizing directions service looks
                    // for.
                    int next = optimize ? left.OrderBy(i => Haversine(here, waypoints[i])).First() : left[0];
                    order.Add(next);
                    left.Remove(next);
                    current = waypoints[next];
                }
                var stops = new[] { origin.Value }.Concat(order.Select(i => waypoints[i])).Append(destination.Value).ToList();
                var legs = stops.Zip(stops.Skip(1), Leg).ToList();
                return Results.Json(new { status = "OK", routes = new[] { new { summary = $"Great-circle legs at {AverageSpeedKmh} km/h", waypoint_order = order, legs } } });
            });

            // Shortener: the code is taken from the long url's hash, so the same url gets the same code.
            app.MapGet("/shorten", (HttpRequest q) =>
            {
                string url = q.Query["url"];
                if (!Uri.TryCreate(url, UriKind.Absolute, out var uri) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
                    return Results.BadRequest("url must be an absolute http(s) address");
                string hash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(url))).ToLowerInvariant();
                int length = 6;
                while (S.ShortUrls.TryGetValue(hash[..length], out var other) && other != url) length++;
                S.ShortUrls[hash[..length]] = url;
                return Results.Text($"{q.Scheme}://{q.Host}/s/{hash[..length]}", "text/plain");
            });

            app.MapGet("/s/{code}", (string code) =>
                S.ShortUrls.TryGetValue(code, out var url) ? Results.Redirect(url) : Results.NotFound());

            // A picking's transport document, by its document number (".pdf" optional).
            app.MapGet("/Documents/{name}", (string name) =>
            {
                string nr = name.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase) ? name[..^4] : name;
                var p = S.Pickings.FirstOrDefault(p => string.Equals(p.NrDocument, nr, StringComparison.OrdinalIgnoreCase));
                if (p == null) return Results.NotFound();
                var c = StubServer.FindClient(p.ClientId);
                string type = p.WaybillEmissionType ?? ((WaybillEmissionType)(c?.WaybillEmissionType ?? 0)).ToString();
                return Results.File(Pdf(new[]
                {
                    $"Transport document {p.NrDocument}", $"Waybill emission: {type}", $"Date: {p.Date}",
                    $"Producer: {c?.Name} (NIF {c?.Nif})", $"Address: {c?.Address}",
                    $"Producer local code: {c?.ProducerLocalCode}  SIRAPA: {c?.SirapaCode}",
                    $"Quantity picked: {p.QtdPickedLt.ToString(Inv)} lt", $"Planned route: {p.PlannedRouteId}", $"Driver: {p.UserName}"
                }), "application/pdf");
            });
        }
    }
}
