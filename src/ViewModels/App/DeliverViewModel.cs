/*
 * One delivery to a client on the planned route; IsDelivered marks whether it was handed over.
 */
namespace EvnoTor.Routes.Mobile.ViewModels.App
{
    public class DeliverViewModel
    {
        public int Id { get; set; }
        public int ClientId { get; set; }
        public string Content { get; set; }
        public string WhoReceived { get; set; }
        public bool IsDelivered { get; set; }
    }
}
