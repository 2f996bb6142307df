// Stand-in for the Android platform (Mono.Android): Java objects, contexts, intents, activities,
// fragments and dialogs, with only the members that the app calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Views;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        /// <summary>
        /// Disposing does nothing in this stub, unlike Mono.Android, where Dispose releases the
        /// object's handle to its Java peer.
        /// </summary>
        public void Dispose() { }
    }
}

namespace Java.Interop
{
    public class ExportAttribute : Attribute { }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName) { FullName = fullName; }
        public string FullName { get; }
        public bool IsApplication { get; set; }
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object { }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        string text;
        public static Uri Parse(string uriString) => new Uri { text = uriString };
        public override string ToString() => text;
    }

    public class NetworkInfo : Java.Lang.Object
    {
        /// <summary>
        /// This stub always reports a connection, while Android reports the network's real state;
        /// offline shows here only as a null ActiveNetworkInfo.
        /// </summary>
        public bool IsConnected => true;
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        /// <summary>Null when no network is active, as on Android.</summary>
        public NetworkInfo ActiveNetworkInfo => App.Driver.Current.Online ? new NetworkInfo() : null;
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation { Portrait = 1 }
}

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string ConnectivityService = "connectivity";

        /// <summary>
        /// Only the connectivity service exists in this stub, and any other name gives null,
        /// whereas Android returns the matching system service.
        /// </summary>
        public object GetSystemService(string name) => name == ConnectivityService ? new ConnectivityManager() : null;

        public void StartActivity(Intent intent) => App.Driver.Current.StartActivity(intent);
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionDial = "android.intent.action.DIAL";
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ExtraEmail = "android.intent.extra.EMAIL";

        internal readonly Type Component;
        readonly string action;
        string type;
        readonly Net.Uri data;
        readonly Dictionary<string, string> extras = new Dictionary<string, string>();

        public Intent(Context packageContext, Type type) { Component = type; }
        public Intent(string action) { this.action = action; }
        public Intent(string action, Net.Uri uri) { this.action = action; data = uri; }

        public Intent PutExtra(string name, string value) { extras[name] = value; return this; }
        /// <summary>
        /// Here an array extra is stored as one comma-joined string, unlike Android, which keeps it
        /// as a string array.
        /// </summary>
        public Intent PutExtra(string name, string[] value) => PutExtra(name, string.Join(",", value));
        public Intent SetType(string type) { this.type = type; return this; }

        public override string ToString() => action + (data == null ? "" : " " + data) + (type == null ? "" : " type=" + type)
            + string.Concat(extras.Select(e => " " + e.Key + "=" + e.Value));
    }

    public class DialogClickEventArgs : EventArgs { }
}

namespace Android.App
{
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
        public Content.PM.ScreenOrientation ScreenOrientation { get; set; }
    }

    public class Activity : Context
    {
        internal View Content;
        internal readonly List<AlertDialog> Dialogs = new List<AlertDialog>();

        public Activity()
        {
            Title = GetType().GetCustomAttribute<ActivityAttribute>()?.Label;
            FragmentManager = new FragmentManager(this);
        }

        public string Title { get; set; }
        public FragmentManager FragmentManager { get; }
        public LayoutInflater LayoutInflater => new LayoutInflater(this);

        protected internal virtual void OnCreate(Bundle savedInstanceState) { }

        public void SetContentView(int layoutResID) => Content = LayoutInflater.Inflate(layoutResID, null);

        public T FindViewById<T>(int id) where T : View => Content?.FindViewById<T>(id);

        /// <summary>Finishes this activity and every one below it: the app closes.</summary>
        public void FinishAffinity() => Driver.Current.Stack.Clear();
    }

    public class Fragment : Java.Lang.Object
    {
        public Bundle Arguments { get; set; }
        public Activity Activity { get; internal set; }
        public FragmentManager FragmentManager => Activity.FragmentManager;

        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public void StartActivity(Intent intent) => Activity.StartActivity(intent);
    }

    public class FragmentManager : Java.Lang.Object
    {
        internal readonly Activity Activity;
        /// <summary>Each entry: a container and the views it showed before a transaction added to the back stack.</summary>
        internal readonly Stack<(ViewGroup Container, List<View> Views)> BackStack = new Stack<(ViewGroup, List<View>)>();

        internal FragmentManager(Activity activity) { Activity = activity; }

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        readonly FragmentManager manager;
        int containerId;
        Fragment fragment;
        bool addToBackStack;

        internal FragmentTransaction(FragmentManager manager) { this.manager = manager; }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment)
        {
            containerId = containerViewId;
            this.fragment = fragment;
            return this;
        }

        public FragmentTransaction AddToBackStack(string name) { addToBackStack = true; return this; }

        /// <summary>
        /// This runs the transaction at once and returns the back stack's size, unlike Android,
        /// where Commit schedules the transaction and returns the back stack entry's identifier, or
        /// a negative number when the transaction was not added to the back stack.
        /// </summary>
        public int Commit()
        {
            var activity = manager.Activity;
            var container = activity.FindViewById<ViewGroup>(containerId) ?? throw new InvalidOperationException("No view found for id " + Res.Name(containerId));
            if (addToBackStack) manager.BackStack.Push((container, container.Children));
            fragment.Activity = activity;
            fragment.OnCreate(null);
            container.Children = new List<View> { fragment.OnCreateView(activity.LayoutInflater, container, null) };
            return manager.BackStack.Count;
        }
    }

    public class AlertDialog : Java.Lang.Object
    {
        internal Activity Owner;
        internal string Title, Message;
        internal View View;
        internal readonly List<(string Text, EventHandler<DialogClickEventArgs> Handler)> Buttons = new List<(string, EventHandler<DialogClickEventArgs>)>();

        public Window Window { get; } = new Window();

        public void Show() { if (!Owner.Dialogs.Contains(this)) Owner.Dialogs.Add(this); }

        public void Dismiss() => Owner.Dialogs.Remove(this);

        /// <summary>A tap on a button runs its handler and closes the dialog.</summary>
        internal void Tap(string text)
        {
            var button = Buttons.First(b => b.Text == text);
            Dismiss();
            button.Handler?.Invoke(this, new DialogClickEventArgs());
        }

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog dialog = new AlertDialog();

            public Builder(Context context) { dialog.Owner = (Activity)context; }

            public Builder SetTitle(string title) { dialog.Title = title; return this; }
            public Builder SetMessage(string message) { dialog.Message = message; return this; }
            public Builder SetView(View view) { dialog.View = view; return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.Buttons.Add((text, handler)); return this; }
            /// <summary>
            /// A negative button joins the same list as positive ones, in call order, unlike
            /// Android, where each kind is one slot and a second call replaces the first.
            /// </summary>
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => SetPositiveButton(text, handler);
            public AlertDialog Create() => dialog;
        }
    }

    public class ProgressDialog : AlertDialog
    {
        public static ProgressDialog Show(Context context, string title, string message)
        {
            var dialog = new ProgressDialog { Owner = (Activity)context, Title = title, Message = message };
            dialog.Show();
            return dialog;
        }
    }
}
