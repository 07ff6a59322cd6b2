#pragma warning disable 1591

namespace BraneTix.App.MobileApp.Droid {

	public partial class Resource {

		public partial class Style {

			// aapt resource value: 0x7F040000
			public const int MainTheme = 2130968576;

			static Style() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Style() {
			}
		}
	}
}
#pragma warning restore 1591
