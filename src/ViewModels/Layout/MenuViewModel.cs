/*
 * One menu entry: its text, its image and an action number.
 */
namespace EvnoTor.Routes.Mobile.ViewModels.Layout
{
    public class MenuViewModel
    {
        public string Name { get; set; }
        public string Image { get; set; }
        public int Action { get; set; }
    }
}
