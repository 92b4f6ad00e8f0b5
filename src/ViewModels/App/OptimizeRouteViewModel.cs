namespace EvnoTor.Routes.Mobile.ViewModels.App
{
    public class OptimizeRouteViewModel
    {
        /// <summary>
        /// One hop of an optimised route: no StartClient on the first leg, no EndClient on the last.
        /// </summary>
        public class OptimizeRouteLegViewModel
        {
            public ClientViewModel StartClient { get; set; }
            public ClientViewModel EndClient { get; set; }

            /// <summary>
            /// Metres.
            /// </summary>
            public int Distance { get; set; }

            /// <summary>
            /// Seconds.
            /// </summary>
            public int Duration { get; set; }
        }
    }
}
