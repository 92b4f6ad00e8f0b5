/*
 * A procedure logged for a client. It is typed by a Reasons value, which EnumDisplayText turns
 * into display text.
 */
using EvnoTor.Routes.Mobile.ViewModels.Layout;

namespace EvnoTor.Routes.Mobile.ViewModels.App
{
    public class ProcedureViewModel
    {
        public int Id { get; set; }
        public int ClientId { get; set; }
        public Reasons Reason { get; set; }
        public string Obs { get; set; }

        /// <summary>
        /// yyyy-MM-dd.
        /// </summary>
        public string Date { get; set; }
    }
}
