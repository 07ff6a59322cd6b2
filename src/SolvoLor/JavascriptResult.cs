using System;

using Android.Webkit;

namespace SolvoLor
{
    // Hands the evaluated script's value, as JSON text, to the delegate it was made with.
    public class JavascriptResult : Java.Lang.Object, IValueCallback
    {
        private readonly Action<string> onResult;

        public JavascriptResult(Action<string> onResult)
        {
            this.onResult = onResult;
        }

        public void OnReceiveValue(Java.Lang.Object value)
        {
            onResult(value?.ToString());
        }
    }
}
