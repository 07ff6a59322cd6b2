using System.IO;
using System;
using System.Text;
using System.Net.Http;
using Android.Content;
using Android.Webkit;
using Android.Content.Res;
using Android.Util;
using Newtonsoft.Json;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;
using BraneTix.App.MobileApp.Droid;

namespace SolvoLor
{
    public class VendorConfigDto
    {
        public string VendorType_Id { get; set; }

        public string TokenKey { get; set; }
    }

    public class GetConfigDto
    {
        public string DownloadLink { get; set; }

        public List<VendorConfigDto> VendorConfigDtos { get; set; }

        public string RealtorMobileNo { get; set; }
        public string RealtorName { get; set; }
    }


    public class VendorWebViewClient : WebViewClient
    {
        public static WebView vendorwebview;
        public static AssetManager Assets { get; set; }

        string content;
        string mainDivarContent;
        private string plugingVersion;
        private string _pluginUrl;
        public override WebResourceResponse ShouldInterceptRequest(WebView view, IWebResourceRequest request)
        {
            if (request.Url.ToString().Contains("branetixGetAdverInfo"))
            {
                var reqParams = request.Url.Query.Split("&");
                var melkId = reqParams[0].Split("=")[1];
                var vendorTypeId = reqParams[1].Split("=")[1];

                var contentS = GetAdverInfo(melkId, vendorTypeId);
                var outputs = new MemoryStream(Encoding.UTF8.GetBytes(contentS));
                WebResourceResponse response = new WebResourceResponse("application/json", "UTF-8", outputs);
                return response;
            }

            return base.ShouldInterceptRequest(view, request);
        }

        public string GetAdverInfo(string melkId, string vendorTypeId)
        {
            var adverInfo = GetAdverInfoAsync(melkId, vendorTypeId).GetAwaiter().GetResult();
            return JsonConvert.SerializeObject(adverInfo);
        }

        private class AdverInfo
        {
            public string AdverPhone { get; set; }
            public string RelatedAdverCount { get; set; }
            public string AdverOtherVendorData { get; set; }
            public string RealatedCustomerForAdver { get; set; }
            public string RealtorEstateMarkerFolderItem { get; set; }
            public string Folders { get; set; }
        }

        public string PluginUrl
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_pluginUrl))
                {
                    _pluginUrl = GetPluginUrl();
                }
                return _pluginUrl;
            }
        }

        private async Task<string> GetRealtorFolders()
        {
            var requestUrlAddr = new Uri(new Uri(PluginUrl), "odata/BrowserPlugin/RealtorFolder/GetRealtorFolders");

            using (var client = new System.Net.Http.HttpClient())
            using (var requestMessage = new System.Net.Http.HttpRequestMessage())
            {
                requestMessage.Headers.Add("Authorization", $"Bearer {CookieService.GetMlkCookie()}");
                requestMessage.Headers.Add("Access-Control-Allow-Origin", $"{PluginUrl}");
                requestMessage.Headers.Add("Access-Control-Allow-Credentials", "true");
                requestMessage.Headers.Add("Accept", "application/json");
                requestMessage.Headers.Add("Origin", "https://divar.ir");
                requestMessage.Method = System.Net.Http.HttpMethod.Post;
                requestMessage.RequestUri = requestUrlAddr;

                try
                {
                    var responseMessage = await client.SendAsync(requestMessage, System.Threading.CancellationToken.None);
                    responseMessage.EnsureSuccessStatusCode();
                    var responseContent = await responseMessage.Content.ReadAsStringAsync();
                    return responseContent;
                }
                catch (Exception)
                {
                    return "[]";
                }
            }
        }

        private async Task<string> GetRealtorEstateMarkerFolderItem(string melkId, string vendorTypeId)
        {
            var requestUrlAddr = new Uri(new Uri(PluginUrl), "odata/BrowserPlugin/RealtorFolder/GetRealtorEstateMarkerFolderItem");
            var reqDto = new GetRealtorEstateMarkerFolderItemParamContainer
            {
                MelkId = melkId,
                VendorTypeId = Guid.Parse(vendorTypeId)
            };

            var s = JsonConvert.SerializeObject(reqDto);
            var content = new StringContent(s, Encoding.UTF8, "application/json");

            using (var client = new System.Net.Http.HttpClient())
            using (var requestMessage = new System.Net.Http.HttpRequestMessage())
            {
                requestMessage.Headers.Add("Authorization", $"Bearer {CookieService.GetMlkCookie()}");
                requestMessage.Headers.Add("Access-Control-Allow-Origin", $"{PluginUrl}");
                requestMessage.Headers.Add("Access-Control-Allow-Credentials", "true");
                requestMessage.Headers.Add("Accept", "application/json");
                requestMessage.Headers.Add("Origin", "https://divar.ir");
                requestMessage.Method = System.Net.Http.HttpMethod.Post;
                requestMessage.RequestUri = requestUrlAddr;
                requestMessage.Content = content;

                try
                {
                    var responseMessage = await client.SendAsync(requestMessage, System.Threading.CancellationToken.None);
                    responseMessage.EnsureSuccessStatusCode();
                    var responseContent = await responseMessage.Content.ReadAsStringAsync();
                    return responseContent;
                }
                catch (Exception)
                {
                    return "[]";
                }
            }
        }

        private async Task<AdverInfo> GetAdverInfoAsync(string melkId, string vendorTypeId)
        {
            var branetixToken = CookieService.GetMlkCookie();
            var pluginUrl = GetPluginUrl();
            var adverPhoneTask = GetPhoneInfoAsync(melkId, branetixToken, pluginUrl);
            var realatedCustomerForAdverTask = GetRelatedCustomerCountForAdverAsync(melkId, branetixToken, pluginUrl);
            var adverOtherVendorDataTask = GetOwnerOtherAdversCountInAllVendorsAsync(melkId, branetixToken, pluginUrl);
            var relatedAdverCounTask = GetRelatedAdverCountForAdverAsync(melkId, branetixToken, pluginUrl);
            var realtorEstateMarkerFolderItemTask = GetRealtorEstateMarkerFolderItem(melkId, vendorTypeId);
            var realtorFoldersTask = GetRealtorFolders();


            await Task.WhenAll(adverPhoneTask,
                realatedCustomerForAdverTask,
                adverOtherVendorDataTask,
                relatedAdverCounTask,
                realtorEstateMarkerFolderItemTask,
                realtorFoldersTask);

            var adverPhone = await adverPhoneTask;
            var realatedCustomerForAdver = await realatedCustomerForAdverTask;
            var adverOtherVendorData = await adverOtherVendorDataTask;
            var relatedAdverCount = await relatedAdverCounTask;
            var realtorEstateMarkerFolderItem = await realtorEstateMarkerFolderItemTask;
            var folders = await realtorFoldersTask;
            return new AdverInfo
            {
                AdverPhone = adverPhone,
                RealatedCustomerForAdver = realatedCustomerForAdver,
                AdverOtherVendorData = adverOtherVendorData,
                RelatedAdverCount = relatedAdverCount,
                RealtorEstateMarkerFolderItem = realtorEstateMarkerFolderItem,
                Folders = folders
            };

        }

        private async Task<string> GetPhoneInfoAsync(string melkId, string branetixToken, string pluginUrl)
        {
            try
            {
                var requestUrlAddr = new Uri(new Uri(pluginUrl), "odata/BrowserPlugin/VendorLogin/GetAdverPhone");
                var cookie = $"access_token={branetixToken}; token_type=Bearer;";
                var adverParam = new GetAdverParamContainer
                {
                    VendorAdverId = melkId
                };

                using (var client = new System.Net.Http.HttpClient())
                {
                    var s = JsonConvert.SerializeObject(adverParam);
                    var content = new StringContent(s, Encoding.UTF8, "application/json");

                    client.DefaultRequestHeaders.Add("Cookie", cookie);
                    client.DefaultRequestHeaders.Add("Accept-Encoding", "gzip, deflate, br");
                    var responseMessage = await client.PostAsync(requestUrlAddr, content);
                    responseMessage.EnsureSuccessStatusCode();
                    var responseContent = await responseMessage.Content.ReadAsStringAsync();
                    return responseContent;
                }
            }
            catch (Exception)
            {
                return "{}";
            }
        }

        private async Task<string> GetRelatedCustomerCountForAdverAsync(string melkId, string branetixToken, string pluginUrl)
        {
            try
            {
                var requestUrlAddr = new Uri(new Uri(pluginUrl), "odata/BrowserPlugin/VendorLogin/GetRelatedCustomerCountForAdver");
                var cookie = $"access_token={branetixToken}; token_type=Bearer;";
                var adverParam = new GetAdverParamContainer
                {
                    VendorAdverId = melkId
                };


                using (var client = new System.Net.Http.HttpClient())
                {
                    var s = JsonConvert.SerializeObject(adverParam);
                    var content = new StringContent(s, Encoding.UTF8, "application/json");

                    client.DefaultRequestHeaders.Add("Cookie", cookie);
                    client.DefaultRequestHeaders.Add("Accept-Encoding", "gzip, deflate, br");
                    var responseMessage = await client.PostAsync(requestUrlAddr, content);
                    responseMessage.EnsureSuccessStatusCode();
                    var responseContent = await responseMessage.Content.ReadAsStringAsync();
                    return responseContent;
                }
            }
            catch (Exception)
            {
                return "{}";
            }
        }

        private async Task<string> GetOwnerOtherAdversCountInAllVendorsAsync(string melkId, string branetixToken, string pluginUrl)
        {
            try
            {
                var requestUrlAddr = new Uri(new Uri(pluginUrl), "odata/BrowserPlugin/VendorLogin/GetOwnerOtherAdversCountInAllVendors");
                var cookie = $"access_token={branetixToken}; token_type=Bearer;";
                var adverParam = new GetAdverParamContainer
                {
                    VendorAdverId = melkId
                };


                using (var client = new System.Net.Http.HttpClient())
                {
                    var s = JsonConvert.SerializeObject(adverParam);
                    var content = new StringContent(s, Encoding.UTF8, "application/json");

                    client.DefaultRequestHeaders.Add("Cookie", cookie);
                    client.DefaultRequestHeaders.Add("Accept-Encoding", "gzip, deflate, br");


                    var responseMessage = await client.PostAsync(requestUrlAddr, content);
                    responseMessage.EnsureSuccessStatusCode();
                    var responseContent = await responseMessage.Content.ReadAsStringAsync();
                    var fromJson = JsonConvert.DeserializeObject<PhoneOwnerOtherVendorsDto>(responseContent);
                    return JsonConvert.SerializeObject(fromJson.PhoneOwnerStatsDtos, Formatting.Indented);
                }
            }
            catch (Exception)
            {
                return "[]";
            }
        }

        private async Task<string> GetRelatedAdverCountForAdverAsync(string melkId, string branetixToken, string pluginUrl)
        {
            try
            {
                var requestUrlAddr = new Uri(new Uri(pluginUrl), "odata/BrowserPlugin/VendorLogin/GetRelatedAdverCountForAdverAsync");
                var cookie = $"access_token={branetixToken}; token_type=Bearer;";
                var adverParam = new GetRelatedAdverCountParamContainer
                {
                    MelkId = melkId
                };

                using (var client = new System.Net.Http.HttpClient())
                {
                    var s = JsonConvert.SerializeObject(adverParam);
                    var content = new StringContent(s, Encoding.UTF8, "application/json");

                    client.DefaultRequestHeaders.Add("Cookie", cookie);
                    client.DefaultRequestHeaders.Add("Accept-Encoding", "gzip, deflate, br");
                    var responseMessage = await client.PostAsync(requestUrlAddr, content);
                    responseMessage.EnsureSuccessStatusCode();
                    var responseContent = await responseMessage.Content.ReadAsStringAsync();
                    return responseContent;
                }
            }
            catch (Exception)
            {
                return "{}";
            }
        }

        private string GetPluginUrl()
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

        public override bool ShouldOverrideUrlLoading(WebView view, string url)
        {
            if (url.StartsWith("tel:", StringComparison.OrdinalIgnoreCase))
            {
                view.StopLoading();
                Android.Net.Uri uri = Android.Net.Uri.Parse(url);
                Intent intent = new Intent(Intent.ActionDial, uri);
                intent.AddFlags(ActivityFlags.NewTask);
                Android.App.Application.Context.StartActivity(intent);
                return false;
            }

            return base.ShouldOverrideUrlLoading(view, url);
        }
    }
    public class GetConfigParamContainer
    {
        public string Version { get; set; }
    }
    public class GetAdverParamContainer
    {
        public string VendorAdverId { get; set; }
        public Guid? PluginId { get; set; }
    }

    public class GetRealtorEstateMarkerFolderItemParamContainer
    {
        public string MelkId { get; set; }
        public Guid VendorTypeId { get; set; }
    }

    public class AddRealtorFolderItemParamContainer
    {
        public Guid? FolderId { get; set; }
        public string MelkId { get; set; }
        public Guid VendorTypeId { get; set; }
    }

    public class GetRelatedAdverCountParamContainer
    {
        public string MelkId { get; set; }
    }

    public class GetAdverPhoneDto
    {
        public string RadarCode { get; set; }

        public string Phone { get; set; }

        public string EnglishPhone { get; set; }

        public PluginAdverSource PluginAdverSource { get; set; }

        public int PluginAdverCount { get; set; }
    }

    public enum PluginAdverSource
    {
    }

    public class PhoneOwnerOtherVendorsDto
    {
        public List<JObject> PhoneOwnerStatsDtos { get; set; }
    }

    public class GetRelatedCustomerCountForAdverDto
    {
        public string RadarCode { get; set; }

        public int Count { get; set; }

        public string Url { get; set; }
    }
}
