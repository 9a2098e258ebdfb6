// Stand-in for the maker's Galrarix.Data framework: copying a folder tree.
using System.IO;

namespace Galrarix.Data
{
    public class FileOperater
    {
        /// <summary>
        /// 复制目录及其子目录，覆盖同名文件
        /// </summary>
        public void CopyDirectory(string strSource, string strTarget)
        {
            Directory.CreateDirectory(strTarget);
            foreach (string file in Directory.GetFiles(strSource))
            {
                File.Copy(file, Path.Combine(strTarget, Path.GetFileName(file)), true);
            }
            foreach (string dir in Directory.GetDirectories(strSource))
            {
                CopyDirectory(dir, Path.Combine(strTarget, Path.GetFileName(dir)));
            }
        }
    }
}
