/*
 * Request body for recording an offer handed straight to a client: quantity and who received it.
 */
namespace EvnoTor.Routes.Mobile.ViewModels.App
{
    public class DeliverDirectOfferViewModel
    {
        public int ClientId { get; set; }
        public int OfferId { get; set; }
        public int Quantity { get; set; }
        public string WhoReceived { get; set; }
    }
}
