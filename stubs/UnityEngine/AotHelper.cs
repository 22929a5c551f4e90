// Stand-in for Newtonsoft.Json.Utilities.AotHelper, which Unity's build of Json.NET has and the
// served package does not. Nothing is stripped here, so it does nothing.
namespace Newtonsoft.Json.Utilities
{
    public static class AotHelper
    {
        public static void EnsureType<T>() where T : new()
        {
        }
    }
}
