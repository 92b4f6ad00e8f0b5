using System;
using System.IO;
using System.Linq;
using System.Reflection;
using EvnoTor.Routes.Mobile.Repositories.User;
using EvnoTor.Routes.Stubs.Phone;
using EvnoTor.Routes.Stubs.Server;
using Microsoft.AspNetCore.Builder;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EvnoTor.Routes.Mobile.Tests
{
    /// <summary>
    /// The stub server, started once at the configured address, and a folder for the phone's files.
    /// </summary>
    public class ServerFixture
    {
        public static readonly string Folder = Directory.CreateTempSubdirectory("routes-tests").FullName;

        public WebApplication Server { get; } = StubServer.Start();

        public ServerFixture()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Folder);
            Environment.SetEnvironmentVariable("ROUTES_PRINTER_DIR", Folder);
        }
    }

    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<ServerFixture> { }

    /// <summary>
    /// Each test starts the app afresh on the phone stand-in, against fresh server data, with no
    /// remembered sign-in, no GPS and no printers.
    /// </summary>
    [Collection("App")]
    public abstract class AppTest
    {
        protected Phone Phone;

        protected static Store Store => StubServer.Store;

        protected AppTest(ServerFixture server)
        {
            Store.Reset();
            Environment.SetEnvironmentVariable("ROUTES_GPS", null);
            Environment.SetEnvironmentVariable("ROUTES_PRINTERS", null);
            foreach (var file in Directory.GetFiles(ServerFixture.Folder, "*", SearchOption.AllDirectories))
                File.Delete(file);
            ForgetSession();
            Phone = Phone.Start();
        }

        /// <summary>
        /// The app is closed: the signed-in user, process-wide in the app, is gone, and only what it
        /// stored survives.
        /// </summary>
        protected static void ForgetSession() =>
            typeof(WebServiceRepositoryUser).GetNestedType("User", BindingFlags.NonPublic)
                .GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

        protected T Find<T>(string name) where T : Element => Phone.Find<T>(name);

        protected void Type(string entry, string text) => Phone.Do(() => Find<InputView>(entry).Text = text);

        protected void Tap(string button) => Phone.Do(() => Find<Button>(button).SendClicked());

        protected void Row(ListView list, int index) => Phone.Do(() => list.NotifyRowTapped(index, list.TemplatedItems[index]));

        protected void Menu(int entry) => Row(Find<ListView>("LstMenu"), entry);

        protected void SignIn(string username = "joao", string password = "oleo2024", bool remember = false)
        {
            Type("TxtLogin", username);
            Type("TxtPass", password);
            Phone.Do(() => Find<Switch>("SwtRememberMe").IsToggled = remember);
            Tap("BtnLogin");
        }

        /// <summary>Signs in and opens the client of today's route with this name.</summary>
        protected void OpenClient(string name)
        {
            SignIn();
            var list = Find<ListView>("LstClients");
            Row(list, list.ItemsSource.Cast<ViewModels.App.ClientViewModel>().ToList().FindIndex(c => c.Name == name));
        }

        /// <summary>The texts of the labels in a layout, in tree order.</summary>
        protected static string[] Texts(Element layout) =>
            layout.Descendants().OfType<Label>().Select(l => l.Text).ToArray();
    }
}
