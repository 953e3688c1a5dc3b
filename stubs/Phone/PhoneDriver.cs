// Stands in for the person holding the phone: starts the app as the phone does, shows the page on
// screen as text and taps, types, picks and goes back on it. Used by the console (Program.cs) and by
// tests. Every action runs on the UI thread and returns once the app has settled.
using System.Collections;
using Xamarin.Forms;

namespace MobileTime.Phone
{
    public class PhoneDriver
    {
        /// <summary>Alerts and action sheets shown, "Title: Message [Button] [Button]", oldest first.</summary>
        public List<string> Alerts { get; } = new List<string>();

        /// <summary>Addresses handed to Device.OpenUri (tel:, mailto:, sms:, http...).</summary>
        public List<string> OpenedUris { get; } = new List<string>();

        /// <summary>Local notifications the app scheduled, "Title: Message".</summary>
        public List<string> Notifications { get; } = new List<string>();

        /// <summary>How long an action may take to settle.</summary>
        public TimeSpan IdleTimeout { get; set; } = TimeSpan.FromSeconds(30);

        /// <summary>The driver of the app started last.</summary>
        public static PhoneDriver Current => Platform.Driver;

        List<Page> shown = new List<Page>();

        PhoneDriver() { }

        /// <summary>
        /// Starts the phone's platform (once per process) and a new App pointed at server (null:
        /// MOBILETIME_SERVER, else http://127.0.0.1:5080). dataDir (null: left as is) becomes the app's
        /// data folder (Environment.SpecialFolder.LocalApplicationData, through XDG_DATA_HOME).
        /// </summary>
        public static PhoneDriver Start(string server = null, string dataDir = null)
        {
            server = (server ?? Environment.GetEnvironmentVariable("MOBILETIME_SERVER") ?? "http://127.0.0.1:5080").TrimEnd('/');
            if (dataDir != null)
            {
                dataDir = Path.GetFullPath(dataDir);
                Directory.CreateDirectory(dataDir);
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataDir);
                if (Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) != dataDir)
                    throw new PlatformNotSupportedException("XDG_DATA_HOME does not move LocalApplicationData here; point HOME at the data folder instead");
            }
            Platform.Init();
            var driver = new PhoneDriver();
            Platform.Ui.Invoke(() =>
            {
                var previous = Platform.Driver;
                Platform.Driver = driver;
                if (previous != null)
                    driver.shown = previous.shown;
                AppStart.Launch(server);
                return 0;
            });
            driver.WaitIdle();
            return driver;
        }

        /// <summary>Returns once the UI thread has settled; rethrows what the app threw on it meanwhile.</summary>
        public void WaitIdle() => Platform.Ui.WaitIdle(IdleTimeout);

        /// <summary>The page on screen as text.</summary>
        public string Show()
        {
            WaitIdle();
            return Platform.Ui.Invoke(() => string.Join(Environment.NewLine, Read().Lines));
        }

        /// <summary>
        /// Taps what shows text (first match, exact before contains): a Button; a tab; a toolbar item;
        /// an element with a tap gesture; a list row (selected, ItemTapped/ItemSelected raised);
        /// a Switch by x:Name.
        /// </summary>
        public void Tap(string text) => Act(() =>
        {
            var screen = Read();
            foreach (var match in new Func<string, bool>[] { t => t == text, t => t.Split(" | ").Contains(text), t => t.Contains(text, StringComparison.OrdinalIgnoreCase) })
            {
                var target = screen.Taps.OrderBy(t => t.Priority).FirstOrDefault(t => t.Text != null && match(t.Text.Trim()));
                if (target.Act != null)
                {
                    target.Act();
                    return;
                }
            }
            throw new InvalidOperationException("Nothing to tap shows \"" + text + "\"");
        });

        /// <summary>Types into the Entry/Editor/SearchBar (or DatePicker/TimePicker) with that x:Name or placeholder.</summary>
        public void Type(string nameOrPlaceholder, string text) => Act(() =>
        {
            var element = Read().Inputs.FirstOrDefault(e => e.StyleId == nameOrPlaceholder || (e as InputView)?.Placeholder == nameOrPlaceholder)
                ?? throw new InvalidOperationException("No input named \"" + nameOrPlaceholder + "\"");
            if (!element.IsEnabled || (element as InputView)?.IsReadOnly == true)
                throw new InvalidOperationException("\"" + nameOrPlaceholder + "\" is not enabled");
            element.SetValue(VisualElement.IsFocusedPropertyKey, true);
            switch (element)
            {
                case DatePicker date:
                    date.Date = DateTime.Parse(text);
                    break;
                case TimePicker time:
                    time.Time = TimeSpan.Parse(text);
                    break;
                case InputView input:
                    input.Text = text;
                    // Every Type here raises Completed for an Entry and SearchButtonPressed for a
                    // SearchBar, unlike typing on a device, where these fire only when the user
                    // presses the return or search key.
                    if (input is Entry entry)
                        entry.SendCompleted();
                    else if (input is Editor editor)
                        editor.SendCompleted();
                    else if (input is SearchBar search)
                        search.OnSearchButtonPressed();
                    break;
            }
            element.SetValue(VisualElement.IsFocusedPropertyKey, false);
        });

        /// <summary>Picks item index of the Picker (SelectedIndex) or list (SelectedItem) with that x:Name.</summary>
        public void Pick(string xName, int index) => Act(() =>
        {
            var element = Read().Pickables.FirstOrDefault(e => e.StyleId == xName)
                ?? throw new InvalidOperationException("No picker or list named \"" + xName + "\"");
            if (!element.IsEnabled)
                throw new InvalidOperationException("\"" + xName + "\" is not enabled");
            switch (element)
            {
                case Picker picker:
                    if (index < 0 || index >= picker.Items.Count)
                        throw new ArgumentOutOfRangeException(nameof(index), "\"" + xName + "\" has " + picker.Items.Count + " items");
                    picker.SelectedIndex = index;
                    break;
                case ListView list:
                    // Only SelectedItem changes here, which raises ItemSelected, unlike a touch on
                    // a row on a device, which also raises ItemTapped.
                    list.SelectedItem = ItemAt(list.ItemsSource, index, xName);
                    break;
            }
        });

        /// <summary>The back button: pops the visible navigation stack, else closes the modal page.</summary>
        public void Back() => Act(() =>
        {
            var navigation = Chain().OfType<NavigationPage>().LastOrDefault(n => n.StackDepth > 1);
            if (navigation != null)
                navigation.PopAsync();
            else if (Application.Current.MainPage.Navigation.ModalStack.Count > 0)
                Application.Current.MainPage.Navigation.PopModalAsync();
            else
                throw new InvalidOperationException("Nothing to go back to");
        });

        void Act(Action action)
        {
            WaitIdle();
            Platform.Ui.Invoke(() => { action(); return 0; });
            WaitIdle();
        }

        static object ItemAt(IEnumerable source, int index, string name)
        {
            var items = (source ?? Array.Empty<object>()).Cast<object>();
            return items.ElementAtOrDefault(index) ?? throw new ArgumentOutOfRangeException(nameof(index), "\"" + name + "\" has no item " + index);
        }

        /// <summary>The pages on screen, outermost first: the top modal page or MainPage, then each container's current page.</summary>
        static List<Page> Chain()
        {
            var chain = new List<Page>();
            var main = Application.Current?.MainPage;
            if (main == null)
                return chain;
            var modal = main.Navigation.ModalStack;
            for (Page page = modal.Count > 0 ? modal[modal.Count - 1] : main; page != null;)
            {
                chain.Add(page);
                page = page switch
                {
                    NavigationPage navigation => navigation.CurrentPage,
                    TabbedPage tabs => tabs.CurrentPage,
                    _ => null
                };
            }
            return chain;
        }

        /// <summary>What the renderers do when pages come on or leave the screen: Disappearing, then Appearing.</summary>
        internal void SyncVisiblePages()
        {
            var chain = Chain();
            foreach (var page in shown.Where(p => !chain.Contains(p)).Reverse().ToList())
                page.SendDisappearing();
            shown = chain;
            foreach (var page in chain)
            {
                page.IsPlatformEnabled = true;
                page.SendAppearing();
            }
        }

        /// <summary>The screen read once: its lines and what can be tapped, typed into and picked.</summary>
        class Screen
        {
            public List<string> Lines = new List<string>();
            public List<(int Priority, string Text, Action Act)> Taps = new List<(int, string, Action)>();
            public List<VisualElement> Inputs = new List<VisualElement>();
            public List<VisualElement> Pickables = new List<VisualElement>();
        }

        Screen Read()
        {
            var screen = new Screen();
            var chain = Chain();
            if (chain.Count == 0)
            {
                screen.Lines.Add("(no page)");
                return screen;
            }
            var page = chain[chain.Count - 1];
            bool canGoBack = chain.OfType<NavigationPage>().Any(n => n.StackDepth > 1);
            bool modal = Application.Current.MainPage.Navigation.ModalStack.Count > 0;
            screen.Lines.Add("== " + (string.IsNullOrEmpty(page.Title) ? "" : page.Title + " ") + "(" + page.GetType().Name + ")" + (modal ? " modal" : "") + (canGoBack ? " < back" : "") + " ==");
            foreach (var tabs in chain.OfType<TabbedPage>())
            {
                screen.Lines.Add("tabs: " + string.Join(" | ", tabs.Children.Select(c => c == tabs.CurrentPage ? "[" + c.Title + "]" : c.Title)));
                foreach (var child in tabs.Children)
                    screen.Taps.Add((1, child.Title, () => tabs.CurrentPage = child));
            }
            var toolbar = chain.SelectMany(p => p.ToolbarItems).Where(i => !string.IsNullOrEmpty(i.Text)).ToList();
            if (toolbar.Count > 0)
                screen.Lines.Add("toolbar: " + string.Join(" ", toolbar.Select(i => "[" + i.Text + "]" + (i.IsEnabled ? "" : " (disabled)"))));
            foreach (var item in toolbar)
                screen.Taps.Add((1, item.Text, () => { Enabled(item.IsEnabled, item.Text); ((IMenuItemController)item).Activate(); }));
            if (page.IsBusy)
                screen.Lines.Add("(busy)");
            if (page is ContentPage content && content.Content != null)
                Walk(content.Content, screen, screen.Lines);
            return screen;
        }

        static void Enabled(bool enabled, string what)
        {
            if (!enabled)
                throw new InvalidOperationException("\"" + what + "\" is not enabled");
        }

        /// <summary>"kind x:Name \"placeholder\"", leaving out what is empty.</summary>
        static string Name(string kind, Element e, string placeholder = null) =>
            string.Join(" ", new[] { kind, e.StyleId, string.IsNullOrEmpty(placeholder) ? null : "\"" + placeholder + "\"" }.Where(p => !string.IsNullOrEmpty(p)));

        static void Walk(Element element, Screen screen, List<string> lines)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            var taps = (element as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().ToList() ?? new List<TapGestureRecognizer>();
            var own = taps.Count > 0 ? new List<string>() : lines;
            switch (element)
            {
                case Label label:
                    if (!string.IsNullOrEmpty(label.Text))
                        own.Add(label.Text);
                    break;
                case Button button:
                    own.Add("[" + button.Text + "]" + (button.IsEnabled ? "" : " (disabled)"));
                    // Only Clicked and the button's Command run here, unlike a touch on a device,
                    // which also raises Pressed and Released around the click.
                    screen.Taps.Add((0, button.Text, () => { Enabled(button.IsEnabled, button.Text); button.SendClicked(); }));
                    break;
                case Entry entry:
                    own.Add(Name("entry", entry, entry.Placeholder) + ": " + (entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text) + Disabled(entry));
                    screen.Inputs.Add(entry);
                    break;
                case Editor editor:
                    own.Add(Name("editor", editor, editor.Placeholder) + ": " + editor.Text + Disabled(editor));
                    screen.Inputs.Add(editor);
                    break;
                case SearchBar search:
                    own.Add(Name("search", search, search.Placeholder) + ": " + search.Text + Disabled(search));
                    screen.Inputs.Add(search);
                    break;
                case Picker picker:
                    own.Add(Name("picker", picker, picker.Title) + ": " + (picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "(none)")
                        + " {" + string.Join(" | ", picker.Items.Select((t, i) => i + ": " + t)) + "}" + Disabled(picker));
                    screen.Pickables.Add(picker);
                    break;
                case DatePicker date:
                    own.Add(Name("date", date) + ": " + date.Date.ToString("yyyy-MM-dd") + Disabled(date));
                    screen.Inputs.Add(date);
                    break;
                case TimePicker time:
                    own.Add(Name("time", time) + ": " + time.Time.ToString(@"hh\:mm") + Disabled(time));
                    screen.Inputs.Add(time);
                    break;
                case Switch toggle:
                    own.Add(Name("switch", toggle) + ": " + (toggle.IsToggled ? "on" : "off") + Disabled(toggle));
                    screen.Taps.Add((4, toggle.StyleId, () => { Enabled(toggle.IsEnabled, toggle.StyleId); toggle.IsToggled = !toggle.IsToggled; }));
                    break;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                        own.Add("(busy)");
                    break;
                case Image image:
                    if (image.Source != null && !image.Source.IsEmpty)
                        own.Add(Name("image", image));
                    break;
                case ListView list:
                    WalkList(list, screen, own);
                    break;
                default:
                    foreach (var child in ((IElementController)element).LogicalChildren)
                        Walk(child, screen, own);
                    break;
            }
            if (taps.Count > 0 && (own.Count > 0 || element.StyleId != null))
            {
                var line = own.Count > 0 ? string.Join(" | ", own) : "[" + element.StyleId + "]";
                lines.Add(line + " (tap)");
                screen.Taps.Add((2, line, () => { foreach (var tap in taps) tap.SendTapped((View)element); }));
            }
        }

        static string Disabled(VisualElement e) => e.IsEnabled ? "" : " (disabled)";

        static void WalkList(ListView list, Screen screen, List<string> lines)
        {
            lines.Add(Name("list", list) + ":" + (list.IsRefreshing ? " (refreshing)" : ""));
            screen.Pickables.Add(list);
            var templated = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            for (int i = 0; i < ((IReadOnlyCollection<Cell>)templated).Count; i++)
            {
                var cell = ((IReadOnlyList<Cell>)templated)[i];
                var line = CellText(cell, screen);
                bool selected = cell.BindingContext != null && Equals(cell.BindingContext, list.SelectedItem);
                // A row's long-press menu shows after it; "tap <menu text> <row text>" picks from it.
                var menu = cell.ContextActions.Count == 0 ? "" : "  {" + string.Join(" | ", cell.ContextActions.Select(m => m.Text)) + "}";
                lines.Add((selected ? "  * " : "  - ") + line + menu);
                int row = i;
                screen.Taps.Add((3, line, () => list.NotifyRowTapped(row, cell)));
                foreach (var action in cell.ContextActions)
                    screen.Taps.Add((3, action.Text + " " + line, () => ((IMenuItemController)action).Activate()));
            }
            if (((IReadOnlyCollection<Cell>)templated).Count == 0)
                lines.Add("  (empty)");
        }

        static string CellText(Cell cell, Screen screen)
        {
            switch (cell)
            {
                case TextCell text:
                    return string.IsNullOrEmpty(text.Detail) ? text.Text : text.Text + " | " + text.Detail;
                case ViewCell view when view.View != null:
                    var parts = new List<string>();
                    Walk(view.View, screen, parts);
                    return string.Join(" | ", parts);
                default:
                    return cell.BindingContext?.ToString() ?? "";
            }
        }
    }
}
