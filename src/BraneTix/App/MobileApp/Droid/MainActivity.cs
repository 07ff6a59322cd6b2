using Android.App;
using Android.Content;
using Android.OS;

using SolvoLor;

namespace BraneTix.App.MobileApp.Droid
{
    [Activity(MainLauncher = true)]
    public class MainActivity : Activity
    {
        public static Context mContext;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            mContext = this;

            var intent = new Intent(this, typeof(VendorAdverActivity));
            if (Intent.Extras != null)
            {
                intent.PutExtras(Intent.Extras);
            }
            StartActivity(intent);
        }
    }
}
