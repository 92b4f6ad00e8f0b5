// Stand-in for the phone: it hosts the app as a platform renderer would (shows the main page,
// sends Appearing/Disappearing, answers alerts, runs the UI queue) and lets a user or a test act on
// the shown page: type, tap, toggle, pick, tap a row, go back.
using System;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.IO;
using System.Linq;
using System.Threading;
using EvnoTor.Routes.Mobile;
using EvnoTor.Routes.Mobile.DependencyServices;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace EvnoTor.Routes.Stubs.Phone
{
    public sealed partial class Phone
    {
        public const string Help =
            "commands:\n" +
            "  type N TEXT   set the text of entry N\n" +
            "  tap N         tap button or tappable N\n" +
            "  toggle N      flip switch N\n" +
            "  pick N I      choose option I of picker N\n" +
            "  row N I       tap row I of list N\n" +
            "  back          press the back button\n" +
            "  quit          close the app (also the end of the input)\n" +
            "  # ...         a comment, skipped";

        static readonly object Gate = new object();
        static readonly object AlertSubscriber = new object();
        static bool _platformReady;

        readonly List<string> _alerts = new List<string>();
        readonly List<Exception> _errors = new List<Exception>();
        List<Page> _shown = new List<Page>();

        Phone(TextWriter output) => Output = output;

        /// <summary>The phone started last; the platform services post to its queue.</summary>
        public static Phone Current { get; private set; }

        public PhoneContext Context { get; } = new PhoneContext();

        /// <summary>Where alerts, crashes and other phone messages are written as they happen (null: nowhere).</summary>
        public TextWriter Output { get; set; }

        /// <summary>How long a command may take to settle before the phone gives up waiting.</summary>
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(15);

        public Application App { get; private set; }

        public Page MainPage => App?.MainPage;

        /// <summary>The page on screen: MainPage through a master-detail's Detail and a navigation page's CurrentPage.</summary>
        public Page CurrentPage => Innermost(MainPage);

        /// <summary>The menu (the master's page) when MainPage is a master-detail page, else null.</summary>
        public Page MenuPage => MainPage is MasterDetailPage m ? Innermost(m.Master) : null;

        /// <summary>"title: message" of every alert shown so far, oldest first.</summary>
        public IReadOnlyList<string> Alerts => _alerts;

        public string LastAlert => _alerts.LastOrDefault();

        /// <summary>Exceptions that escaped the app's code on the UI queue (a crash on a real phone).</summary>
        public IReadOnlyList<Exception> Errors => _errors;

        /// <summary>
        /// Sets up the platform (once a process), creates the app on the calling thread, shows its
        /// main page and pumps until idle. Calling it again starts a fresh app.
        /// </summary>
        public static Phone Start(TextWriter output = null)
        {
            lock (Gate)
            {
                if (!_platformReady)
                {
                    Device.PlatformServices = new PlatformServices();
                    Device.Info = new PhoneDeviceInfo();
                    Device.SetIdiom(TargetIdiom.Phone);
                    DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
                    DependencyService.Register<IBluetoothDevicesService, BluetoothPrinters>();
                    MessagingCenter.Subscribe<Page, AlertArguments>(AlertSubscriber, Page.AlertSignalName,
                        (page, args) => Current?.OnAlert(args));
                    _platformReady = true;
                }
                var phone = new Phone(output);
                Current = phone;
                phone.Do(() =>
                {
                    phone.App = new App();
                    Application.Current = phone.App;
                    phone.UpdateShownPages();
                    phone.App.SendStart();
                });
                return phone;
            }
        }

        /// <summary>Runs code on the phone's UI queue (as a tap would), then pumps until idle; false if it timed out.</summary>
        public bool Do(Action action) => OnPhone(action, Timeout);

        /// <summary>
        /// Runs the queue until no async void operation is pending, the queue is empty and the shown
        /// page is not busy; false when the time limit passed first.
        /// </summary>
        public bool Pump(TimeSpan? limit = null) => OnPhone(null, limit ?? Timeout);

        bool OnPhone(Action action, TimeSpan time)
        {
            var (previous, previousOwner) = (SynchronizationContext.Current, Context.Owner);
            SynchronizationContext.SetSynchronizationContext(Context);
            Context.Owner = Thread.CurrentThread;
            try { action?.Invoke(); return PumpHere(time); }
            finally { Context.Owner = previousOwner; SynchronizationContext.SetSynchronizationContext(previous); }
        }

        bool PumpHere(TimeSpan time)
        {
            var watch = Stopwatch.StartNew();
            while (true)
            {
                UpdateShownPages();
                while (Context.TryTake(out var item))
                {
                    try { item.Callback(item.State); }
                    catch (Exception e) { _errors.Add(e); Print($"CRASH {e.GetType().Name}: {e.Message}"); }
                    UpdateShownPages();
                }
                if (Context.Pending == 0 && CurrentPage?.IsBusy != true && Context.IsEmpty)
                    return true;
                var left = time - watch.Elapsed;
                if (left <= TimeSpan.Zero)
                    return Print($"(still busy after {time.TotalSeconds:0.#} s)");
                Context.Wait(left < TimeSpan.FromMilliseconds(50) ? left : TimeSpan.FromMilliseconds(50));
            }
        }

        /// <summary>Executes one command line (see <see cref="Help"/>) and pumps; throws ArgumentException for a bad one.</summary>
        public bool Run(string command)
        {
            var line = (command ?? "").Trim();
            if (line.StartsWith("#") || line == "quit")
                return true;
            var parts = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            var verb = parts.Length > 0 ? parts[0] : "";
            if (verb == "back")
                return Do(() =>
                {
                    if (MainPage?.SendBackButtonPressed() != true)
                        Print("(back: nothing to go back to; a phone would close the app)");
                });
            if (parts.Length < 2 || !int.TryParse(parts[1], out var n) || !new[] { "type", "tap", "toggle", "pick", "row" }.Contains(verb))
                throw new ArgumentException(Help);
            var target = Targets().ElementAtOrDefault(n - 1) ?? throw new ArgumentException($"There is no element [{n}] on the screen.");
            int Index(int count)
            {
                if (parts.Length < 3 || !int.TryParse(parts[2], out var i))
                    throw new ArgumentException($"'{verb}' needs an index.\n{Help}");
                if (i < 0 || i >= count)
                    throw new ArgumentException($"[{n}] has no option {i} (0..{count - 1}).");
                return i;
            }
            if (target is VisualElement ve && !ve.IsEnabled)
                throw new ArgumentException($"[{n}] is disabled.");
            switch (verb, target)
            {
                case ("type", InputView input):
                    var text = parts.Length > 2 ? parts[2] : "";
                    return Do(() => input.Text = text);
                case ("tap", Button button):
                    return Do(button.SendClicked);
                case ("tap", View view) when view.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
                    return Do(() => view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList().ForEach(tap => tap.SendTapped(view)));
                case ("toggle", Switch sw):
                    return Do(() => sw.IsToggled = !sw.IsToggled);
                case ("pick", Picker picker):
                    var option = Index(picker.Items.Count);
                    return Do(() => picker.SelectedIndex = option);
                case ("row", ListView list):
                    var row = Index(list.TemplatedItems.Count);
                    // As on a device: SelectedItem is set first, then ItemTapped is raised.
                    return Do(() => list.NotifyRowTapped(row, list.TemplatedItems[row]));
                default:
                    throw new ArgumentException($"[{n}] ({Kind(target)}) does not take '{verb}'.");
            }
        }

        /// <summary>The element named x:Name on the shown page, the menu or the main page.</summary>
        public T Find<T>(string name) where T : Element
        {
            foreach (var page in new[] { CurrentPage, MenuPage }.Concat(_shown).Where(p => p != null).Distinct())
                if ((page.FindByName(name) ?? page.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)?.GetValue(page)) is T found)
                    return found;
            throw new KeyNotFoundException($"No {typeof(T).Name} named '{name}' on {CurrentPage?.GetType().Name}.");
        }

        /// <summary>Writes a phone message to Output; false, for the callers that report failure with it.</summary>
        internal bool Print(string text)
        {
            Output?.WriteLine(text);
            Output?.Flush();
            return false;
        }

        void OnAlert(AlertArguments args)
        {
            var alert = $"{args.Title}: {args.Message}";
            _alerts.Add(alert);
            Print("ALERT " + OneLine(alert));
            // The user presses the accept (or only) button at once.
            Context.Post(() => args.SetResult(true));
        }

        static Page Innermost(Page page)
        {
            while (true)
            {
                switch (page)
                {
                    case MasterDetailPage m: page = m.Detail; break;
                    case NavigationPage n: page = n.CurrentPage; break;
                    case TabbedPage t: page = t.CurrentPage; break;
                    default: return page;
                }
            }
        }

        /// <summary>The pages on screen: MainPage and, inside it, the master's and detail's current pages.</summary>
        static List<Page> Chain(Page page, List<Page> pages = null)
        {
            pages = pages ?? new List<Page>();
            if (page == null) return pages;
            pages.Add(page);
            switch (page)
            {
                case MasterDetailPage m: Chain(m.Master, pages); Chain(m.Detail, pages); break;
                case NavigationPage n: Chain(n.CurrentPage, pages); break;
                case TabbedPage t: Chain(t.CurrentPage, pages); break;
            }
            return pages;
        }

        /// <summary>As on Android, a shown page changed off the UI thread crashes the app (CalledFromWrongThreadException).</summary>
        void OnPageChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (Thread.CurrentThread != Context.Owner)
                Context.Post(() => throw new InvalidOperationException(
                    $"Only the UI thread may change the shown page ({sender.GetType().Name}.{e.PropertyName})."));
        }

        /// <summary>What a renderer does when pages come and go: Disappearing for the old, enable and Appearing for the new.</summary>
        void UpdateShownPages()
        {
            for (var round = 0; round < 10; round++)
            {
                var now = Chain(MainPage);
                if (now.SequenceEqual(_shown))
                    return;
                var gone = _shown.Except(now).Reverse().ToList();
                var come = now.Except(_shown).ToList();
                _shown = now;
                foreach (var page in gone)
                {
                    page.PropertyChanged -= OnPageChanged;
                    page.SendDisappearing();
                }
                foreach (var page in come)
                {
                    page.IsPlatformEnabled = true;
                    page.PropertyChanged += OnPageChanged;
                }
                foreach (var page in come)
                    if (Chain(MainPage).Contains(page)) // an Appearing handler may have replaced it already
                        page.SendAppearing();
            }
        }
    }
}
