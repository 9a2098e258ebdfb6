// Stand-in for the maker's Galrarix.Data framework: unzipping with progress, through SharpZipLib.
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;

namespace Galrarix.Data
{
    public static class ZipClass
    {
        public delegate void SetProgressDelegate(int maxInt, string msg);

        /// <summary>
        /// 压缩包中的文件数
        /// </summary>
        public static int GetMaximum(string strZip)
        {
            using (ZipFile zip = new ZipFile(strZip))
            {
                return zip.Cast<ZipEntry>().Count(e => e.IsFile);
            }
        }

        /// <summary>
        /// 解压到目录，每解压 step 个文件报告一次进度
        /// </summary>
        public static void UnZip(string strZip, string strDir, int step, SetProgressDelegate progress)
        {
            int max = GetMaximum(strZip);
            int done = 0;
            FastZipEvents events = new FastZipEvents();
            events.ProcessFile = (sender, e) =>
            {
                if (++done % step == 0 && progress != null)
                {
                    progress(max, e.Name);
                }
            };
            new FastZip(events).ExtractZip(strZip, strDir, null);
        }
    }
}
