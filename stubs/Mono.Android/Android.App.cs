// Stand-in for the Android host (Mono.Android): activities, intents, bundles, assets and layouts.
// Application.Context.StartActivity and Activity.PerformSaveInstanceState are the host's side,
// what Android itself does when it launches an activity or rotates the screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content.Res;
using Android.OS;
using Android.Util;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
    }

    public static class Application
    {
        public static Content.Context Context { get; } = new Content.Context();

        // What the host has been asked to start: activities of this app, and intents for other apps (such as the dialer).
        public static List<Activity> Activities { get; } = new List<Activity>();
        public static List<Content.Intent> OtherAppIntents { get; } = new List<Content.Intent>();
    }

    public class Activity : Content.Context
    {
        static readonly XNamespace AndroidNamespace = "http://schemas.android.com/apk/res/android";
        readonly Dictionary<string, View> views = new Dictionary<string, View>();

        public Content.Intent Intent { get; internal set; }

        protected virtual void OnCreate(Bundle savedInstanceState) { }

        protected virtual void OnSaveInstanceState(Bundle outState) { }

        internal void PerformCreate() => OnCreate(null);

        public Bundle PerformSaveInstanceState()
        {
            var outState = new Bundle();
            OnSaveInstanceState(outState);
            return outState;
        }

        public void SetContentView(int layoutResId)
        {
            var layout = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "layout", ResourceName("Layout", layoutResId) + ".xml"));
            views.Clear();
            foreach (var element in layout.Descendants())
            {
                var id = (string)element.Attribute(AndroidNamespace + "id");
                if (id == null) continue;
                var type = typeof(View).Assembly.GetTypes().First(t => t.Name == element.Name.LocalName && typeof(View).IsAssignableFrom(t));
                views[id.Substring(id.IndexOf('/') + 1)] = (View)Activator.CreateInstance(type);
            }
        }

        public T FindViewById<T>(int id) where T : View
            => ResourceName("Id", id) is string name && views.TryGetValue(name, out var view) ? (T)view : null;

        // The name that the app's generated Resource class gives the id.
        string ResourceName(string kind, int id)
        {
            var ids = GetType().Assembly.GetTypes().First(t => t.Name == kind && t.DeclaringType?.Name == "Resource");
            return ids.GetFields().FirstOrDefault(f => f.IsLiteral && (int)f.GetRawConstantValue() == id)?.Name;
        }
    }
}

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        NewTask = 0x10000000
    }

    public class Context : Java.Lang.Object
    {
        public AssetManager Assets { get; } = new AssetManager();

        public void StartActivity(Intent intent)
        {
            if (!(this is Activity) && !intent.Flags.HasFlag(ActivityFlags.NewTask))
                throw new AndroidRuntimeException("Calling startActivity() from outside of an Activity context requires the FLAG_ACTIVITY_NEW_TASK flag.");
            if (intent.Component == null)
            {
                Application.OtherAppIntents.Add(intent);
                return;
            }
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            Application.Activities.Add(activity);
            activity.PerformCreate();
        }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionDial = "android.intent.action.DIAL";

        public Intent(Context packageContext, Type type) { Component = type; }

        public Intent(string action, Net.Uri uri) { Action = action; Data = uri; }

        public string Action { get; }
        public Net.Uri Data { get; }
        public Type Component { get; }
        public ActivityFlags Flags { get; private set; }
        public Bundle Extras { get; private set; }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            (Extras ??= new Bundle()).PutString(name, value);
            return this;
        }

        public Intent PutExtras(Bundle extras)
        {
            foreach (var key in extras.KeySet()) PutExtra(key, extras.GetString(key));
            return this;
        }
    }
}

namespace Android.Content.Res
{
    public class AssetManager : Java.Lang.Object
    {
        public Stream Open(string fileName) => File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Assets", fileName));
    }
}

namespace Android.Content.PM
{
    public enum ConfigChanges { }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public ICollection<string> KeySet() => values.Keys;

        public string GetString(string key) => values.TryGetValue(key, out var value) ? value : null;

        public void PutString(string key, string value) => values[key] = value;
    }

    public enum BuildVersionCodes
    {
        Kitkat = 19
    }

    public static class Build
    {
        public static class VERSION
        {
            // The stand-in host runs as API level 34.
            public static BuildVersionCodes SdkInt => (BuildVersionCodes)34;
        }
    }
}

namespace Android.Util
{
    public class AndroidRuntimeException : Exception
    {
        public AndroidRuntimeException(string message) : base(message) { }
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        // Xamarin renumbers library resources here; the app alone has resources in this host.
        public static void UpdateIdValues() { }
    }
}

namespace Android.Views
{
    public class View : Java.Lang.Object { }
}

namespace Android.Widget
{
    public class Toast { }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string uriString;

        Uri(string uriString) { this.uriString = uriString; }

        public static Uri Parse(string uriString) => new Uri(uriString);

        // Decoded and without the '?', as Android gives it; null when there is none.
        public string Query
        {
            get
            {
                var query = new System.Uri(uriString).Query;
                return query.Length == 0 ? null : System.Uri.UnescapeDataString(query.Substring(1));
            }
        }

        public override string ToString() => uriString;
    }
}

namespace Java.Lang
{
    public class Object { }

    public sealed class String : Object
    {
        readonly string value;

        public String(string value) { this.value = value; }

        public override string ToString() => value;
    }
}
