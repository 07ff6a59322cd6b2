using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;

using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

using BraneTix.App.MobileApp.Droid;

namespace SolvoLor
{
    [Activity(Label = "ملک رادار مشاور", Icon = "@drawable/ic_launcher", Theme = "@style/MainTheme" )]
    public class VendorAdverActivity : Activity
    {
        public static WebView vendorwebview;
        public string vendorId;
        public string branetixToken;
        public string adverId;
        private string plugingVersion;
        public static string divarAdverPageContent = string.Empty;
        public static string divarComponentContent = string.Empty;
        public static string divarVendorsConfig = string.Empty;
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            var url = GetWebAppUrl();

            if (Intent.Extras != null)
            {
                foreach (var key in Intent.Extras.KeySet())
                {
                    if (key == "Url")
                    {
                        url = Intent.Extras.GetString(key);
                    }

                    if (key == "VendorId")
                    {
                        vendorId = Intent.Extras.GetString(key);
                    }
                    if (key == "access_token")
                    {
                        branetixToken = Intent.Extras.GetString(key);
                    }
                    if (key == "adverId")
                    {
                        adverId = Intent.Extras.GetString(key);
                    }
                }
            }

            SetContentView(Resource.Layout.SecondaryActivity);
            vendorwebview = this.FindViewById<WebView>(Resource.Id.SecondaryWebView);
            vendorwebview.Settings.JavaScriptEnabled = true;
            vendorwebview.Settings.DomStorageEnabled = true;
            vendorwebview.Settings.LightTouchEnabled = true;
            vendorwebview.Settings.PluginsEnabled = true;
            vendorwebview.Settings.DatabaseEnabled = true;
            vendorwebview.AddJavascriptInterface(new PluginJavaScriptInterface(this), "PluginJavaScriptInterface");
            vendorwebview.SetWebViewClient(new VendorWebViewClient());
            _ = Task.Run(() => { LoadScripts(vendorwebview); });
            vendorwebview.LoadUrl(url);
        }
        public string GetWebAppUrl()
        {
            using (var sr = new StreamReader(this.Assets.Open("Configuration.json")))
            {
                using (var reader = new Newtonsoft.Json.JsonTextReader(sr))
                {
                    var obj = Newtonsoft.Json.Linq.JObject.Load(reader);
                    var url = obj.Value<string>("WebAppUrl");
                    return url;
                }
            }
        }
        public string GetServerUrl()
        {
            using (var sr = new StreamReader(this.Assets.Open("Configuration.json")))
            {
                using (var reader = new Newtonsoft.Json.JsonTextReader(sr))
                {
                    var obj = Newtonsoft.Json.Linq.JObject.Load(reader);
                    var serverUrl = obj.Value<string>("ServerUrl");
                    return serverUrl;
                }
            }
        }
        protected override void OnSaveInstanceState(Bundle outState)
        {
            vendorwebview.SaveState(outState);
            base.OnSaveInstanceState(outState);
        }

        public async Task LoadScripts(WebView view)
        {
            if (string.IsNullOrEmpty(divarAdverPageContent)
                || string.IsNullOrWhiteSpace(divarComponentContent)
                || string.IsNullOrWhiteSpace(divarVendorsConfig))
            {
                var pluginUrl = GetPluginUrl();
                var pluginVersion = GetPluginVersion();
                var divarAdverPageContentTask = GetDivarAdverPageScript();
                var divarComponentContentTask = GetDivarComponentScript();
                var getDivarVendorsConfigTask = GetDivarVendorsConfig(pluginUrl, pluginVersion);

                await Task.WhenAll(divarAdverPageContentTask, divarComponentContentTask, getDivarVendorsConfigTask);

                divarAdverPageContent = await divarAdverPageContentTask;
                divarComponentContent = await divarComponentContentTask;
                divarVendorsConfig = await getDivarVendorsConfigTask;
            }

            try
            {
                var currentToken = CookieService.GetMlkCookie();

                divarAdverPageContent = divarAdverPageContent.Replace(@"CURRENT_ACCESS_TOKEN", currentToken ?? "");
                divarAdverPageContent = divarAdverPageContent.Replace(@"DIVAR_TOKEN_KEY", divarVendorsConfig);

                if (Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat)
                {
                    Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        _ = ApplyScript(view);
                    });
                }
                else
                {
                    view.LoadUrl(divarAdverPageContent);
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine("WebViewError " + ex.ToString());
            }
        }

        private async Task ApplyScript(WebView view)
        {
            string result = "";
            view?.EvaluateJavascript(divarComponentContent, new JavascriptResult(delegate (string r)
            {
                result = r;
            }));
            view?.EvaluateJavascript(divarAdverPageContent, new JavascriptResult(delegate (string r)
            {
                result = r;
            }));
            await Task.Delay(TimeSpan.FromSeconds(2));
            view?.EvaluateJavascript("window.testScriptIsApply()", new JavascriptResult(delegate (string r)
            {
                if (!r.Contains("ScriptApply"))
                {
                    _ = ApplyScript(view);
                }
            }));
        }

        public string GetPluginUrl()
        {
            using (var sr = new StreamReader(MainActivity.mContext.Assets.Open("Configuration.json")))
            {
                using (var reader = new Newtonsoft.Json.JsonTextReader(sr))
                {
                    var obj = Newtonsoft.Json.Linq.JObject.Load(reader);
                    var url = obj.Value<string>("PluginUrl");
                    return url;
                }
            }
        }

        public string GetPluginVersion()
        {
            if (string.IsNullOrEmpty(plugingVersion))
            {
                using (var sr = new StreamReader(MainActivity.mContext.Assets.Open("Configuration.json")))
                {
                    using (var reader = new Newtonsoft.Json.JsonTextReader(sr))
                    {
                        var obj = Newtonsoft.Json.Linq.JObject.Load(reader);
                        plugingVersion = obj.Value<string>("PluginVersion");
                    }
                }
            }

            return plugingVersion;
        }

        public static async Task<string> GetDivarVendorsConfig(string pluginUrl, string pluginVersion)
        {
            var requestUrlAddr = new Uri(new Uri(pluginUrl), "odata/BrowserPlugin/VendorLogin/GetConfig");
            using (var client = new System.Net.Http.HttpClient())
            using (var requestMessage = new System.Net.Http.HttpRequestMessage())
            {
                var configDto = new GetConfigParamContainer
                {
                    Version = pluginVersion
                };

                var s = Newtonsoft.Json.JsonConvert.SerializeObject(configDto);
                var content = new System.Net.Http.StringContent(s, Encoding.UTF8, "application/json");
                requestMessage.Headers.Add("Authorization", $"Bearer {CookieService.GetMlkCookie()}");
                requestMessage.Headers.Add("Access-Control-Allow-Origin", $"{pluginUrl}");
                requestMessage.Headers.Add("Access-Control-Allow-Credentials", "true");
                requestMessage.Headers.Add("Accept", "application/json");
                requestMessage.Headers.Add("Origin", "https://divar.ir");
                requestMessage.Method = System.Net.Http.HttpMethod.Post;
                requestMessage.RequestUri = requestUrlAddr;
                requestMessage.Content = content;

                try
                {
                    var responseMessage = await client.SendAsync(requestMessage, System.Threading.CancellationToken.None);
                    var responseContent = await responseMessage.Content.ReadAsStringAsync();
                    var data = Newtonsoft.Json.JsonConvert.DeserializeObject<GetConfigDto>(responseContent);
                    return data.VendorConfigDtos.First(f => f.VendorType_Id == "8CE0BB2C-61BB-4884-9874-39B49D5D4D52").TokenKey;
                }
                catch (Exception)
                {
                }
            }
            return "";
        }

        public static async Task<string> GetDivarAdverPageScript()
        {
            var downloadUrl = GetMobileDownloadUrl();
            for (var i = 0; i < 10; i++)
            {
                try
                {
                    var requestUrlAddr = new Uri(new Uri(downloadUrl), "divarAdverPageMobile.js");
                    using (var client = new System.Net.Http.HttpClient())
                    using (var requestMessage = new System.Net.Http.HttpRequestMessage())
                    {

                        requestMessage.Method = System.Net.Http.HttpMethod.Get;
                        requestMessage.RequestUri = requestUrlAddr;
                        var response = await client.SendAsync(requestMessage, System.Threading.CancellationToken.None);
                        response.EnsureSuccessStatusCode();
                        var content = await response.Content.ReadAsStringAsync();
                        return content;
                    }
                }
                catch
                {
                }
            }
            return "";
        }
        public static async Task<string> GetDivarComponentScript()
        {
            var downloadUrl = GetMobileDownloadUrl();
            for (var i = 0; i < 10; i++)
            {
                try
                {
                    var requestUrlAddr = new Uri(new Uri(downloadUrl), "mainDivar.js");
                    using (var client = new System.Net.Http.HttpClient())
                    using (var requestMessage = new System.Net.Http.HttpRequestMessage())
                    {

                        requestMessage.Method = System.Net.Http.HttpMethod.Get;
                        requestMessage.RequestUri = requestUrlAddr;
                        var response = await client.SendAsync(requestMessage, System.Threading.CancellationToken.None);
                        response.EnsureSuccessStatusCode();
                        var content = await response.Content.ReadAsStringAsync();
                        return content;
                    }
                }
                catch
                {
                }
            }
            return "";
        }

        public static string GetMobileDownloadUrl()
        {
            using (var sr = new StreamReader(MainActivity.mContext.Assets.Open("Configuration.json")))
            {
                using (var reader = new Newtonsoft.Json.JsonTextReader(sr))
                {
                    var obj = Newtonsoft.Json.Linq.JObject.Load(reader);
                    var url = obj.Value<string>("BranetixDownloadAddress");
                    return url;
                }
            }
        }
    }
}
