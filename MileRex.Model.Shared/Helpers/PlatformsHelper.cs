using MileRex.Model.Shared.WinApi;

namespace MileRex.Model.Shared.Helpers
{
    public static class PlatformsHelper
    {
        /// <summary>
        /// Wine's ntdll exports wine_get_version; Windows' does not.
        /// </summary>
        public static bool IsRunningUnderWine()
        {
            IntPtr ntdll = Kernel32.GetModuleHandle("ntdll.dll");
            return ntdll != IntPtr.Zero && Kernel32.GetProcAddress(ntdll, "wine_get_version") != IntPtr.Zero;
        }
    }
}
