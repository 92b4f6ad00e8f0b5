namespace EvnoTor.Routes.Mobile.ViewModels.App
{
    public class OfferViewModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Reference { get; set; }
        public decimal Price { get; set; }

        public string PriceString => $"{Price:0.00} €";

        /// <summary>
        /// The offer picker shows its items as text.
        /// </summary>
        public override string ToString() => Name;
    }
}
