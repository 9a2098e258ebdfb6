// Stand-in for the maker's host program: its comp and pkg folders under the base directory.
using System;
using System.IO;

namespace Galrarix.B
{
    public static class AppUtility
    {
        public static string GetOfflineCompFolder(bool isOffline)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, isOffline ? "Offline" : "Library", "comp");
        }

        public static string GetOfflinePkgFolder(bool isOffline)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, isOffline ? "Offline" : "Library", "pkg");
        }
    }
}
