// Stands in for the iOS platform of Xamarin.Forms (what Forms.Init and the renderers provide):
// IPlatformServices (timers, main-thread dispatch, Device.OpenUri), device info, the system
// resources, Application.Properties kept in a JSON file under the app's data folder, and the
// alert / action sheet dialogs (printed, recorded, answered).
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace MobileTime.Phone
{
    static class Platform
    {
        static readonly object gate = new object();
        public static UiThread Ui { get; private set; }

        /// <summary>Alerts, action sheets and opened addresses go here (the driver started last).</summary>
        public static PhoneDriver Driver;

        /// <summary>What Forms.Init does on the phone; once per process.</summary>
        public static void Init()
        {
            lock (gate)
            {
                if (Ui != null)
                    return;
                Ui = new UiThread();
                Device.PlatformServices = new PlatformServices();
                Device.Info = new PhoneInfo();
                Device.SetIdiom(TargetIdiom.Phone);
                DependencyService.Register<ISystemResourcesProvider, SystemResources>();
                DependencyService.Register<IDeserializer, PropertiesFile>();
                MessagingCenter.Subscribe<Page, AlertArguments>(gate, Page.AlertSignalName, (page, alert) =>
                {
                    // The user reads the alert and taps its accept button (the only button, if just one).
                    string text = Join(alert.Title, alert.Message, alert.Accept, alert.Cancel);
                    Console.WriteLine("ALERT " + text + " -> " + (alert.Accept ?? alert.Cancel));
                    Driver?.Alerts.Add(text);
                    Ui.Post(_ => alert.SetResult(alert.Accept != null), null);
                });
                MessagingCenter.Subscribe<Page, ActionSheetArguments>(gate, Page.ActionSheetSignalName, (page, sheet) =>
                {
                    // No accept button here: the user taps the first choice (else destruction, else cancel).
                    var choice = sheet.Buttons?.FirstOrDefault(b => b != null) ?? sheet.Destruction ?? sheet.Cancel;
                    string text = Join(new[] { sheet.Title, sheet.Destruction }.Concat(sheet.Buttons ?? Enumerable.Empty<string>()).Append(sheet.Cancel).ToArray());
                    Console.WriteLine("ACTION SHEET " + text + " -> " + choice);
                    Driver?.Alerts.Add(text);
                    Ui.Post(_ => sheet.SetResult(choice), null);
                });
                Ui.AfterWork = () => Driver?.SyncVisiblePages();
            }
        }

        /// <summary>"Title: Message [Button] [Button]", leaving out what is empty.</summary>
        static string Join(string title, string message, params string[] buttons)
        {
            var text = string.IsNullOrEmpty(title) ? message ?? "" : title + ": " + message;
            foreach (var button in buttons.Where(b => !string.IsNullOrEmpty(b)))
                text += " [" + button + "]";
            return text;
        }

        static string Join(string[] parts) => Join(parts[0], "", parts.Skip(1).ToArray());

        /// <summary>The app's data folder (iOS: the app's Library folder).</summary>
        public static string DataFolder => Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);

        class PlatformServices : IPlatformServices
        {
            readonly HashSet<Timer> timers = new HashSet<Timer>();

            public bool IsInvokeRequired => !Ui.IsCurrent;
            public OSAppTheme RequestedTheme => OSAppTheme.Light;
            public string RuntimePlatform => Device.iOS;

            public void BeginInvokeOnMainThread(Action action) => Ui.Post(_ => action(), null);

            public Ticker CreateTicker() => throw new NotSupportedException();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => throw new NotSupportedException();

            public string GetMD5Hash(string input) => throw new NotSupportedException();

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
            {
                NamedSize.Micro => 12,
                NamedSize.Small => 14,
                NamedSize.Medium => 17,
                NamedSize.Large => 22,
                NamedSize.Body => 17,
                NamedSize.Caption => 12,
                NamedSize.Header => 17,
                NamedSize.Subtitle => 15,
                NamedSize.Title => 28,
                _ => 17
            };

            public Color GetNamedColor(string name) => throw new NotSupportedException();

            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();

            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

            /// <summary>Device.OpenUri: the phone would hand the address to the dialer, mail or browser.</summary>
            public void OpenUriAction(Uri uri)
            {
                Console.WriteLine("OPEN " + uri);
                Driver?.OpenedUris.Add(uri.ToString());
            }

            /// <summary>Device.StartTimer: the callback runs on the UI thread and repeats while it returns true.</summary>
            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => Ui.Post(__ =>
                {
                    if (callback())
                        timer.Change(interval, Timeout.InfiniteTimeSpan);
                    else
                        lock (timers) { timers.Remove(timer); timer.Dispose(); }
                }, null));
                lock (timers) timers.Add(timer);
                timer.Change(interval, Timeout.InfiniteTimeSpan);
            }

            public void QuitApplication() => Console.WriteLine("QUIT requested by the app");

            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => throw new NotSupportedException();
        }

        /// <summary>An iPhone 8's screen.</summary>
        class PhoneInfo : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(750, 1334);
            public override Size ScaledScreenSize => new Size(375, 667);
            public override double ScalingFactor => 2;
        }

        public class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        /// <summary>
        /// Application.Properties: Xamarin.Forms reads and writes them through this, kept in
        /// "MobileTime_vNext.Properties.json" in the data folder, each value with its type so an int
        /// comes back an int.
        /// </summary>
        public class PropertiesFile : IDeserializer
        {
            static string FilePath => Path.Combine(DataFolder, "MobileTime_vNext.Properties.json");

            public Task<IDictionary<string, object>> DeserializePropertiesAsync()
            {
                IDictionary<string, object> properties = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                {
                    foreach (var entry in JObject.Parse(File.ReadAllText(FilePath)).Properties())
                    {
                        var typeName = (string)entry.Value["type"];
                        var value = entry.Value["value"];
                        if (typeName == null)
                            properties[entry.Name] = null;
                        else if (typeName == typeof(Color).FullName)
                            properties[entry.Name] = (string)value == "Default" ? Color.Default : Color.FromHex((string)value);
                        else if (Type.GetType(typeName) is Type type)
                            properties[entry.Name] = value.ToObject(type);
                    }
                }
                return Task.FromResult(properties);
            }

            public Task SerializePropertiesAsync(IDictionary<string, object> properties)
            {
                var file = new JObject();
                foreach (var pair in properties)
                {
                    JToken value = pair.Value is Color color
                        ? (color.IsDefault ? "Default" : color.ToHex())
                        : pair.Value == null ? JValue.CreateNull() : JToken.FromObject(pair.Value);
                    file[pair.Key] = new JObject
                    {
                        ["type"] = pair.Value is Color ? typeof(Color).FullName : pair.Value?.GetType().AssemblyQualifiedName,
                        ["value"] = value
                    };
                }
                Directory.CreateDirectory(DataFolder);
                File.WriteAllText(FilePath, file.ToString(Formatting.Indented));
                return Task.CompletedTask;
            }
        }
    }
}
