/*
 * Page that keeps a document's URL and file name in bindable properties and uses itself as binding
 * context so its markup can read them.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using EvnoTor.Routes.Mobile.Forms;

namespace EvnoTor.Routes.Mobile.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentPage : ContentPage
    {
        /// <summary>
        /// Both properties default to an empty string and bind one way, so values flow from a
        /// source into the page but are never written back.
        /// </summary>
        public static readonly BindableProperty UrlProperty =
            BindableProperty.Create(nameof(Url), typeof(string), typeof(DocumentPage), string.Empty, BindingMode.OneWay);
        public static readonly BindableProperty FilenameProperty =
            BindableProperty.Create(nameof(Filename), typeof(string), typeof(DocumentPage), string.Empty, BindingMode.OneWay);

        public DocumentPage(string url, string filename)
        {
            InitializeComponent();

            Url = url;
            Filename = filename;

            // Using the page itself as context lets its XAML bind straight to Url and Filename.
            BindingContext = this;
        }

        public string Url
        {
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
