// Stand-in for the plugin server and its script download folder, on loopback at the addresses that the app's
// Assets/Configuration.json names. It answers from data.json for the ids in each request: 401 without its
// access token (Bearer header or access_token cookie), 404 for an unknown melk id or path.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public sealed class PluginServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly JObject data = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));

        public PluginServer()
        {
            var config = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Assets", "Configuration.json")));
            listener.Prefixes.Add(config.Value<string>("PluginUrl"));
            listener.Prefixes.Add(config.Value<string>("BranetixDownloadAddress"));
            listener.Start();
            Task.Run(Serve);
        }

        public void Dispose() => listener.Close();

        async Task Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception) when (!listener.IsListening)
                {
                    return;
                }
                _ = Task.Run(() => Answer(context));
            }
        }

        void Answer(HttpListenerContext context)
        {
            var (status, body) = Route(context.Request);
            var bytes = Encoding.UTF8.GetBytes(body is JToken json ? json.ToString(Newtonsoft.Json.Formatting.None) : body as string ?? "");
            context.Response.StatusCode = status;
            context.Response.ContentType = context.Request.HttpMethod == "GET" ? "application/javascript" : "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        (int, object) Route(HttpListenerRequest request)
        {
            var name = request.Url.Segments.Last();
            if (request.HttpMethod == "GET")
            {
                var script = Path.Combine(AppContext.BaseDirectory, "download", name);
                return File.Exists(script) ? (200, File.ReadAllText(script)) : (404, null);
            }

            var token = request.Headers["Authorization"]?.Replace("Bearer ", "") ?? request.Cookies["access_token"]?.Value;
            if (token != data.Value<string>("AccessToken")) return (401, null);

            var body = new StreamReader(request.InputStream).ReadToEnd();
            var param = body.Length == 0 ? new JObject() : JObject.Parse(body);
            var adverts = data["Adverts"].Children<JObject>().ToList();
            var folders = data["Folders"].Children<JObject>().ToList();
            if (name == "GetConfig")
                return (200, new JObject
                {
                    ["DownloadLink"] = data["DownloadLink"],
                    ["VendorConfigDtos"] = data["VendorConfigs"][param.Value<string>("Version") ?? ""] ?? new JArray(),
                    ["RealtorMobileNo"] = data["RealtorMobileNo"],
                    ["RealtorName"] = data["RealtorName"]
                });
            if (name == "GetRealtorFolders")
                return (200, new JArray(folders.Select(f => new JObject { ["Id"] = f["Id"], ["Name"] = f["Name"], ["ItemCount"] = f["MelkIds"].Count() })));

            var melkId = param.Value<string>("VendorAdverId") ?? param.Value<string>("MelkId");
            var advert = adverts.FirstOrDefault(a => a.Value<string>("MelkId") == melkId);
            if (advert == null) return (404, null);
            var radarCode = advert["RadarCode"];
            var samePhone = adverts.Where(a => a.Value<string>("EnglishPhone") == advert.Value<string>("EnglishPhone")).ToList();
            switch (name)
            {
                case "GetAdverPhone":
                    return (200, new JObject { ["RadarCode"] = radarCode, ["Phone"] = advert["Phone"], ["EnglishPhone"] = advert["EnglishPhone"], ["PluginAdverCount"] = samePhone.Count });
                case "GetRelatedCustomerCountForAdver":
                    return (200, new JObject
                    {
                        ["RadarCode"] = radarCode,
                        ["Count"] = data["Customers"].Count(c => c["MelkIds"].Values<string>().Contains(melkId)),
                        ["Url"] = new Uri(request.Url, "/customers?radarCode=" + radarCode).ToString()
                    });
                case "GetOwnerOtherAdversCountInAllVendors":
                    return (200, new JObject
                    {
                        ["PhoneOwnerStatsDtos"] = new JArray(samePhone.Where(a => a != advert)
                            .GroupBy(a => a.Value<string>("VendorTypeId"))
                            .Select(g => new JObject { ["VendorTypeId"] = g.Key, ["AdverCount"] = g.Count() }))
                    });
                case "GetRelatedAdverCountForAdverAsync":
                    return (200, new JObject { ["RadarCode"] = radarCode, ["Count"] = adverts.Count(a => a != advert && a.Value<string>("District") == advert.Value<string>("District")) });
                case "GetRealtorEstateMarkerFolderItem":
                    return (200, new JArray(folders.Where(f => f["MelkIds"].Values<string>().Contains(melkId))
                        .Select(f => new JObject { ["FolderId"] = f["Id"], ["MelkId"] = melkId, ["VendorTypeId"] = param["VendorTypeId"] })));
                default:
                    return (404, null);
            }
        }
    }
}
