// Stand-in for the Android platform (Mono.Android, the Android support libraries and Square.Picasso):
// views, widgets, adapters and the layout inflater, with only the members that the app calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        internal int Id;
        internal string IdName, Background;

        public Context Context { get; internal set; }
        public event EventHandler Click;

        internal void PerformClick() => Click?.Invoke(this, EventArgs.Empty);

        /// <summary>0 removes the background, as on Android.</summary>
        public void SetBackgroundResource(int resid) => Background = resid == 0 ? null : "@" + Res.Name(resid);

        public View FindViewById(int id) => Tree().FirstOrDefault(v => v.Id == id);
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        /// <summary>This view and every view below it, in drawing order.</summary>
        internal IEnumerable<View> Tree() => new[] { this }.Concat(this is ViewGroup g ? g.Children.SelectMany(c => c.Tree()) : Enumerable.Empty<View>());

        public override string ToString() => (IdName ?? "-") + " " + GetType().Name + (Background == null ? "" : " background=" + Background);
    }

    public class ViewGroup : View
    {
        internal List<View> Children = new List<View>();
    }

    public class LayoutInflater : Java.Lang.Object
    {
        static readonly XNamespace app = "http://schemas.android.com/apk/res-auto";
        readonly Context context;

        internal LayoutInflater(Context context) { this.context = context; }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = Make(XElement.Load(Res.File(Res.Name(resource))));
            if (!attachToRoot) return view;
            root.Children.Add(view);
            return root;
        }

        View Make(XElement element)
        {
            var name = element.Name.LocalName;
            var type = name.Contains('.')
                ? typeof(View).Assembly.GetType(string.Join(".", name.Split('.').Select(s => char.ToUpper(s[0]) + s.Substring(1))))
                : new[] { "Android.Widget.", "Android.Views.", "Android.Webkit." }.Select(n => typeof(View).Assembly.GetType(n + name)).FirstOrDefault(t => t != null);
            var view = (View)Activator.CreateInstance(type ?? typeof(ViewGroup));
            view.Context = context;
            (view.IdName, view.Id) = Res.Id(element);
            if (view is TextView text) text.Text = Res.Text((string)element.Attribute(Res.Android + "text"));
            if (view is Support.Design.Widget.NavigationView navigation) navigation.Menu = Res.Menu((string)element.Attribute(app + "menu"));
            if (view is ViewGroup group) group.Children.AddRange(element.Elements().Select(Make));
            return view;
        }
    }

    public class Window : Java.Lang.Object
    {
        /// <summary>
        /// Both methods ignore their argument in this stub, while on Android they change the
        /// window's flags and keyboard mode.
        /// </summary>
        public void ClearFlags(WindowManagerFlags flags) { }
        public void SetSoftInputMode(SoftInput mode) { }
    }

    [Flags]
    public enum WindowManagerFlags { AltFocusableIm = 0x20000 }

    [Flags]
    public enum SoftInput { StateAlwaysVisible = 5 }

    public interface IMenuItem
    {
        int ItemId { get; }
    }

    class MenuItem : IMenuItem
    {
        public int ItemId { get; set; }
        public string IdName, Title;
    }
}

namespace Android
{
    public static class Resource
    {
        public static class Layout
        {
            public const int SimpleSpinnerItem = 0x01090008;
        }
    }
}

namespace Android.Widget
{
    public class TextView : View
    {
        public string Text { get; set; } = "";
        public override string ToString() => base.ToString() + " \"" + Text + "\"";
    }

    public class EditText : TextView { }
    public class Button : TextView { }
    public class LinearLayout : ViewGroup { }

    public class ImageView : View
    {
        internal string ImageUrl;
        public override string ToString() => base.ToString() + (ImageUrl == null ? "" : " image=" + ImageUrl);
    }

    public class ImageButton : ImageView { }

    public abstract class BaseAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
    }

    public class ArrayAdapter<T> : BaseAdapter<T>
    {
        readonly Context context;
        readonly IList<T> objects;

        /// <summary>
        /// The row layout id is ignored and rows are bare TextViews, whereas Android's ArrayAdapter
        /// inflates that layout for each row.
        /// </summary>
        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects)
        {
            this.context = context;
            this.objects = objects;
        }

        public override T this[int position] => objects[position];
        public override int Count => objects.Count;
        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView as TextView ?? new TextView { Context = context };
            view.Text = objects[position].ToString();
            return view;
        }
    }

    public class ListView : ViewGroup
    {
        public BaseAdapter Adapter { get; set; }

        /// <summary>Binds a row for each item, handing back the row shown at that position, as Android recycles rows.</summary>
        internal void Bind()
        {
            var old = Children;
            // Every position is bound, not only those on screen as in Android's ListView.
            Children = Enumerable.Range(0, Adapter?.Count ?? 0).Select(i => Adapter.GetView(i, i < old.Count ? old[i] : null, this)).ToList();
        }
    }

    public class Spinner : View
    {
        public BaseAdapter Adapter { get; set; }
        public int SelectedItemPosition { get; set; }

        public override string ToString() => base.ToString() + " [" + string.Join(" | ", Enumerable.Range(0, Adapter?.Count ?? 0)
            .Select(i => (i == SelectedItemPosition ? "*" : "") + ((TextView)Adapter.GetView(i, null, null)).Text)) + "]";
    }
}

namespace Android.Webkit
{
    [AttributeUsage(AttributeTargets.Method)]
    public class JavascriptInterfaceAttribute : Attribute { }

    public class WebViewClient : Java.Lang.Object { }

    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
    }

    /// <summary>Records the URL it is asked to load and loads nothing: the page is a billing service.</summary>
    public class WebView : View
    {
        internal string Url;
        internal readonly Dictionary<string, Java.Lang.Object> Interfaces = new Dictionary<string, Java.Lang.Object>();

        public WebView(Context context) { Context = context; }

        public WebSettings Settings { get; } = new WebSettings();
        /// <summary>
        /// The client is ignored in this stub, while Android routes the page's navigation through
        /// it.
        /// </summary>
        public void SetWebViewClient(WebViewClient client) { }
        public void AddJavascriptInterface(Java.Lang.Object obj, string interfaceName) => Interfaces[interfaceName] = obj;
        public void LoadUrl(string url) => Url = url;

        public override string ToString() => base.ToString() + " url=" + Url + " interfaces=" + string.Join(",", Interfaces.Keys);
    }
}

namespace Android.Support.V4.Widget
{
    public class DrawerLayout : ViewGroup
    {
        public interface IDrawerListener { }

        /// <summary>
        /// Both methods are empty here: the listener is never called and no drawer closes, unlike
        /// Android's DrawerLayout.
        /// </summary>
        public void SetDrawerListener(IDrawerListener listener) { }
        public void CloseDrawers() { }
    }
}

namespace Android.Support.V7.App
{
    public class ActionBarDrawerToggle : Java.Lang.Object, Support.V4.Widget.DrawerLayout.IDrawerListener
    {
        /// <summary>
        /// The toggle ignores its arguments and SyncState does nothing, while in the support
        /// library they link the toolbar's drawer icon to the drawer.
        /// </summary>
        public ActionBarDrawerToggle(Activity activity, Support.V4.Widget.DrawerLayout drawerLayout, Support.V7.Widget.Toolbar toolbar, int openDrawerContentDescRes, int closeDrawerContentDescRes) { }
        public void SyncState() { }
    }
}

namespace Android.Support.V7.Widget
{
    public class Toolbar : ViewGroup { }

    public class RecyclerView : ViewGroup
    {
        public abstract class Adapter : Java.Lang.Object
        {
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            public abstract int ItemCount { get; }
        }

        public class ViewHolder : Java.Lang.Object
        {
            public ViewHolder(View itemView) { ItemView = itemView; }
            public View ItemView { get; }
        }

        public abstract class LayoutManager : Java.Lang.Object { }

        /// <summary>
        /// The layout manager is ignored in this stub, while Android needs one to lay out any item.
        /// </summary>
        public void SetLayoutManager(LayoutManager layout) { }

        /// <summary>Makes and binds a holder for each item.</summary>
        public void SetAdapter(Adapter adapter)
        {
            // Every item gets a holder at once, unlike Android, which creates holders as items
            // come on screen and reuses them.
            Children = Enumerable.Range(0, adapter.ItemCount).Select(i =>
            {
                var holder = adapter.OnCreateViewHolder(this, 0);
                adapter.OnBindViewHolder(holder, i);
                return holder.ItemView;
            }).ToList();
        }

        public int GetChildPosition(View child) => Children.IndexOf(child);
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public LinearLayoutManager(Context context) { }
    }
}

namespace Android.Support.Design.Widget
{
    public class NavigationView : ViewGroup
    {
        internal List<MenuItem> Menu;

        public event EventHandler<NavigationItemSelectedEventArgs> NavigationItemSelected;

        internal void Select(IMenuItem item) => NavigationItemSelected?.Invoke(this, new NavigationItemSelectedEventArgs { MenuItem = item });

        public override string ToString() => base.ToString() + " menu: " + string.Join(" | ", Menu.Select(m => m.IdName + " \"" + m.Title + "\""));

        public class NavigationItemSelectedEventArgs : EventArgs
        {
            public IMenuItem MenuItem { get; internal set; }
        }
    }
}

namespace Square.Picasso
{
    /// <summary>Downloads nothing: Into shows the URL in the ImageView.</summary>
    public class Picasso : Java.Lang.Object
    {
        public static Picasso With(Context context) => new Picasso();
        public RequestCreator Load(string path) => new RequestCreator { path = path };
    }

    public class RequestCreator : Java.Lang.Object
    {
        internal string path;
        /// <summary>
        /// Resize and CenterCrop change nothing here, unlike Picasso, which scales and crops the
        /// loaded image.
        /// </summary>
        public RequestCreator Resize(int targetWidth, int targetHeight) => this;
        public RequestCreator CenterCrop() => this;
        public void Into(ImageView target) => target.ImageUrl = path;
    }
}
