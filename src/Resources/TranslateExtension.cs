using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvnoTor.Routes.Mobile.Resources
{
    /// <summary>
    /// {resources:Translate Key}: the text of Language's resource Key.
    /// </summary>
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return Text == null ? string.Empty : Language.ResourceManager.GetString(Text, Language.Culture);
        }
    }
}
