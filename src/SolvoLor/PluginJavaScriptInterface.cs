using Android.Content;

namespace SolvoLor
{
    // The page's JS bridge; what the downloaded scripts call on it lives outside this project.
    public class PluginJavaScriptInterface : Java.Lang.Object
    {
        private readonly Context context;

        public PluginJavaScriptInterface(Context context)
        {
            this.context = context;
        }
    }
}
