// Stand-in for the Android platform: the phone's driver. It runs the app on one thread, starts its
// activities, takes the phone's commands and draws the screen; tests drive the app through it too.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Android.Content;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public class Driver
    {
        internal static Driver Current;
        internal readonly List<Activity> Stack = new List<Activity>();
        internal bool Online = true;
        readonly List<Intent> sent = new List<Intent>();
        readonly Loop loop = new Loop();
        readonly Assembly app;

        public Driver(Assembly app)
        {
            this.app = app;
            Current = this;
            Res.Load(app);
        }

        /// <summary>Starts the activity marked MainLauncher and returns the screen.</summary>
        public string Start() => Do(() => StartActivity(new Intent(null, app.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true))));

        /// <summary>The phone: a command a line until quit, the screen after each.</summary>
        public void Run(TextReader input, TextWriter output)
        {
            output.Write(Start());
            for (var line = input.ReadLine(); line != null && line.Trim() != "quit"; line = input.ReadLine())
                output.Write(Do(line));
        }

        /// <summary>The views that take taps: the top dialog's while one is open (dialogs are modal), else the top activity's.</summary>
        public IEnumerable<View> Views => (Top?.Dialogs.Count > 0 ? Top.Dialogs.Last().View : Top?.Content)?.Tree() ?? Enumerable.Empty<View>();

        Activity Top => Stack.LastOrDefault();

        public string Do(string command) => Do(() =>
        {
            var words = command.Split(' ');
            var rest = command.Substring(words[0].Length).Trim();
            if (Top == null) throw new InvalidOperationException("the app is closed");
            switch (words[0])
            {
                case "type":
                    ((TextView)Find(words[1], 0)).Text = command.Split(' ', 3).ElementAtOrDefault(2) ?? "";
                    break;
                case "tap" when words.Length <= 3 && Views.Any(v => v.IdName == words[1]):
                    var n = words.Length == 3 ? int.Parse(words[2]) : 0;
                    var view = Find(words[1], 0);
                    (view is ListView || view is RecyclerView ? ((ViewGroup)view).Children.ElementAtOrDefault(n) ?? throw new ArgumentException("no row " + n) : Find(words[1], n)).PerformClick();
                    break;
                case "tap":
                    var dialog = Top.Dialogs.LastOrDefault();
                    if (dialog == null || dialog.Buttons.All(b => b.Text != rest)) throw new ArgumentException("no view or dialog button " + rest);
                    dialog.Tap(rest);
                    break;
                case "pick":
                    ((Spinner)Find(words[1], 0)).SelectedItemPosition = int.Parse(words[2]);
                    break;
                case "menu":
                    var navigation = Views.OfType<NavigationView>().First();
                    navigation.Select(navigation.Menu.FirstOrDefault(m => m.IdName == rest) ?? throw new ArgumentException("no menu item " + rest));
                    break;
                case "back":
                    Back();
                    break;
                case "offline":
                case "online":
                    Online = words[0] == "online";
                    break;
                default:
                    throw new ArgumentException("unknown command: " + command);
            }
        });

        /// <summary>Runs an action on the app's thread until every async handler has finished, then draws the screen.</summary>
        public string Do(Action action)
        {
            string error = null;
            try { loop.Run(action); }
            catch (Exception e) { error = "error: " + (e is TargetInvocationException ? e.InnerException : e).Message + "\n"; }
            return error + Draw();
        }

        internal void StartActivity(Intent intent)
        {
            if (intent.Component == null)
            {
                sent.Add(intent);
                return;
            }
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            Stack.Add(activity);
            activity.OnCreate(null);
        }

        View Find(string idName, int n) => Views.Where(v => v.IdName == idName).ElementAtOrDefault(n) ?? throw new ArgumentException("no view " + idName + " " + n);

        /// <summary>Back closes the top dialog, else undoes the last fragment transaction on the back stack, else finishes the activity.</summary>
        void Back()
        {
            if (Top.Dialogs.Count > 0) Top.Dialogs.RemoveAt(Top.Dialogs.Count - 1);
            else if (Top.FragmentManager.BackStack.Count > 0)
            {
                var (container, views) = Top.FragmentManager.BackStack.Pop();
                container.Children = views;
            }
            else Stack.Remove(Top);
        }

        string Draw()
        {
            var screen = new StringBuilder();
            if (Top == null) screen.AppendLine("(the app is closed)");
            else
            {
                screen.AppendLine("== " + Top.GetType().Name + ": " + Top.Title);
                Draw(screen, Top.Content, 1);
                foreach (var dialog in Top.Dialogs)
                {
                    screen.AppendLine("  [dialog] " + string.Join(": ", new[] { dialog.Title, dialog.Message }.Where(t => t != null)) + string.Concat(dialog.Buttons.Select(b => " [" + b.Text + "]")));
                    Draw(screen, dialog.View, 2);
                }
            }
            foreach (var intent in sent) screen.AppendLine("  >> sent to another app: " + intent);
            sent.Clear();
            return screen.ToString();
        }

        static void Draw(StringBuilder screen, View view, int depth)
        {
            if (view == null) return;
            (view as ListView)?.Bind();
            screen.Append(' ', depth * 2).AppendLine(view.ToString());
            foreach (var child in (view as ViewGroup)?.Children ?? new List<View>()) Draw(screen, child, depth + 1);
        }

        /// <summary>The app's one thread: runs posted continuations until no async void handler is left running.</summary>
        class Loop : SynchronizationContext
        {
            readonly BlockingCollection<(SendOrPostCallback, object)> queue = new BlockingCollection<(SendOrPostCallback, object)>();
            int running;

            public override void Post(SendOrPostCallback d, object state) => queue.Add((d, state));
            public override void OperationStarted() => Interlocked.Increment(ref running);
            public override void OperationCompleted() => Interlocked.Decrement(ref running);

            public void Run(Action action)
            {
                var previous = SynchronizationContext.Current;
                SetSynchronizationContext(this);
                try
                {
                    action();
                    while (running > 0 || queue.Count > 0)
                    {
                        var (callback, state) = queue.Take();
                        callback(state);
                    }
                }
                finally { SetSynchronizationContext(previous); }
            }
        }
    }

    /// <summary>The app's resources: the Resource class that its ResourceDesignerAttribute names, and the files beside its assembly.</summary>
    static class Res
    {
        internal static readonly XNamespace Android = "http://schemas.android.com/apk/res/android";
        static string dir;
        static Dictionary<int, string> names;
        static Dictionary<string, int> ids;
        static Dictionary<string, string> strings;

        internal static void Load(Assembly app)
        {
            dir = Path.Combine(Path.GetDirectoryName(app.Location), "Resources");
            names = app.GetType(app.GetCustomAttribute<ResourceDesignerAttribute>().FullName).GetNestedTypes()
                .SelectMany(t => t.GetFields().Select(f => (Id: (int)f.GetValue(null), Name: t.Name.ToLower() + "/" + f.Name)))
                .ToDictionary(r => r.Id, r => r.Name);
            ids = names.ToDictionary(n => n.Value, n => n.Key);
            strings = Directory.GetFiles(Path.Combine(dir, "values"), "*.xml").SelectMany(f => XElement.Load(f).Elements("string"))
                .ToDictionary(e => (string)e.Attribute("name"), e => e.Value);
        }

        internal static string Name(int id) => names.TryGetValue(id, out var name) ? name : throw new KeyNotFoundException("no resource " + id);

        /// <summary>The name and Resource.Id value of an element's android:id "@+id/name"; a name that Resource.Id lacks is an error.</summary>
        internal static (string, int) Id(XElement element)
        {
            var id = ((string)element.Attribute(Android + "id"))?.Split('/').Last();
            return id == null ? (null, 0) : ids.TryGetValue("id/" + id, out var value) ? (id, value) : throw new KeyNotFoundException("no resource id/" + id);
        }

        internal static string File(string name) => Path.Combine(dir, name + ".xml");

        /// <summary>A literal text, or the string that @string/name names.</summary>
        internal static string Text(string text) => text == null ? "" : text.StartsWith("@string/") ? strings[text.Substring(8)] : text;

        internal static List<MenuItem> Menu(string menu) => XElement.Load(File(menu.Substring(1))).Descendants("item")
            .Select(e =>
            {
                var (name, id) = Id(e);
                return new MenuItem { IdName = name, ItemId = id, Title = Text((string)e.Attribute(Android + "title")) };
            }).ToList();
    }
}
