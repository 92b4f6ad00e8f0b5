/*
 * Details of a client procedure: its date, reason code, state, notes and any resolution.
 * Everything except the int Reason is kept as text.
 */
namespace EvnoTor.Routes.Mobile.ViewModels.App
{
    public class ProcedureDetailsViewModel
    {
        public string Date { get; set; }
        public int Reason { get; set; }
        public string State { get; set; }
        public string Obs { get; set; }
        public string ResolutionDate { get; set; }
        public string Resolution { get; set; }
    }
}
