using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Webkit;
using BraneTix.App.MobileApp.Droid;
using Newtonsoft.Json.Linq;
using SolvoLor;
using Xunit;

// One class: the activity's statics and the host's records are shared, so the tests run one at a time,
// each launching afresh and waiting until its scripts are applied.
public class AppTests : IClassFixture<Stubs.PluginServer>
{
    const string Token = "demo-access-token";
    const string DivarVendorTypeId = "8CE0BB2C-61BB-4884-9874-39B49D5D4D52";
    static readonly JObject Config = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Assets", "Configuration.json")));

    static VendorAdverActivity Launch(string token, params (string Key, string Value)[] extras)
    {
        VendorAdverActivity.divarAdverPageContent = VendorAdverActivity.divarComponentContent = VendorAdverActivity.divarVendorsConfig = string.Empty;
        CookieManager.Instance.SetCookie(Config.Value<string>("WebAppUrl"), "access_token=" + token);
        var intent = new Intent(Application.Context, typeof(MainActivity)).AddFlags(ActivityFlags.NewTask);
        foreach (var (key, value) in extras) intent.PutExtra(key, value);
        Application.Context.StartActivity(intent);
        for (var i = 0; i < 100 && !Evaluate("window.testScriptIsApply()").Contains("ScriptApply"); i++) Thread.Sleep(100);
        return (VendorAdverActivity)Application.Activities.Last();
    }

    static string Evaluate(string script)
    {
        var result = new TaskCompletionSource<string>();
        VendorAdverActivity.vendorwebview.EvaluateJavascript(script, new JavascriptResult(result.SetResult));
        return result.Task.Result;
    }

    static JObject AdverInfo(string melkId)
    {
        var view = VendorAdverActivity.vendorwebview;
        var request = new WebResourceRequest($"http://127.0.0.1:5180/v/branetixGetAdverInfo?melkId={melkId}&vendorTypeId={DivarVendorTypeId}");
        return JObject.Parse(new StreamReader(view.WebViewClient.ShouldInterceptRequest(view, request).Data).ReadToEnd());
    }

    [Fact]
    public void Launch_opens_the_vendor_page_with_the_extras()
    {
        var activity = Launch(Token, ("Url", "http://127.0.0.1:5180/v/AbC123"), ("VendorId", "divar"), ("access_token", "t"), ("adverId", "AbC123"));

        Assert.IsType<MainActivity>(MainActivity.mContext);
        Assert.Equal(("divar", "t", "AbC123"), (activity.vendorId, activity.branetixToken, activity.adverId));
        Assert.Equal("http://127.0.0.1:5180/v/AbC123", VendorAdverActivity.vendorwebview.Url);
        Assert.IsType<VendorWebViewClient>(VendorAdverActivity.vendorwebview.WebViewClient);
    }

    [Fact]
    public void Launch_without_Url_extra_loads_the_web_app()
    {
        Launch(Token);

        Assert.Equal(Config.Value<string>("WebAppUrl"), VendorAdverActivity.vendorwebview.Url);
    }

    [Fact]
    public void Scripts_are_applied_with_the_token_and_Divar_token_key()
    {
        Launch(Token);

        Assert.Equal("\"ScriptApply\"", Evaluate("window.testScriptIsApply()"));
        Assert.Equal($"[\"{Token}\",\"divar-token-key-2.1\"]", Evaluate("[window.branetixAccessToken, window.divarTokenKey]"));
    }

    [Fact]
    public async Task Divar_token_key_is_empty_without_a_Divar_config_or_when_the_token_is_refused()
    {
        Assert.Equal("", await VendorAdverActivity.GetDivarVendorsConfig(Config.Value<string>("PluginUrl"), "1.0.0"));

        Launch("wrong-token");

        Assert.Equal("[\"wrong-token\",\"\"]", Evaluate("[window.branetixAccessToken, window.divarTokenKey]"));
    }

    [Fact]
    public void Adver_info_answers_from_the_six_server_calls()
    {
        Launch(Token);

        var info = AdverInfo("AbC123");

        Assert.Equal("09121234567", (string)JObject.Parse((string)info["AdverPhone"])["EnglishPhone"]);
        Assert.Equal(2, (int)JObject.Parse((string)info["RealatedCustomerForAdver"])["Count"]);
        Assert.Equal(2, JArray.Parse((string)info["AdverOtherVendorData"]).Count);
        Assert.Equal(2, (int)JObject.Parse((string)info["RelatedAdverCount"])["Count"]);
        Assert.Equal(2, JArray.Parse((string)info["RealtorEstateMarkerFolderItem"]).Count);
        Assert.Equal(2, JArray.Parse((string)info["Folders"]).Count);
    }

    [Fact]
    public void Adver_info_parts_fall_back_when_their_calls_fail()
    {
        Launch(Token);
        var unknownMelk = AdverInfo("NoSuchMelk");
        Launch("wrong-token");
        var refused = AdverInfo("AbC123");

        var fallbacks = new JObject
        {
            ["AdverPhone"] = "{}", ["RelatedAdverCount"] = "{}", ["AdverOtherVendorData"] = "[]",
            ["RealatedCustomerForAdver"] = "{}", ["RealtorEstateMarkerFolderItem"] = "[]", ["Folders"] = "[]"
        };
        Assert.Equal(fallbacks.ToString(), refused.ToString());
        fallbacks["Folders"] = unknownMelk["Folders"];
        Assert.Equal(2, JArray.Parse((string)unknownMelk["Folders"]).Count);
        Assert.Equal(fallbacks.ToString(), unknownMelk.ToString());
    }

    [Fact]
    public void Other_requests_are_left_to_the_base_client()
    {
        Launch(Token);
        var view = VendorAdverActivity.vendorwebview;

        Assert.Null(view.WebViewClient.ShouldInterceptRequest(view, new WebResourceRequest("http://127.0.0.1:5180/v/AbC123?melkId=AbC123&vendorTypeId=x")));
    }

    [Fact]
    public void Tel_link_starts_the_dialer()
    {
        Launch(Token);
        var view = VendorAdverActivity.vendorwebview;

        view.WebViewClient.ShouldOverrideUrlLoading(view, "tel:09121234567");

        var dial = Application.OtherAppIntents.Last();
        Assert.Equal((Intent.ActionDial, "tel:09121234567", ActivityFlags.NewTask), (dial.Action, dial.Data.ToString(), dial.Flags));
    }

    [Fact]
    public void Other_links_are_left_to_the_base_client_and_dial_nothing()
    {
        Launch(Token);
        var view = VendorAdverActivity.vendorwebview;
        var intents = Application.OtherAppIntents.Count;

        Assert.False(view.WebViewClient.ShouldOverrideUrlLoading(view, "http://127.0.0.1:5180/v/QwE456"));
        Assert.Equal(intents, Application.OtherAppIntents.Count);
    }

    [Fact]
    public void Rotation_saves_the_WebView_state()
    {
        var activity = Launch(Token, ("Url", "http://127.0.0.1:5180/v/QwE456"));

        var state = activity.PerformSaveInstanceState();

        Assert.Equal("http://127.0.0.1:5180/v/QwE456", state.GetString("url"));
    }
}
