/*
 * Wraps a single number so it travels as a JSON object with a Value key.
 */
namespace EvnoTor.Routes.Mobile.ViewModels.Dto
{
    public class DoubleDto
    {
        public double Value { get; set; }
    }
}
