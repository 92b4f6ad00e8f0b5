/*
 * Reads and closes planned routes through the web service. Get turns a relative day into a one-day
 * window and asks the server for the route in that window. Close sends the real picked quantity
 * wrapped in a DTO.
 */
using System;
using System.Threading.Tasks;
using EvnoTor.Routes.Mobile.ViewModels.App;
using EvnoTor.Routes.Mobile.ViewModels.Dto;
using EvnoTor.Routes.Mobile.ViewModels.Layout;
using EvnoTor.Routes.Mobile.WebServiceClient;

namespace EvnoTor.Routes.Mobile.Repositories.PlannedRoutes
{
    public class WebServiceRepositoryPlannedRoutes : IRepositoryPlannedRoutes
    {
        private readonly IWebServiceClient _client = WebServiceClientFactory.GetWebServiceClient();

        public async Task<bool> AddOrUpdate(PlannedRouteViewModel model, string token)
        {
            return false;
        }

        public async Task<PlannedRouteViewModel> Get(PlannedRouteDate date, string token)
        {
            DateTime startdate;
            // Today and Yesterday are checked explicitly; every other value falls through to
            // tomorrow.
            if (PlannedRouteDate.Today == date)
            {
                startdate = DateTime.Now.Date;
            }
            else if (PlannedRouteDate.Yesterday == date)
            {
                startdate = DateTime.Now.Date.AddDays(-1);
            }
            else
            {
                startdate = DateTime.Now.Date.AddDays(1);
            }

            // AddDays rolls over months and years, so the window always spans exactly one calendar
            // day.
            var enddate = startdate.AddDays(1);
            try
            {
                // Month and day are written without zero padding, so the ninth day appears as 9.
                string uri = $"PlannedRoutes/{startdate.Year}-{startdate.Month}-{startdate.Day}/{enddate.Year}-{enddate.Month}-{enddate.Day}";
                return (PlannedRouteViewModel)await _client.GetAsync(uri, typeof(PlannedRouteViewModel), token);
            }
            catch (Exception)
            {
                // Failure returns an empty model rather than null.
                return new PlannedRouteViewModel();
            }
        }

        public async Task<bool> Close(int id, double value, string token)
        {
            try
            {
                string uri = $"PlannedRoutes/Close/{id}";
                return await _client.PutAsync(uri, new DoubleDto { Value = value }, token);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
