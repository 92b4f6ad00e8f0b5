// Stand-in for the phone app's back end, a directions service and a URL shortener:
// the in-memory data those servers would keep, loaded from data.json.
using System.Text.Json;

namespace EvnoTor.Routes.Stubs.Server
{
    public class User
    {
        public string Id { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Name { get; set; }
    }

    public class Client
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public string Nif { get; set; }
        public string ProducerLocalCode { get; set; }
        public string SirapaCode { get; set; }
        /// <summary>0 = Manual, 1 = ApaId_EGAR1, 2 = PickingPoint_EGAR2.</summary>
        public int WaybillEmissionType { get; set; }
        public int DaysBetweenPickigs { get; set; }
        public int NumberOfFilters { get; set; }
        public int NumberOfFiltersNeeded { get; set; }
        public string Contacts { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string StrOpeningClosingTime { get; set; }
        public string StrRestrictionStartEndTime { get; set; }
        public double Plafon { get; set; }
    }

    public class PlannedRoute
    {
        public int Id { get; set; }
        public int DayOffset { get; set; }
        /// <summary>yyyy-MM-dd, set at load from DayOffset.</summary>
        public string Date { get; set; }
        public List<int> ClientIds { get; set; } = new();
        public bool Closed { get; set; }
        public double? RealKg { get; set; }
    }

    public class Picking
    {
        public int Id { get; set; }
        public int PlannedRouteId { get; set; }
        public int ClientId { get; set; }
        public double QtdPickedLt { get; set; }
        public string NrDocument { get; set; }
        public int DayOffset { get; set; }
        public string Date { get; set; }
        /// <summary>Null for manual waybills; data.json holds it relative ("/Documents/..."), made absolute in replies.</summary>
        public string DocumentUrl { get; set; }
        public string UserId { get; set; }
        public string UserName { get; set; }
        /// <summary>The emission type the picking was saved with (null: plain POST or data.json).</summary>
        public string WaybillEmissionType { get; set; }
    }

    public class Procedure
    {
        public int Id { get; set; }
        public int ClientId { get; set; }
        public int Reason { get; set; }
        public string Obs { get; set; }
        public string State { get; set; }
        public int DayOffset { get; set; }
        public string Date { get; set; }
        public string Resolution { get; set; }
        public int? ResolutionDayOffset { get; set; }
        public string ResolutionDate { get; set; }
        public string UserId { get; set; }
    }

    public class Deliver
    {
        public int Id { get; set; }
        public int ClientId { get; set; }
        public string Content { get; set; }
        public string WhoReceived { get; set; }
        public bool IsDelivered { get; set; }
        public string DeliveredDate { get; set; }
    }

    public class Offer
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Reference { get; set; }
        public decimal Price { get; set; }
    }

    public class DirectOfferDelivery
    {
        public int ClientId { get; set; }
        public int OfferId { get; set; }
        public int Quantity { get; set; }
        public string WhoReceived { get; set; }
        public string Date { get; set; }
        public string UserId { get; set; }
    }

    /// <summary>
    /// Everything the stand-in servers know. Reset() reloads data.json; signed-in tokens survive a
    /// reset (so a token the app keeps in memory stays valid), everything else starts afresh.
    /// </summary>
    public class Store
    {
        public double LimitPlafon { get; set; }
        public int NextDocumentNumber { get; set; }
        public List<User> Users { get; set; } = new();
        public List<Client> Clients { get; set; } = new();
        public List<PlannedRoute> Routes { get; set; } = new();
        public List<Picking> Pickings { get; set; } = new();
        public List<Procedure> Procedures { get; set; } = new();
        public List<Deliver> Delivers { get; set; } = new();
        public List<Offer> Offers { get; set; } = new();
        public List<DirectOfferDelivery> DirectOfferDeliveries { get; set; } = new();

        /// <summary>Signed-in tokens → user id.</summary>
        public Dictionary<string, string> Sessions { get; } = new();
        /// <summary>Username of every successful Account/Logout, in order.</summary>
        public List<string> Logouts { get; } = new();
        /// <summary>Shortener codes → long url.</summary>
        public Dictionary<string, string> ShortUrls { get; } = new();

        public static string DataPath => Path.Combine(AppContext.BaseDirectory, "data.json");

        public static string Day(int offset) => DateTime.Today.AddDays(offset).ToString("yyyy-MM-dd");

        /// <summary>Reloads data.json (dates from day offsets against today's local date).</summary>
        public void Reset()
        {
            Gate.Wait();
            try
            {
                var d = JsonSerializer.Deserialize<Store>(File.ReadAllText(DataPath), new JsonSerializerOptions { PropertyNameCaseInsensitive = true, ReadCommentHandling = JsonCommentHandling.Skip });
                (LimitPlafon, NextDocumentNumber, Users, Clients, Routes, Offers) = (d.LimitPlafon, d.NextDocumentNumber, d.Users, d.Clients, d.Routes, d.Offers);
                (Pickings, Procedures, Delivers, DirectOfferDeliveries) = (d.Pickings, d.Procedures, d.Delivers, new());
                foreach (var r in Routes) r.Date = Day(r.DayOffset);
                foreach (var p in Pickings)
                {
                    p.Date = Day(p.DayOffset);
                    string year = p.Date[..4];
                    p.NrDocument = p.NrDocument?.Replace("{year}", year);
                    p.DocumentUrl = p.DocumentUrl?.Replace("{year}", year);
                }
                foreach (var p in Procedures)
                {
                    p.Date = Day(p.DayOffset);
                    p.ResolutionDate = p.ResolutionDayOffset is int o ? Day(o) : null;
                }
                Logouts.Clear();
                ShortUrls.Clear();
            }
            finally { Gate.Release(); }
        }

        /// <summary>Taken by every request (and by Reset), so the data is changed by one at a time.</summary>
        public SemaphoreSlim Gate { get; } = new(1, 1);

        public User UserOfToken(string token) =>
            token != null && Sessions.TryGetValue(token, out var id) ? Users.FirstOrDefault(u => u.Id == id) : null;
    }
}
