/*
 * An upcoming delivery as listed by the service, with the date of its next planned route.
 */
using System;

namespace EvnoTor.Routes.Mobile.ViewModels.App
{
    public class NextDeliverViewModel
    {
        public int Id { get; set; }
        public string ClientName { get; set; }
        public string Content { get; set; }
        public DateTime NextPlannedRoute { get; set; }
    }
}
