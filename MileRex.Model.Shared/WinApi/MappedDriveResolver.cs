using System.Runtime.InteropServices;
using System.Text;

namespace MileRex.Model.Shared.WinApi
{
    public static class MappedDriveResolver
    {
        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetGetConnection(string localName, StringBuilder remoteName, ref int length);

        /// <summary>
        /// Turns a path on a mapped drive into its UNC form: "Z:\dist" gives "\\server\share\dist".
        /// A path whose drive is not mapped is returned as it is.
        /// </summary>
        public static string ResolveToUNC(string path)
        {
            var remoteName = new StringBuilder(1024);
            int length = remoteName.Capacity;
            return WNetGetConnection(path[..2], remoteName, ref length) == 0 ? remoteName + path[2..] : path;
        }
    }
}
