using System.IO;
using System.Linq;

using Android.Webkit;

namespace BraneTix.App.MobileApp.Droid
{
    public static class CookieService
    {
        // The signed-in web app's access_token cookie; null when there is none.
        public static string GetMlkCookie()
        {
            using (var sr = new StreamReader(MainActivity.mContext.Assets.Open("Configuration.json")))
            {
                var webAppUrl = Newtonsoft.Json.Linq.JObject.Parse(sr.ReadToEnd()).Value<string>("WebAppUrl");
                var cookies = CookieManager.Instance.GetCookie(webAppUrl);
                return cookies?.Split(';')
                    .Select(cookie => cookie.Trim().Split('=', 2))
                    .FirstOrDefault(pair => pair[0] == "access_token")?[1];
            }
        }
    }
}
