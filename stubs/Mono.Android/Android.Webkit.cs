// Stand-in for Android's WebView and its kin (Mono.Android): JavaScript runs in Jint; there is no renderer,
// so LoadUrl only records the URL. The page's requests reach the client through WebResourceRequest.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.OS;
using Android.Views;
using Jint;
using Jint.Native.Json;

namespace Android.Webkit
{
    public interface IValueCallback
    {
        void OnReceiveValue(Java.Lang.Object value);
    }

    public interface IWebResourceRequest
    {
        Net.Uri Url { get; }
    }

    public class WebResourceRequest : Java.Lang.Object, IWebResourceRequest
    {
        public WebResourceRequest(string url) { Url = Net.Uri.Parse(url); }

        public Net.Uri Url { get; }
    }

    public class WebResourceResponse : Java.Lang.Object
    {
        public WebResourceResponse(string mimeType, string encoding, Stream data) { Data = data; }

        public Stream Data { get; }
    }

    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
        public bool DomStorageEnabled { get; set; }
        public bool LightTouchEnabled { get; set; }
        public bool PluginsEnabled { get; set; }
        public bool DatabaseEnabled { get; set; }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual WebResourceResponse ShouldInterceptRequest(WebView view, IWebResourceRequest request) => null;

        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;
    }

    public class WebView : View
    {
        readonly Engine engine = new Engine();

        public WebView() { engine.Execute("var window = this;"); }

        public WebSettings Settings { get; } = new WebSettings();
        public WebViewClient WebViewClient { get; private set; }
        public string Url { get; private set; }

        public void SetWebViewClient(WebViewClient client) => WebViewClient = client;

        public void LoadUrl(string url) => Url = url;

        public void StopLoading() { }

        public void SaveState(Bundle outState) => outState.PutString("url", Url);

        public void AddJavascriptInterface(Java.Lang.Object obj, string interfaceName)
        {
            lock (engine) engine.SetValue(interfaceName, obj);
        }

        // Answers as Android does: the value as JSON, "null" for undefined or a script error.
        public void EvaluateJavascript(string script, IValueCallback resultCallback)
        {
            string json;
            lock (engine)
            {
                try
                {
                    var value = new JsonSerializer(engine).Serialize(engine.Evaluate(script));
                    json = value.IsUndefined() ? "null" : value.ToString();
                }
                catch (Exception)
                {
                    json = "null";
                }
            }
            resultCallback?.OnReceiveValue(new Java.Lang.String(json));
        }
    }

    public class CookieManager : Java.Lang.Object
    {
        readonly Dictionary<string, Dictionary<string, string>> cookiesByHost = new Dictionary<string, Dictionary<string, string>>();

        public static CookieManager Instance { get; } = new CookieManager();

        // value as in a Set-Cookie header: "name=value; attributes"; kept for the url's host.
        public void SetCookie(string url, string value)
        {
            var pair = value.Split(';')[0].Split('=', 2);
            lock (cookiesByHost)
            {
                var host = new Uri(url).Host;
                if (!cookiesByHost.TryGetValue(host, out var cookies)) cookiesByHost[host] = cookies = new Dictionary<string, string>();
                cookies[pair[0].Trim()] = pair[1].Trim();
            }
        }

        public string GetCookie(string url)
        {
            lock (cookiesByHost)
                return cookiesByHost.TryGetValue(new Uri(url).Host, out var cookies)
                    ? string.Join("; ", cookies.Select(c => c.Key + "=" + c.Value))
                    : null;
        }
    }
}
