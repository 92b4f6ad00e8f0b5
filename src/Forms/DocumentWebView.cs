/*
 * Declares a view whose two bindable properties, Url and Filename, carry what the platform viewer
 * needs. The shared code only holds these values.
 */
using Xamarin.Forms;

namespace EvnoTor.Routes.Mobile.Forms
{
    /// <summary>
    /// Shows the document at Url; the platform's viewer saves it as Filename.
    /// </summary>
    public class DocumentWebView : View
    {
        /// <summary>
        /// Registered as bindable properties so XAML bindings and styles can set them. Each
        /// defaults to an empty string, not null.
        /// </summary>
        public static readonly BindableProperty UrlProperty =
            BindableProperty.Create(nameof(Url), typeof(string), typeof(DocumentWebView), string.Empty);
        public static readonly BindableProperty FilenameProperty =
            BindableProperty.Create(nameof(Filename), typeof(string), typeof(DocumentWebView), string.Empty);

        public string Url
        {
            // The CLR wrappers only pass through GetValue and SetValue, so code and bindings
            // change the same stored value.
            get { return (string)GetValue(UrlProperty); }
            set { SetValue(UrlProperty, value); }
        }

        public string Filename
        {
            get { return (string)GetValue(FilenameProperty); }
            set { SetValue(FilenameProperty, value); }
        }
    }
}
