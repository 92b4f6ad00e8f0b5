// Stand-in for the Xamarin.Forms platform (what Forms.Init on Android would set up): the platform
// services, the device's screen, the animation ticker and the system resources, all driven by the
// phone's queue instead of a native UI thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace EvnoTor.Routes.Stubs.Phone
{
    sealed class PlatformServices : IPlatformServices
    {
        static readonly HashSet<Timer> Timers = new HashSet<Timer>();

        static PhoneContext Context => Phone.Current?.Context;

        public bool IsInvokeRequired => Context?.Owner != Thread.CurrentThread;

        /// <summary>
        /// Always Light here, whatever the device's theme, whereas Xamarin.Forms on Android reports
        /// the system's light or dark mode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) =>
            (Context ?? throw new InvalidOperationException("The phone is not started.")).Post(action);

        public Ticker CreateTicker() => new PhoneTicker();

        public Assembly[] GetAssemblies() =>
            AppDomain.CurrentDomain.GetAssemblies()
                .Union(new[] { typeof(Mobile.App).Assembly, typeof(Xamarin.Forms.Maps.Map).Assembly, typeof(Phone).Assembly })
                .Where(a => !a.IsDynamic)
                .ToArray();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) =>
            string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));

        // Android's sizes in scaled pixels, indexed by NamedSize (Default, Micro, Small, Medium, Large, Body, Header, Title, Subtitle, Caption).
        static readonly double[] NamedSizes = { 14, 10, 14, 17, 22, 16, 19, 24, 16, 12 };

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) =>
            (int)size >= 0 && (int)size < NamedSizes.Length ? NamedSizes[(int)size] : 14;

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
            new HttpClient().GetStreamAsync(uri, cancellationToken);

        public IIsolatedStorageFile GetUserStoreForApplication() =>
            throw new NotSupportedException("The phone stand-in has no isolated storage.");

        public void OpenUriAction(Uri uri) => Phone.Current?.Print($"OPEN {uri}");

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            var context = Context;
            timer = new Timer(_ => context.Post(() =>
            {
                if (!callback())
                {
                    lock (Timers) Timers.Remove(timer);
                    timer.Dispose();
                }
            }), null, interval, interval);
            lock (Timers) Timers.Add(timer);
        }

        public void QuitApplication() { }

        /// <summary>
        /// Every view measures 0 by 0 here, unlike Android, which measures the native view against
        /// the given constraints.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            new SizeRequest(new Size(0, 0));
    }

    /// <summary>Animations are off, as with the system's animations disabled; a tick still runs on the queue.</summary>
    sealed class PhoneTicker : Ticker
    {
        Timer _timer;

        public override bool SystemEnabled => false;

        protected override void EnableTimer()
        {
            var context = Phone.Current?.Context;
            _timer = new Timer(_ => context?.Post(() => SendSignals(16)), null, 16, 16);
        }

        protected override void DisableTimer()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }

    sealed class PhoneDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }

    /// <summary>The platform's system resources: none.</summary>
    public sealed class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
