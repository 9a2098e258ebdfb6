/*
 * Picks an importer by the major version written in the package's version.txt and forwards its
 * progress to one static event. ExectImport reads the version with GetVersion, treating any
 * failure as version 1. It then runs ImportVersionOne for 1 or ImportPort for 2, and throws for
 * any other number. Both per-call handlers relay to the static ImportProcessEvent, so every
 * subscriber sees progress from every import.
 */
using System;
using Galrarix.Data;
using System.IO;
using Galrarix.B;
using System.Security.Cryptography;
using Galrarix.B.V2;
using MdImportDB;
using ICSharpCode.SharpZipLib.Zip;
using ImportFactory;

namespace ImportFactory
{
    public class Port
    {
        /// <summary>
        /// Static, so subscribers stay attached across calls until they remove themselves.
        /// </summary>
        public static event ImportProecessEventHandle ImportProcessEvent = null;

        /// <summary>
        /// 执行导入
        /// </summary>
        /// <param name="strZip"></param>
        /// <param name="strCon"></param>
        /// <returns></returns>
        public static void ExectImport(string strZip, string strCon, int version = 0)
        {
          
            //获取版本号
            int ver = 1;
            try
            {
                // An exception here leaves ver at 1, so an unreadable package is treated as the
                // first format.
                ver = GetVersion(strZip);
            }
            catch
            {
            }
            if (ver == 1)
            {
                ImportVersionOne port = new ImportVersionOne();
                port.ImportProcessEvent += VerOne_ImportProcessEvent;
                port.ImportData(strZip, strCon, version);
            }
            else if (ver == 2)
            {
                ImportPort port = new ImportPort();
                port.ImportProcessEvent += ImPort_ImportProcessEvent;
                // ImportPort takes the connection string first and the zip path second, the
                // reverse of ImportData.
                port.ExecImport(strCon, strZip, version);
            }
            else
            {
                throw new Exception("当前版本无法解析来自未来的模型包，请去示例网下载最新版设计宝！");
            }
        }

        static void ImPort_ImportProcessEvent(string message, int process)
        {
            if (ImportProcessEvent != null)
            {
                ImportProcessEvent(message, process);
            }
        }

        static void VerOne_ImportProcessEvent(string message, int process)
        {
            if (ImportProcessEvent != null)
            {
                ImportProcessEvent(message, process);
            }
        }

        /// <summary>
        /// 获取包的版本
        /// </summary>
        /// <param name="strZipPath"></param>
        /// <returns></returns>
        public static int GetVersion(string strZipPath)
        {
            // Only version.txt at the archive root is extracted, into VersionTemp under the base
            // directory; any old copy is deleted first so a stale file is never read.
            string strSourcePath = AppDomain.CurrentDomain.BaseDirectory;
            try
            {
                FastZip fastZip = new FastZip();
                strSourcePath += "VersionTemp/";
                if (!Directory.Exists(strSourcePath))
                { 
                    Directory.CreateDirectory(strSourcePath); 
                }
                string file = strSourcePath + "version.txt";
                if (File.Exists(file))
                {
                    File.Delete(file);
                }
                fastZip.ExtractZip(strZipPath, strSourcePath, @"^version\.txt$");
                if (File.Exists(file))
                {
                    string[] str = File.ReadAllLines(file);
                    string verAll = str[0];
                    string[] arrVer = verAll.Split('.');
                    File.Delete(file);
                    // Only the part before the first dot counts: a first line of 2.3 gives 2. An
                    // empty file or a non-numeric value throws into the catch below, which removes
                    // the temp folder and yields 1.
                    return int.Parse(arrVer[0]);
                }
                else
                {
                    Directory.Delete(strSourcePath, true);
                }
            }
            catch
            {
                Directory.Delete(strSourcePath, true);
            }
            // Reached when version.txt is absent or reading it failed.
            return 1;
        }
    }
}
