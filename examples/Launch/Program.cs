// Does the host's part: starts the stand-in plugin server, signs the web app in, launches MainActivity as
// Android's launcher does, then plays the page and the user and prints what came back at each step.
// Arguments: access token, page URL, vendor type id, phone number, one or more melk ids.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Webkit;
using BraneTix.App.MobileApp.Droid;
using SolvoLor;

if (args.Length < 5)
{
    Console.Error.WriteLine("usage: Launch <access token> <page url> <vendor type id> <phone> <melk id>...");
    return 2;
}
var (token, pageUrl, vendorTypeId, phone) = (args[0], args[1], args[2], args[3]);
using var server = new Stubs.PluginServer();

var webAppUrl = Newtonsoft.Json.Linq.JObject.Parse(new StreamReader(Application.Context.Assets.Open("Configuration.json")).ReadToEnd()).Value<string>("WebAppUrl");
CookieManager.Instance.SetCookie(webAppUrl, "access_token=" + token);
Application.Context.StartActivity(new Intent(Application.Context, typeof(MainActivity)).AddFlags(ActivityFlags.NewTask).PutExtra("Url", pageUrl));
var activity = (VendorAdverActivity)Application.Activities.Last();
var webView = VendorAdverActivity.vendorwebview;
Console.WriteLine("Loaded: " + webView.Url);

string Evaluate(string script)
{
    var result = new TaskCompletionSource<string>();
    webView.EvaluateJavascript(script, new JavascriptResult(result.SetResult));
    return result.Task.Result;
}
for (var i = 0; i < 100 && !Evaluate("window.testScriptIsApply()").Contains("ScriptApply"); i++) Thread.Sleep(200);
Console.WriteLine("Scripts: " + Evaluate("window.testScriptIsApply()") + " " + Evaluate("[window.branetixAccessToken, window.divarTokenKey]"));

foreach (var melkId in args.Skip(4))
{
    var request = new WebResourceRequest(new Uri(new Uri(pageUrl), $"branetixGetAdverInfo?melkId={melkId}&vendorTypeId={vendorTypeId}").ToString());
    var response = webView.WebViewClient.ShouldInterceptRequest(webView, request);
    Console.WriteLine($"Adver info {melkId}: " + new StreamReader(response.Data).ReadToEnd());
}

webView.WebViewClient.ShouldOverrideUrlLoading(webView, "tel:" + phone);
var dial = Application.OtherAppIntents.Last();
Console.WriteLine($"Dial: {dial.Action} {dial.Data} {dial.Flags}");

var state = activity.PerformSaveInstanceState();
Console.WriteLine("Rotated, saved: " + string.Join(", ", state.KeySet().Select(key => key + "=" + state.GetString(key))));
return 0;
