/*
 * Runs SQL on a database looked up by connection key, with a new connection per call that is
 * disposed before returning; arguments bind by position as $p0, $p1 and so on.
 */
using System.Data;
using System.Linq;
using Galrarix.Data;
using Microsoft.Data.Sqlite;

namespace MdImportDB.DAL
{
    /// <summary>
    /// 数据访问帮助类
    /// </summary>
    public static class DbHelper
    {
        /// <summary>
        /// 查询，参数依次为 $p0、$p1…
        /// </summary>
        public static DataTable Query(string key, string sql, params object[] args)
        {
            using (SqliteConnection con = ConnectionManager.Open(key))
            {
                DataTable dt = new DataTable();
                // Load reads the whole result into the table, so the rows stay usable after the
                // connection is disposed.
                dt.Load(Command(con, sql, args).ExecuteReader());
                return dt;
            }
        }

        /// <summary>
        /// 写入一行，替换同键的行
        /// </summary>
        public static void Save(string key, string table, DataRow row)
        {
            string[] cols = row.Table.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray();
            // For table CoInfo with columns Id, ParentId, Name this gives INSERT OR REPLACE INTO
            // CoInfo (Id,ParentId,Name) VALUES ($p0,$p1,$p2), and ItemArray supplies the values in
            // that same column order.
            string sql = string.Format("INSERT OR REPLACE INTO {0} ({1}) VALUES ({2})", table,
                string.Join(",", cols), string.Join(",", cols.Select((c, i) => "$p" + i)));
            using (SqliteConnection con = ConnectionManager.Open(key))
            {
                Command(con, sql, row.ItemArray).ExecuteNonQuery();
            }
        }

        private static SqliteCommand Command(SqliteConnection con, string sql, object[] args)
        {
            SqliteCommand cmd = con.CreateCommand();
            cmd.CommandText = sql;
            for (int i = 0; i < args.Length; i++)
            {
                cmd.Parameters.AddWithValue("$p" + i, args[i]);
            }
            return cmd;
        }
    }
}
