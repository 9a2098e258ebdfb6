/*
 * Runs MdPartSlibrary.sql on the library file given second, then imports the package given first
 * through Port.ExectImport, printing each progress report; an exception prints its message and
 * returns 1.
 */
using System;
using System.IO;
using ImportFactory;
using Microsoft.Data.Sqlite;

// 用法：ImportExample <package.zip> <library.db>
string con = "Data Source=" + args[1];
using (SqliteConnection c = new SqliteConnection(con))
{
    c.Open();
    SqliteCommand cmd = c.CreateCommand();
    cmd.CommandText = File.ReadAllText(AppContext.BaseDirectory + "MdPartSlibrary.sql");
    cmd.ExecuteNonQuery();
}
Port.ImportProcessEvent += (message, process) => Console.WriteLine(process + "% " + message);
try
{
    Port.ExectImport(args[0], con);
}
catch (Exception e)
{
    Console.WriteLine(e.Message);
    return 1;
}
return 0;
