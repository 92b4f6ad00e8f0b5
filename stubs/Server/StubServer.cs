// Stand-in for the phone app's back end, a directions service and a URL shortener:
// starts the server and maps the back end's routes (the other two live in Extras.cs).
using System.Globalization;
using System.Security.Cryptography;
using System.Text.Json.Serialization;

namespace EvnoTor.Routes.Stubs.Server
{
    public enum WaybillEmissionType { Manual = 0, ApaId_EGAR1 = 1, PickingPoint_EGAR2 = 2 }

    public record LoginIn(string Username, string Password);
    public record ValueIn(double Value);
    public record CoordinateIn(double Latitude, double Longitude);
    public record PickingIn(int Id, int PlannedRouteId, int ClientId, double QtdPickedLt, string NrDocument, string Date, string DocumentUrl, string UserId, string UserName);
    public record DeliverIn(int Id, int ClientId, string Content, string WhoReceived, bool IsDelivered);
    public record DirectOfferIn(int ClientId, int OfferId, int Quantity, string WhoReceived);
    public record ProcedureIn(int Id, int ClientId, int Reason, string Obs, string Date);

    public static class StubServer
    {
        /// <summary>The servers' in-memory data; Start (or Store.Reset()) reloads it from data.json.</summary>
        public static Store Store { get; } = new Store();

        /// <summary>Paths that need no signed-in token.</summary>
        private static readonly string[] OpenPaths = { "/Account/Login", "/directions/", "/shorten", "/s/", "/Documents/" };

        /// <summary>Reloads data.json, starts listening on url (several may be separated by ';') and returns the running app.</summary>
        public static WebApplication Start(string url = "http://localhost:5080")
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            builder.Services.ConfigureHttpJsonOptions(o =>
            {
                o.SerializerOptions.PropertyNamingPolicy = null;
                o.SerializerOptions.PropertyNameCaseInsensitive = true;
                o.SerializerOptions.NumberHandling = JsonNumberHandling.AllowReadingFromString;
            });
            var app = builder.Build();
            foreach (var u in url.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)) app.Urls.Add(u);
            Store.Reset();

            app.Use(async (ctx, next) =>
            {
                await Store.Gate.WaitAsync();
                try
                {
                    string path = ctx.Request.Path.Value ?? "";
                    if (!OpenPaths.Any(p => path.StartsWith(p, StringComparison.OrdinalIgnoreCase)) && SignedIn(ctx) == null)
                    {
                        ctx.Response.StatusCode = StatusCodes.Status401Unauthorized;
                        return;
                    }
                    await next();
                }
                finally { Store.Gate.Release(); }
            });

            MapBackEnd(app);
            Extras.Map(app);
            app.StartAsync().Wait();
            return app;
        }

        internal static string Token(HttpContext c)
        {
            string h = c.Request.Headers.Authorization.ToString();
            return h.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? h[7..].Trim() : null;
        }

        internal static User SignedIn(HttpContext c) => Store.UserOfToken(Token(c));

        internal static Client FindClient(int id) => Store.Clients.FirstOrDefault(c => c.Id == id);

        private static IResult Bad(string message) => Results.BadRequest(new { Message = message });

        private static bool Blank(string s) => string.IsNullOrWhiteSpace(s);

        /// <summary>Makes a stored relative document address ("/Documents/...") absolute on this server.</summary>
        private static string Absolute(string url, HttpContext c) =>
            url != null && url.StartsWith('/') ? $"{c.Request.Scheme}://{c.Request.Host}{url}" : url;

        private static object PickingOut(Picking p, HttpContext c) => new
        {
            p.Id, p.PlannedRouteId, p.ClientId, p.QtdPickedLt, p.NrDocument, p.Date,
            DocumentUrl = Absolute(p.DocumentUrl, c), p.UserId, p.UserName
        };

        private static bool TryDate(string s, out string date)
        {
            bool ok = DateTime.TryParseExact(s, "yyyy-M-d", CultureInfo.InvariantCulture, DateTimeStyles.None, out var d);
            date = d.ToString("yyyy-MM-dd");
            return ok;
        }

        private static void MapBackEnd(WebApplication app)
        {
            var S = Store;

            app.MapPost("/Account/Login", (LoginIn b) =>
            {
                var u = S.Users.FirstOrDefault(u => string.Equals(u.Username, b?.Username?.Trim(), StringComparison.OrdinalIgnoreCase) && u.Password == b?.Password);
                if (u == null) return Results.Unauthorized();
                string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
                S.Sessions[token] = u.Id;
                return Results.Ok(new { u.Id, u.Name, u.Username, Token = token });
            });

            app.MapPost("/Account/Logout", (HttpContext c) =>
            {
                S.Logouts.Add(SignedIn(c).Username);
                S.Sessions.Remove(Token(c));
                return Results.Ok();
            });

            app.MapGet("/PlannedRoutes/{start}/{end}", (string start, string end, HttpContext c) =>
            {
                if (!TryDate(start, out var from) || !TryDate(end, out var to)) return Bad("Dates must be written as yyyy-M-d.");
                var r = S.Routes.Where(r => string.CompareOrdinal(r.Date, from) >= 0 && string.CompareOrdinal(r.Date, to) < 0)
                    .OrderBy(r => r.Date).ThenBy(r => r.Id).FirstOrDefault();
                if (r == null) return Results.NotFound();
                return Results.Ok(new
                {
                    r.Id,
                    Clients = r.ClientIds.Select(FindClient).Where(x => x != null).ToList(),
                    Pickings = S.Pickings.Where(p => p.PlannedRouteId == r.Id).Select(p => PickingOut(p, c)).ToList(),
                    Procedures = S.Procedures.Where(p => r.ClientIds.Contains(p.ClientId)).Select(p => new { p.Id, p.ClientId, p.Reason, p.Obs, p.Date }).ToList(),
                    Delivers = S.Delivers.Where(d => r.ClientIds.Contains(d.ClientId)).Select(d => new { d.Id, d.ClientId, d.Content, d.WhoReceived, d.IsDelivered }).ToList()
                });
            });

            app.MapPut("/PlannedRoutes/Close/{id:int}", (int id, ValueIn b) =>
            {
                var r = S.Routes.FirstOrDefault(r => r.Id == id);
                if (r == null) return Results.NotFound();
                if (r.Closed) return Bad("The planned route is already closed.");
                if (!(b?.Value > 0)) return Bad("The real quantity picked must be greater than zero.");
                (r.Closed, r.RealKg) = (true, b.Value);
                return Results.Ok();
            });

            app.MapPost("/Pickings", (HttpContext c, PickingIn p, string waybillEmissionType = null) =>
            {
                WaybillEmissionType? type = null;
                if (waybillEmissionType != null)
                {
                    if (!Enum.TryParse<WaybillEmissionType>(waybillEmissionType, true, out var t) || !Enum.IsDefined(t)) return Bad("Unknown waybill emission type.");
                    type = t;
                }
                if (p == null) return Bad("The picking is missing.");
                var route = S.Routes.FirstOrDefault(r => r.Id == p.PlannedRouteId);
                if (route == null) return Bad("Unknown planned route.");
                if (FindClient(p.ClientId) == null || !route.ClientIds.Contains(p.ClientId)) return Bad("Unknown client on this planned route.");
                if (!(p.QtdPickedLt > 0)) return Bad("The quantity picked must be greater than zero.");
                if (S.Pickings.Any(x => x.PlannedRouteId == route.Id && x.ClientId == p.ClientId)) return Bad("This client already has a picking on this planned route.");
                if (type == WaybillEmissionType.Manual && Blank(p.NrDocument)) return Bad("The document number is mandatory for a manual waybill.");

                string nr = p.NrDocument?.Trim(), url = type == null ? p.DocumentUrl : null;
                if (type is WaybillEmissionType.ApaId_EGAR1 or WaybillEmissionType.PickingPoint_EGAR2)
                {
                    nr = $"{(type == WaybillEmissionType.ApaId_EGAR1 ? "EGAR1" : "EGAR2")}-{DateTime.Today.Year}-{S.NextDocumentNumber++:000000}";
                    url = $"{c.Request.Scheme}://{c.Request.Host}/Documents/{nr}.pdf";
                }
                var user = SignedIn(c);
                var stored = new Picking
                {
                    Id = S.Pickings.Select(x => x.Id).DefaultIfEmpty().Max() + 1, PlannedRouteId = route.Id, ClientId = p.ClientId,
                    QtdPickedLt = p.QtdPickedLt, NrDocument = nr, Date = Store.Day(0), DocumentUrl = url,
                    UserId = user.Id, UserName = user.Name, WaybillEmissionType = type?.ToString()
                };
                S.Pickings.Add(stored);
                return Results.Ok(PickingOut(stored, c));
            });

            app.MapGet("/Clients/LastPickings/{clientId:int}/{n:int}", (int clientId, int n, HttpContext c) =>
                FindClient(clientId) == null ? Results.NotFound() : Results.Ok(S.Pickings.Where(p => p.ClientId == clientId)
                    .OrderByDescending(p => p.Date).ThenByDescending(p => p.Id).Take(Math.Max(n, 0)).Select(p => PickingOut(p, c)).ToList()));

            app.MapPut("/Clients/GeoReference/{id:int}", (int id, CoordinateIn b) =>
            {
                var client = FindClient(id);
                if (client == null) return Results.NotFound();
                if (b == null || Math.Abs(b.Latitude) > 90 || Math.Abs(b.Longitude) > 180) return Bad("Invalid coordinates.");
                (client.Latitude, client.Longitude) = (b.Latitude, b.Longitude);
                return Results.Ok();
            });

            app.MapGet("/Configs/LimitPlafon", () => Results.Ok(S.LimitPlafon));

            app.MapGet("/Delivers", () =>
            {
                // Pending deliveries whose client is on a route dated today or later, in stored order
                // (the app sorts them); the others have no next route and are left out.
                string today = Store.Day(0);
                return Results.Ok(S.Delivers.Where(d => !d.IsDelivered)
                    .Select(d => (d, client: FindClient(d.ClientId), route: S.Routes.Where(r => string.CompareOrdinal(r.Date, today) >= 0 && r.ClientIds.Contains(d.ClientId)).OrderBy(r => r.Date).FirstOrDefault()))
                    .Where(x => x.client != null && x.route != null)
                    .Select(x => new { x.d.Id, ClientName = x.client.Name, x.d.Content, NextPlannedRoute = x.route.Date + "T00:00:00" }).ToList());
            });

            app.MapPut("/Delivers/{id:int}", (int id, DeliverIn b) =>
            {
                var d = S.Delivers.FirstOrDefault(d => d.Id == id);
                if (d == null) return Results.NotFound();
                if (Blank(b?.WhoReceived)) return Bad("Who received the delivery is mandatory.");
                (d.IsDelivered, d.WhoReceived, d.DeliveredDate) = (true, b.WhoReceived.Trim(), Store.Day(0));
                return Results.Ok();
            });

            app.MapPost("/Delivers/DeliverDirectOffer", (HttpContext c, DirectOfferIn b) =>
            {
                if (b == null || FindClient(b.ClientId) == null) return Bad("Unknown client.");
                if (!S.Offers.Any(o => o.Id == b.OfferId)) return Bad("Unknown offer.");
                if (b.Quantity <= 0) return Bad("The quantity must be greater than zero.");
                if (Blank(b.WhoReceived)) return Bad("Who received the offer is mandatory.");
                S.DirectOfferDeliveries.Add(new DirectOfferDelivery { ClientId = b.ClientId, OfferId = b.OfferId, Quantity = b.Quantity, WhoReceived = b.WhoReceived.Trim(), Date = Store.Day(0), UserId = SignedIn(c).Id });
                return Results.Ok();
            });

            app.MapGet("/Offers/DirectOffers", () => Results.Ok(S.Offers));

            app.MapPost("/Procedures", (HttpContext c, ProcedureIn b) =>
            {
                if (b == null || FindClient(b.ClientId) == null) return Bad("Unknown client.");
                if (b.Reason < 2 || b.Reason > 6) return Bad("Unknown reason.");
                var p = new Procedure { Id = S.Procedures.Select(x => x.Id).DefaultIfEmpty().Max() + 1, ClientId = b.ClientId, Reason = b.Reason, Obs = b.Obs, State = "Open", Date = Store.Day(0), UserId = SignedIn(c).Id };
                S.Procedures.Add(p);
                return Results.Ok(new { p.Id, p.ClientId, p.Reason, p.Obs, p.Date });
            });

            app.MapGet("/Procedures/Previous/{clientId:int}/{n:int}", (int clientId, int n) =>
                FindClient(clientId) == null ? Results.NotFound() : Results.Ok(S.Procedures.Where(p => p.ClientId == clientId)
                    .OrderByDescending(p => p.Date).ThenByDescending(p => p.Id).Take(Math.Max(n, 0))
                    .Select(p => new { p.Date, p.Reason, p.State, p.Obs, p.ResolutionDate, p.Resolution }).ToList()));
        }
    }
}
