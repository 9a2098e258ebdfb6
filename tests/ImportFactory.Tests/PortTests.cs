/*
 * Builds package zips and library databases in temporary places, runs the import with progress
 * recorded, and checks the copied rows, copied files, final progress and the refusal of bad
 * packages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using ImportFactory;
using Microsoft.Data.Sqlite;
using Xunit;

public class PortTests
{
    static readonly string Base = AppContext.BaseDirectory;

    /// <summary>
    /// Seed data: CoInfo, PkgClass and PkgInfo each hold a row under parent 0 and a child under it,
    /// P1 is in class 1 and P2 in class 2, and PkgInfo's Version starts as NULL so stamping can be
    /// checked.
    /// </summary>
    const string Rows = @"INSERT INTO CoInfo VALUES (1, 0, 'co'), (2, 1, 'sub');
INSERT INTO PkgClass VALUES (1, 0, 'cls'), (2, 1, 'subcls');
INSERT INTO PkgClassExt VALUES (1, 1, 'ext');
INSERT INTO Product VALUES ('P1', 1, 'theirs'), ('P2', 2, 'p2');
INSERT INTO ProductPro VALUES ('P1', 'w', '10');
INSERT INTO ProductStu VALUES ('P2', 1);
INSERT INTO PkgInfo VALUES (1, 0, 'P1', 'pk', NULL), (2, 1, 'P2', 'sub', NULL);
INSERT INTO PkgInfoPicture VALUES (1, 'a.png');";

    // 在库文件上执行建表语句和给出的语句，返回连接字符串
    static string Db(string file, string sql)
    {
        // With pooling off, the file is closed when the connection is disposed.
        string con = "Data Source=" + file + ";Pooling=False";
        using (SqliteConnection c = new SqliteConnection(con))
        {
            c.Open();
            SqliteCommand cmd = c.CreateCommand();
            // The schema script and the extra statements run as one command text.
            cmd.CommandText = File.ReadAllText(Base + "MdPartSlibrary.sql") + sql;
            cmd.ExecuteNonQuery();
        }
        return con;
    }

    static long Count(string con, string sql)
    {
        using (SqliteConnection c = new SqliteConnection(con))
        {
            c.Open();
            SqliteCommand cmd = c.CreateCommand();
            cmd.CommandText = sql;
            // SQLite returns count(*) as a 64-bit integer, hence the cast to long.
            return (long)cmd.ExecuteScalar();
        }
    }

    // 打包目录：每个名字是一个文件，.db 文件装入示例数据
    static string Zip(string version, params string[] names)
    {
        string dir = Directory.CreateTempSubdirectory().FullName;
        foreach (string name in names)
        {
            // Creates parent folders for nested names such as pkg/1/2/mx/n.dat.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(dir, name)));
            if (name.EndsWith(".db"))
            {
                Db(Path.Combine(dir, name), Rows);
            }
            else
            {
                File.WriteAllText(Path.Combine(dir, name), name);
            }
        }
        if (version != null)
        {
            // version.txt is written only when a version is given; without it the first test
            // imports the package as version one.
            File.WriteAllText(Path.Combine(dir, "version.txt"), version + "\n");
        }
        // The zip sits beside the folder, named after it, and includes subfolders.
        new FastZip().CreateZip(dir + ".zip", dir, true, null);
        return dir + ".zip";
    }

    static string Package(string version)
    {
        return Zip(version, "OBJ1.db", "comp/c.txt", "pkg/1/mx/m.dat", "pkg/1/2/mx/n.dat");
    }

    static string Library(string sql)
    {
        // GetTempFileName creates an empty file, which SQLite opens as a new database.
        return Db(Path.GetTempFileName(), sql);
    }

    static List<int> Import(string zip, string con, int version)
    {
        List<int> progress = new List<int>();
        MdImportDB.ImportProecessEventHandle handle = (message, process) => progress.Add(process);
        // The event is static, so the handler is removed in finally to keep later imports from
        // reporting into this list, even when the import throws.
        Port.ImportProcessEvent += handle;
        try
        {
            Port.ExectImport(zip, con, version);
        }
        finally
        {
            Port.ImportProcessEvent -= handle;
        }
        return progress;
    }

    [Fact]
    public void VersionOnePackageImportsRowsAndFiles()
    {
        // Clears earlier imports' files so the file checks below see only this import.
        if (Directory.Exists(Base + "Library"))
        {
            Directory.Delete(Base + "Library", true);
        }
        // The library already holds P1 as 'mine'; the checks expect it kept and only P2 added.
        string con = Library("INSERT INTO Product VALUES ('P1', 1, 'mine');");

        List<int> progress = Import(Package(null), con, 7);

        Assert.Equal(2, Count(con, "SELECT count(*) FROM CoInfo"));
        Assert.Equal(2, Count(con, "SELECT count(*) FROM PkgClass"));
        Assert.Equal(1, Count(con, "SELECT count(*) FROM PkgClassExt"));
        Assert.Equal(1, Count(con, "SELECT count(*) FROM Product WHERE Id = 'P1' AND Name = 'mine'"));
        Assert.Equal(1, Count(con, "SELECT count(*) FROM Product WHERE Id = 'P2'"));
        Assert.Equal(1, Count(con, "SELECT count(*) FROM ProductPro"));
        Assert.Equal(1, Count(con, "SELECT count(*) FROM ProductStu"));
        // Both PkgInfo rows must carry the version passed to Import.
        Assert.Equal(2, Count(con, "SELECT count(*) FROM PkgInfo WHERE Version = 7"));
        Assert.Equal(1, Count(con, "SELECT count(*) FROM PkgInfoPicture"));
        Assert.True(File.Exists(Base + "Library/comp/c.txt"));
        Assert.True(File.Exists(Base + "Library/pkg/1/mx/p1.dat"));
        Assert.True(File.Exists(Base + "Library/pkg/1/2/mx/p2.dat"));
        Assert.Equal(100, progress[progress.Count - 1]);
        Assert.False(Directory.Exists(Base + "OldPath"));
    }

    [Fact]
    public void PackageWithoutPkgOrWithTwoDbsIsRefused()
    {
        string con = Library("");
        // One package lacks a pkg folder, the other holds two .db files; each must be refused
        // before any row reaches the library.
        foreach (string zip in new[] { Zip(null, "OBJ1.db", "comp/c.txt"), Zip(null, "A.db", "B.db", "pkg/1/mx/m.dat") })
        {
            Exception e = Assert.Throws<Exception>(() => Port.ExectImport(zip, con));
            Assert.StartsWith("压缩包格式有误", e.Message);
            Assert.False(Directory.Exists(Base + "OldPath"));
        }
        Assert.Equal(0, Count(con, "SELECT count(*) FROM CoInfo"));
    }

    [Fact]
    public void VersionTwoPackageImportsThroughImportPort()
    {
        string zip = Package("2.0.1");
        string con = Library("");

        // A version.txt holding 2.0.1 must read as major version 2.
        Assert.Equal(2, Port.GetVersion(zip));
        List<int> progress = Import(zip, con, 0);

        Assert.Equal(2, Count(con, "SELECT count(*) FROM PkgInfo"));
        Assert.Equal(100, progress[progress.Count - 1]);
    }

    [Fact]
    public void FuturePackageIsRefused()
    {
        string con = Library("");

        // A package marked 3.0 must be refused and write nothing.
        Exception e = Assert.Throws<Exception>(() => Port.ExectImport(Package("3.0"), con));

        Assert.Contains("来自未来的模型包", e.Message);
        Assert.Equal(0, Count(con, "SELECT count(*) FROM CoInfo"));
    }
}
