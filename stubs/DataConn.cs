// Stand-in for the maker's Galrarix.Data framework: the connection string of a package's SQLite file.
// This SQLite build has no encryption: the password is not applied.
using System.IO;

namespace Galrarix.Data
{
    public static class DataConn
    {
        public static string GetSingle(string strDir, string strFile, string strPwd)
        {
            return "Data Source=" + Path.Combine(strDir, strFile);
        }
    }
}
