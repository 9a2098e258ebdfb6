// Stand-in for the maker's Galrarix.Data framework: named connection strings, opened as SQLite
// connections through Microsoft.Data.Sqlite.
using System.Collections.Generic;
using Microsoft.Data.Sqlite;

namespace Galrarix.Data
{
    public static class ConnectionManager
    {
        private static Dictionary<string, string> connections = new Dictionary<string, string>();

        public static void Add(string key, string con)
        {
            connections[key] = con;
        }

        /// <summary>
        /// 移除连接，并关闭池中该库的连接（同一路径的新库不再读到旧文件）
        /// </summary>
        public static void Delete(string key)
        {
            if (connections.ContainsKey(key))
            {
                SqliteConnection.ClearPool(new SqliteConnection(connections[key]));
                connections.Remove(key);
            }
        }

        public static SqliteConnection Open(string key)
        {
            SqliteConnection con = new SqliteConnection(connections[key]);
            con.Open();
            return con;
        }
    }
}
