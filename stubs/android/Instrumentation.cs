// Stand-in for the Android device itself: the app's one UI thread, its resources, its activity stack, and the touch screen and display that the console device drives.
using System;
using System.Collections.Generic;
using System.Diagnostics.Tracing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Diagnostics = System.Diagnostics;

namespace Android.App
{
    /// <summary>
    /// One app session on the device. Callbacks and await continuations run in order on the thread
    /// that made it; after each command it waits until the app is idle (nothing queued, no async
    /// void handler or HTTP request running, no PostDelayed due) and can then draw the screen.
    /// </summary>
    public sealed class Instrumentation : SynchronizationContext, IDisposable
    {
        internal static new Instrumentation Current;
        internal const int HomeId = 16908332;
        static readonly TimeSpan Patience = TimeSpan.FromSeconds(30);
        readonly object gate = new object();
        readonly Queue<Action> queue = new Queue<Action>();
        readonly List<KeyValuePair<DateTime, Action>> delayed = new List<KeyValuePair<DateTime, Action>>();
        readonly HttpWatch http;
        readonly SynchronizationContext previous = SynchronizationContext.Current;
        readonly Type resource;
        readonly string resources = Path.Combine(AppContext.BaseDirectory, "Resources");
        readonly List<string> notes = new List<string>();
        readonly List<Activity> stack = new List<Activity>();
        int operations, requests;
        DateTime quietUntil;
        internal readonly Resources Resources = new Resources();
        internal readonly Dictionary<string, string> Strings = new Dictionary<string, string>();
        internal readonly Dictionary<string, string[]> Arrays = new Dictionary<string, string[]>();

        /// <summary>Starts the launcher activity of an app on a fresh device.</summary>
        public Instrumentation(Type launcher)
        {
            Current = this;
            resource = launcher.Assembly.GetTypes().First(t => t.Name == "Resource" && t.GetNestedType("Layout") != null);
            // Only the unqualified values folder is read; Android would also pick strings from
            // qualified folders such as values-de or values-land to match the device
            // configuration.
            foreach (var file in Directory.Exists(Path.Combine(resources, "values")) ? Directory.GetFiles(Path.Combine(resources, "values"), "*.xml") : new string[0])
                foreach (var e in XDocument.Load(file).Root.Elements())
                {
                    if (e.Name == "string")
                        Strings[(string)e.Attribute("name")] = Unescape(e.Value);
                    else if (e.Name == "string-array")
                        Arrays[(string)e.Attribute("name")] = e.Elements("item").Select(i => Unescape(i.Value)).ToArray();
                }
            http = new HttpWatch(this);
            // Unlike Android, where the main thread's context posts to the platform's looper, this
            // object is the context: every await continuation and Post lands in its queue and runs
            // only inside Run on the constructing thread, and Dispose puts back the previous
            // context.
            SetSynchronizationContext(this);
            Run(() => Start(new Intent(null, launcher), -1, null));
        }

        public bool Ended { get; private set; }

        internal Activity Top
        {
            get { return stack.Count > 0 ? stack[stack.Count - 1] : null; }
        }

        public void Dispose()
        {
            http.Dispose();
            SetSynchronizationContext(previous);
        }

        // The UI thread.

        public override void Post(SendOrPostCallback d, object state)
        {
            Post(() => d(state));
        }

        public override void OperationStarted()
        {
            Interlocked.Increment(ref operations);
        }

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref operations);
            Signal(0);
        }

        internal void Post(Action action)
        {
            lock (gate)
            {
                if (!Ended)
                    queue.Enqueue(action);
                Monitor.PulseAll(gate);
            }
        }

        internal void PostDelayed(Action action, long delayMillis)
        {
            lock (gate)
            {
                // Due times use the wall clock, whereas Android's Handler measures delays in
                // uptime milliseconds; entries stay sorted by due time, and equal times keep
                // posting order because FindIndex looks for the first strictly later entry.
                var due = DateTime.UtcNow.AddMilliseconds(delayMillis);
                int at = delayed.FindIndex(d => d.Key > due);
                delayed.Insert(at < 0 ? delayed.Count : at, new KeyValuePair<DateTime, Action>(due, action));
            }
        }

        internal void Signal(int request)
        {
            lock (gate)
            {
                requests += request;
                if (request < 0)
                    quietUntil = DateTime.UtcNow.AddMilliseconds(100);
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>Does one piece of the user's input, then runs the app until it is idle. An exception crashes the app.</summary>
        void Run(Action input)
        {
            var watch = Diagnostics.Stopwatch.StartNew();
            // Android's main looper never returns; this loop stops once the app is idle and at
            // least 100 ms have passed since the last HTTP request ended. Idle means no queued
            // action, no async void operation, no open HTTP request and no pending delayed action.
            // Otherwise it stops after 30 s. Any PostDelayed, however far off, therefore keeps a
            // command busy until it runs or the 30 s pass.
            while (!Ended)
            {
                try
                {
                    if (input != null)
                    {
                        var first = input;
                        input = null;
                        first();
                        continue;
                    }
                    Action next = null;
                    lock (gate)
                    {
                        var now = DateTime.UtcNow;
                        if (queue.Count > 0)
                            next = queue.Dequeue();
                        else if (delayed.Count > 0 && delayed[0].Key <= now)
                        {
                            next = delayed[0].Value;
                            delayed.RemoveAt(0);
                        }
                        else if (operations <= 0 && requests <= 0 && delayed.Count == 0 && now >= quietUntil)
                            return;
                        else if (watch.Elapsed > Patience)
                        {
                            Note("[busy] the app was still working after " + Patience.TotalSeconds + " s");
                            return;
                        }
                        else
                            Monitor.Wait(gate, 10);
                    }
                    if (next != null)
                        next();
                }
                catch (Exception e)
                {
                    var trace = (e.StackTrace ?? "").Split('\n').FirstOrDefault(l => l.Contains(" in ") || l.Contains(" at ")) ?? "";
                    Note("[crash] " + e.GetType().FullName + ": " + e.Message + " " + trace.Trim());
                    End();
                }
            }
        }

        internal void Note(string line)
        {
            notes.Add(line);
        }

        internal void End()
        {
            lock (gate)
            {
                Ended = true;
                queue.Clear();
                delayed.Clear();
            }
        }

        // Activities.

        internal void Start(Intent intent, int requestCode, Activity caller)
        {
            Post(() =>
            {
                var activity = (Activity)Activator.CreateInstance(intent.Component);
                var attribute = (ActivityAttribute)Attribute.GetCustomAttribute(intent.Component, typeof(ActivityAttribute));
                activity.Label = attribute == null ? intent.Component.Name : Text(attribute.Label);
                activity.Intent = intent;
                activity.Caller = caller;
                activity.RequestCode = requestCode;
                // Android also stops an activity that becomes fully covered; here the one below
                // only gets Pause, and gets Resume when it is on top again.
                if (Top != null)
                    Top.Pause();
                stack.Add(activity);
                activity.Create();
                activity.Resume();
                Post(activity.CreateOptionsMenu);
            });
        }

        /// <summary>The activity leaves; its caller gets the result (Canceled and null unless set) and the one below resumes.</summary>
        internal void Finish(Activity activity)
        {
            Post(() =>
            {
                if (!stack.Contains(activity))
                    return;
                bool top = activity == Top;
                stack.Remove(activity);
                if (top)
                    activity.Pause();
                if (activity.RequestCode >= 0 && stack.Contains(activity.Caller))
                    activity.Caller.DeliverResult(activity.RequestCode, activity.ResultCode, activity.ResultData);
                if (top && Top != null)
                    Top.Resume();
                activity.Destroy();
                if (stack.Count == 0)
                    End();
            });
        }

        internal void FinishAll()
        {
            Post(() =>
            {
                var all = stack.ToList();
                stack.Clear();
                all.Last().Pause();
                foreach (var activity in all)
                    activity.Destroy();
                End();
            });
        }

        internal void ShowContextMenu(View view, IContextMenuContextMenuInfo info)
        {
            var menu = new Menu { Owner = view.MenuOwner, Info = info };
            ((Activity)view.MenuOwner).OnCreateContextMenu(menu, view, info);
            if (menu.Items.Count > 0)
                Top.Windows.Add(menu);
        }

        // Resources.

        internal int Id(string kind, string name)
        {
            var type = resource.GetNestedType(kind);
            var field = type == null ? null : type.GetField(name);
            if (field == null)
                throw new Resources.NotFoundException("no resource " + kind + "." + name);
            return (int)field.GetValue(null);
        }

        internal string Name(string kind, int id)
        {
            var type = resource.GetNestedType(kind);
            var field = type == null ? null : type.GetFields().FirstOrDefault(f => f.IsLiteral && (int)f.GetRawConstantValue() == id);
            if (field == null)
                throw new Resources.NotFoundException("no " + kind + " resource #0x" + id.ToString("x"));
            return field.Name;
        }

        internal string File(string folder, string kind, int id)
        {
            return Path.Combine(resources, folder, Name(kind, id) + ".xml");
        }

        internal T Value<T>(Dictionary<string, T> values, string kind, int id)
        {
            T value;
            if (!values.TryGetValue(Name(kind, id), out value))
                throw new Resources.NotFoundException("no " + kind + " " + Name(kind, id) + " in Resources/values");
            return value;
        }

        /// <summary>A layout attribute's text: a literal or @string/name.</summary>
        internal string Text(string value)
        {
            return value != null && value.StartsWith("@string/") ? Strings[value.Substring(8)] : value;
        }

        static string Unescape(string text)
        {
            text = text.Trim();
            if (text.Length > 1 && text[0] == '"' && text[text.Length - 1] == '"')
                text = text.Substring(1, text.Length - 2);
            return System.Text.RegularExpressions.Regex.Replace(text, @"\\(.)", m => m.Groups[1].Value == "n" ? "\n" : m.Groups[1].Value);
        }

        /// <summary>A layout element's view class: short names from Android.Widget or Android.Views, full names by their package.</summary>
        internal Type ViewType(string element)
        {
            var assembly = typeof(View).Assembly;
            if (!element.Contains("."))
                return assembly.GetType("Android.Widget." + element) ?? assembly.GetType("Android.Views." + element);
            var name = element.StartsWith("com.github.") ? element.Substring(11) : element;
            return assembly.GetTypes().FirstOrDefault(t => typeof(View).IsAssignableFrom(t) && string.Equals(t.FullName, name, StringComparison.OrdinalIgnoreCase));
        }

        // The touch screen.

        /// <summary>Does one command line of the console device; answers why it can't be done, or null.</summary>
        public string Execute(string line)
        {
            if (Ended)
                return "the app has ended";
            line = line.Trim();
            int space = line.IndexOf(' ');
            string verb = space < 0 ? line : line.Substring(0, space), rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            string why = null;
            Run(() => why = Do(verb, rest));
            return why;
        }

        string Do(string verb, string rest)
        {
            var activity = Top;
            var window = activity.Windows.LastOrDefault();
            string why;
            switch (verb)
            {
                case "show":
                    return null;
                case "tap":
                case "type":
                case "check":
                case "search":
                {
                    int space = rest.IndexOf(' ');
                    string id = verb == "tap" || space < 0 ? rest : rest.Substring(0, space), text = space < 0 ? "" : rest.Substring(space + 1);
                    if (id == "" || (verb == "check" && text != "on" && text != "off") || (verb == "tap" || verb == "search") && space >= 0)
                        return "usage: tap ID, type ID TEXT, check ID on|off, search ID";
                    View view;
                    AdapterView list;
                    int row;
                    why = Find(id, out view, out list, out row);
                    if (why != null)
                        return why;
                    if (!view.Enabled)
                        return id + " is disabled";
                    if (verb == "tap")
                    {
                        if (list != null && !view.Clickable && !(view is EditText) && !(view is CompoundButton))
                            list.PerformItemClick(view.Parent == list ? view : Row(view, list), row);
                        else
                            view.Tap();
                        return null;
                    }
                    if (verb == "check")
                    {
                        if (!(view is CompoundButton))
                            return id + " is not a switch or check box";
                        if (((CompoundButton)view).Checked != (text == "on"))
                            view.Tap();
                        return null;
                    }
                    var field = view as EditText;
                    if (field == null)
                        return id + " is not a text field";
                    if (verb == "search")
                        field.OnEditorAction(ImeAction.Search);
                    else
                    {
                        field.Error = null;
                        field.Text = text;
                    }
                    return null;
                }
                case "item":
                case "hold":
                case "scroll":
                {
                    var words = rest.Split(' ');
                    int position;
                    if (words.Length != 2 || !int.TryParse(words[1], out position))
                        return "usage: " + verb + " LIST N";
                    View view, row;
                    AdapterView ignored;
                    int ignoredRow;
                    why = Find(words[0], out view, out ignored, out ignoredRow);
                    if (why != null)
                        return why;
                    var list = view as AdapterView;
                    if (list == null)
                        return words[0] + " is not a list";
                    if (verb == "scroll")
                        return list.ScrollTo(position);
                    why = list.Row(position, out row);
                    if (why != null)
                        return why;
                    if (verb == "item")
                        list.PerformItemClick(row, position);
                    else
                        list.PerformLongPress(row, position);
                    return null;
                }
                case "menu":
                {
                    if (window != null)
                        return "a dialog is open; close it first";
                    var bar = activity is AppCompatActivity ? ((AppCompatActivity)activity).SupportActionBar : null;
                    if (rest == "home")
                    {
                        if (bar == null || !bar.HomeEnabled)
                            return "this screen has no home button";
                        activity.OnOptionsItemSelected(new Menu().Add(0, HomeId, 0, "home"));
                        return null;
                    }
                    var item = activity.OptionsMenu == null ? null : activity.OptionsMenu.Items.FirstOrDefault(i => resource.GetNestedType("Id").GetField(rest) != null && i.ItemId == Id("Id", rest));
                    if (item == null || !item.Visible)
                        return "the menu shows no item " + rest;
                    if (!item.IsEnabled)
                        return "menu item " + rest + " is disabled";
                    activity.OnOptionsItemSelected(item);
                    return null;
                }
                case "choose":
                {
                    var menu = window as Menu;
                    if (menu != null)
                    {
                        var item = menu.Items.FirstOrDefault(i => i.Visible && i.Title == rest) ?? menu.Items.FirstOrDefault(i => i.Visible && string.Equals(i.Title, rest, StringComparison.OrdinalIgnoreCase));
                        if (item == null)
                            return "the menu has no item " + rest;
                        activity.Windows.Remove(menu);
                        item.MenuInfo = menu.Info;
                        ((Activity)menu.Owner).OnContextItemSelected(item);
                        return null;
                    }
                    var alert = window as AlertDialog;
                    if (alert == null || alert.Buttons.Count == 0)
                        return window == null ? "no dialog or menu is open" : "the open dialog has no buttons to choose";
                    int index = alert.Buttons.FindIndex(b => b.Key == rest);
                    if (index < 0)
                        index = alert.Buttons.FindIndex(b => string.Equals(b.Key, rest, StringComparison.OrdinalIgnoreCase));
                    if (index < 0)
                        return "the dialog has no button " + rest;
                    alert.Press(index);
                    return null;
                }
                case "date":
                {
                    var picker = window as DatePickerDialog;
                    if (picker == null)
                        return "no date picker is open";
                    DateTime date;
                    if (!DateTime.TryParseExact(rest, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                        return "usage: date YYYY-MM-DD";
                    return picker.Pick(date);
                }
                case "back":
                {
                    if (window is Menu)
                        activity.Windows.Remove(window);
                    else if (window != null)
                    {
                        if (!((Dialog)window).Cancelable)
                            return "the open dialog can't be cancelled";
                        ((Dialog)window).Dismiss();
                    }
                    else
                    {
                        var drawer = activity.Content == null ? null : activity.Content.All().OfType<DrawerLayout>().FirstOrDefault(d => d.Drawer != null && !d.IsClosedDrawer(d.Drawer));
                        if (drawer != null)
                            drawer.CloseDrawer(drawer.Drawer);
                        else
                            activity.OnBackPressed();
                    }
                    return null;
                }
                default:
                    return "unknown command " + verb + " (show, tap, type, check, search, item, hold, scroll, menu, choose, date, back, quit)";
            }
        }

        static View Row(View view, AdapterView list)
        {
            while (view.Parent != list)
                view = view.Parent;
            return view;
        }

        /// <summary>Finds a shown view by id name in the top window, or LIST:N/ID in a list's shown row.</summary>
        string Find(string spec, out View view, out AdapterView list, out int row)
        {
            view = null;
            list = null;
            row = -1;
            var window = Top.Windows.LastOrDefault();
            View root = window == null ? Top.Content : window is Dialog ? ((Dialog)window).Content : null;
            int slash = spec.IndexOf('/');
            if (slash > 0)
            {
                var head = spec.Substring(0, slash).Split(':');
                View found = null, rowView;
                string why = head.Length != 2 || !int.TryParse(head[1], out row) ? "usage: LIST:N/ID" : Find(head[0], out found, out list, out slash);
                if (why != null)
                    return why;
                list = found as AdapterView;
                if (list == null)
                    return head[0] + " is not a list";
                why = list.Row(row, out rowView);
                if (why != null)
                    return why;
                root = rowView;
                spec = spec.Substring(spec.IndexOf('/') + 1);
            }
            var idField = resource.GetNestedType("Id").GetField(spec);
            if (idField == null)
                return "no view has the id " + spec;
            if (root == null)
                return "a dialog is open; " + spec + " is not in it";
            bool hidden = false;
            view = Search(root, (int)idField.GetValue(null), true, ref hidden);
            if (view != null)
                return null;
            return spec + (hidden ? " is hidden" : window != null ? " is not in the open dialog" : " is not on the screen");
        }

        static View Search(View view, int id, bool shown, ref bool hidden)
        {
            // Unlike findViewById, which returns views whatever their visibility and also looks
            // inside list rows, this search returns only a view whose whole chain is Visible and
            // not in a closed drawer. It also skips the rows of nested lists. A match that is not
            // shown only sets hidden.
            shown &= view.Visibility == ViewStates.Visible;
            if (view.Id == id)
            {
                if (shown)
                    return view;
                hidden = true;
            }
            if (view is AdapterView && view.Parent != null)
                return null;
            foreach (var child in view.Children)
            {
                var drawer = view as DrawerLayout;
                var found = Search(child, id, shown && (drawer == null || !drawer.IsClosedDrawer(child)), ref hidden);
                if (found != null)
                    return found;
            }
            return null;
        }

        // The display.

        /// <summary>The top activity with its title, views, options menu and open windows, then the notes (toasts) since the last screen.</summary>
        public string Screen()
        {
            var screen = new StringBuilder();
            var activity = Top;
            if (activity != null && !Ended)
            {
                screen.AppendLine("== " + activity.GetType().Name + ": " + activity.CurrentTitle);
                if (activity.Content != null)
                    Draw(activity.Content, "", screen);
                var bar = activity is AppCompatActivity ? ((AppCompatActivity)activity).SupportActionBar : null;
                var items = new List<string>();
                if (bar != null && bar.HomeEnabled)
                    items.Add("home");
                if (activity.OptionsMenu != null)
                    items.AddRange(activity.OptionsMenu.Items.Select(i => Name("Id", i.ItemId) + " \"" + i.Title + "\"" + (i.Visible ? "" : " hidden") + (i.IsEnabled ? "" : " disabled")));
                if (items.Count > 0)
                    screen.AppendLine("menu: " + string.Join(", ", items));
                foreach (var window in activity.Windows)
                {
                    var menu = window as Menu;
                    var alert = window as AlertDialog;
                    var picker = window as DatePickerDialog;
                    if (menu != null)
                        screen.AppendLine("[menu] " + menu.Header + ": " + string.Join(" | ", menu.Items.Where(i => i.Visible).Select(i => i.Title)));
                    else if (picker != null)
                        screen.AppendLine("[date] " + picker.DatePicker.Date.ToString("yyyy-MM-dd") + (picker.DatePicker.MinDate != 0 ? " (not before " + picker.MinDate.ToString("yyyy-MM-dd") + ")" : ""));
                    else if (alert != null)
                        screen.AppendLine((alert is ProgressDialog ? "[progress] " : "[dialog] ") + alert.Title + ": " + alert.Message + string.Concat(alert.Buttons.Select(b => " [" + b.Key + "]")));
                    else
                    {
                        screen.AppendLine("[dialog] " + ((Dialog)window).Title);
                        if (((Dialog)window).Content != null)
                            Draw(((Dialog)window).Content, "  ", screen);
                    }
                }
            }
            foreach (var note in notes)
                screen.AppendLine(note);
            notes.Clear();
            if (Ended)
                screen.AppendLine("app ended");
            return screen.ToString();
        }

        void Draw(View view, string prefix, StringBuilder screen)
        {
            string name = view.Id == -1 ? null : Name("Id", view.Id);
            if (view.Fragment != null)
                screen.AppendLine(prefix + "[fragment " + view.Fragment.GetType().Name + "]");
            if (view.Visibility != ViewStates.Visible)
            {
                if (name != null)
                    screen.AppendLine(prefix + name + ": hidden");
                return;
            }
            if (name != null)
                screen.AppendLine(prefix + name + ": " + view.Describe() + (view.Enabled ? "" : " disabled") + (view.Background != null ? " background " + view.Background : ""));
            var list = view as AdapterView;
            for (int i = 0; i < view.Children.Count; i++)
            {
                var drawer = view as DrawerLayout;
                if (list != null)
                    Draw(view.Children[i], prefix + name + "[" + (list.FirstVisiblePosition + i) + "] ", screen);
                else if (drawer == null || !drawer.IsClosedDrawer(view.Children[i]))
                    Draw(view.Children[i], prefix, screen);
            }
        }
    }

    /// <summary>Counts the app's HTTP requests from the moment HttpClient takes them until their answer is read.</summary>
    sealed class HttpWatch : EventListener
    {
        readonly Instrumentation device;

        public HttpWatch(Instrumentation device)
        {
            this.device = device;
        }

        protected override void OnEventSourceCreated(EventSource source)
        {
            if (source.Name == "System.Net.Http")
                EnableEvents(source, EventLevel.Informational);
        }

        protected override void OnEventWritten(EventWrittenEventArgs e)
        {
            if (device != null && (e.EventName == "RequestStart" || e.EventName == "RequestStop"))
                device.Signal(e.EventName == "RequestStart" ? 1 : -1);
        }
    }
}
