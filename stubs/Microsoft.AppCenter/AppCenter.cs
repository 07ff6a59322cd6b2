// Stand-in for the AppCenter SDK: only the three namespaces that the app's using lines name.
namespace Microsoft.AppCenter
{
    public static class AppCenter { }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics { }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes { }
}
