/*
 * Unpacks a model zip into an OldPath folder under the application base directory, checks its
 * layout, loads its data into the target database in a fixed series of stages, then copies the
 * comp and pkg folders out. ImportData drives everything: it sizes the unzip progress step, unzips
 * with SetZipProcess as the callback, renames the model files, and registers two connections,
 * ConnectKey for the extracted .db and ConnectTarget for the caller's string. Both keys are then
 * handed to the importer objects. Listeners receive progress through ImportProcessEvent as a
 * message and a percentage.
 */
using System;
using System.IO;
using System.Data;
using Galrarix.Data;
using MdImportDB;
using MdImportDB.BLL;
using MdImportDB.DAL;

namespace ImportFactory
{
   

    public class ImportVersionOne
    {
        /// <summary>
        /// Connection name under which the extracted .db file is registered; each importer object
        /// is given this key to read the source data.
        /// </summary>
        public string ConnectKey = "ConImport";
        /// <summary>
        /// Connection name for the caller's target database; ImportData registers strCon under it
        /// and passes it to every stage.
        /// </summary>
        public string ConnectTarget = "MdPartSlibrary";

        /// <summary>
        /// 处理导入进度
        /// </summary>
        public event ImportProecessEventHandle ImportProcessEvent = null;

        /// <summary>
        /// 初始化本地连接
        /// </summary>
        /// <param name="strSourcePath"></param>
        public void InitialLocalConKey(string strSourcePath,string strObjId,bool isProduct)
        {
            // Builds a connection string for the .db file at strSourcePath.
            string con = DataConn.GetSingle("", strSourcePath, "123456");

            // Removing the key first lets a later import register it again with the new file's
            // connection string.
            ConnectionManager.Delete(ConnectKey);
            ConnectionManager.Add(ConnectKey, con);
        }

        /// <summary>
        /// 导入数据
        /// </summary>
        /// <param name="strZipPath"></param>
        /// <param name="strCon"></param>
        public void ImportData(string strZipPath, string strCon,int version=0)
        {
            //匹配另外部分的进度
            int maxInt = ZipClass.GetMaximum(strZipPath);
            // Spreads unzip progress over about 20 steps: with 100 entries filesPerStep is 5, so
            // every fifth SetZipProcess callback adds one point; with 20 or fewer entries every
            // callback counts.
            if (maxInt > 20)
                filesPerStep = maxInt / 20;
            else
                filesPerStep = 1;

            //解压压缩包
            string strRoot = AppDomain.CurrentDomain.BaseDirectory;
            string strSourcePath = strRoot + "OldPath/";
            if (!Directory.Exists(strSourcePath))
            { Directory.CreateDirectory(strSourcePath); }
            else
            {
                // Recreating the folder clears leftovers from an earlier run, so only this
                // package's files are scanned below.
                Directory.Delete(strSourcePath, true);
                Directory.CreateDirectory(strSourcePath);
            }

            if (ImportProcessEvent != null)
            {
                ImportProcessEvent("正在解压模型包...",5);
            }

            // SetZipProcess is called back during extraction and moves progress from 3 toward 20.
            ZipClass.UnZip(strZipPath, strSourcePath, 1,SetZipProcess);

            //本地配件库连接字符串
            ConnectionManager.Add(ConnectTarget, strCon);

            DirectoryInfo root = new DirectoryInfo(strSourcePath);           
            FileInfo[] files = root.GetFiles("*.db");//第一级别为数据库文件目录
            DirectoryInfo[] pkgDir = root.GetDirectories("pkg");//第一级别为pkg
            foreach (DirectoryInfo d in pkgDir)
            {
                // Each mx folder at any depth under pkg has its files renamed after its parent
                // folder while keeping the extension: pkg/A/mx/model.obj becomes pkg/A/mx/pA.obj.
                DirectoryInfo[] pkgMx = d.GetDirectories("mx", SearchOption.AllDirectories);
                foreach (DirectoryInfo item in pkgMx)
                {
                    string tempName = item.Parent.Name;//新文件名
                    FileInfo[] tempList = item.GetFiles();

                    foreach (FileInfo file in tempList)
                    {
                        file.MoveTo(file.DirectoryName + "/p" + tempName + file.Extension);
                    }
                }
            }
           
            DirectoryInfo[] compDir = root.GetDirectories("comp");//第一级别为comp          
            // A package without a top-level pkg folder is rejected, and the extraction folder is
            // removed before throwing so no partial data stays behind.
            if (pkgDir == null || pkgDir.Length==0)
            {
                Directory.Delete(strSourcePath,true);
                throw new Exception("压缩包格式有误，请选择正确的数据包！");
            }

            
            // Exactly one .db file must sit at the archive root; none or several lead to the same
            // rejection as a missing pkg folder.
            if (files != null && files.Length == 1)
            {
                #region 导入模型
                FileInfo pkgFile = files[0];
                if (ImportProcessEvent != null)
                {
                    ImportProcessEvent("开始导入模型数据...", 20);
                }
                string prodFilePath =   pkgFile.FullName;
                string strObjId = Path.GetFileNameWithoutExtension(prodFilePath);
                //初始化连接
                InitialLocalConKey(prodFilePath, strObjId, false);

                #region 导入企业信息
                // Stages run in this order, each reading through ConnectKey and writing through
                // ConnectTarget; the percentage sent before a stage is where its progress starts.
                ImportCoInfo coInfo = new ImportCoInfo();
                if (ImportProcessEvent != null)
                {
                    ImportProcessEvent("导入企业数据...", 22);
                }
                coInfo.ConnectKey = ConnectKey;
                coInfo.ImportCoInfoData(0, ConnectTarget);
                #endregion

                #region 导入产品分类
                if (ImportProcessEvent != null)
                {
                    ImportProcessEvent("导入产品分类数据...", 30);
                }
                ImportPkgClass cls = new ImportPkgClass();
                // The product list is read from the target database before the classes are
                // imported.
                DataTable productList = ProductBLL.GetAllObj(ConnectTarget);
                cls.ConnectKey = ConnectKey;
                cls.ImportPkgCls(0, productList,ConnectTarget);
                #endregion

                #region 导入企业分类扩展信息
                if (ImportProcessEvent != null)
                {
                    ImportProcessEvent("导入企业产品分类数据...", 36);
                }
                ImportComm comm = new ImportComm();
                comm.ConnectKey = ConnectKey;
                comm.ImportPkgClassExt(ConnectTarget);
                #endregion

                #region 导入产品和属性关系表
                if (ImportProcessEvent != null)
                {
                    ImportProcessEvent("导入关系数据...", 45);
                }
                // Longer stages receive the event together with two numbers, the first equal to
                // the percentage just reported.
                comm.ImportProductPro(ConnectTarget, ImportProcessEvent,45,10);
                #endregion

                #region 导入产品和状态关系
                if (ImportProcessEvent != null)
                {
                    ImportProcessEvent("导入关系数据...", 55);
                }
                comm.ImportProductStu(ConnectTarget, ImportProcessEvent,55, 14);
                #endregion

                #region 导入产品和包关系
                if (ImportProcessEvent != null)
                {
                    ImportProcessEvent("导入关系数据...", 64);
                }
                comm.ImportPkgInfo(0, ConnectTarget, version,ImportProcessEvent,64, 16);
                #endregion

                #region 导入产品和图片关系表
                if (ImportProcessEvent != null)
                {
                    ImportProcessEvent("导入关系数据...", 80);
                }
                comm.ImportPkgInfoPicture(ConnectTarget, ImportProcessEvent,80, 10);        
                #endregion

                #region 导入文件
                if (ImportProcessEvent != null)
                {
                    ImportProcessEvent("开始复制文件..", 90);
                }
                // Files are copied only after every database stage has returned, and the
                // extraction folder is deleted afterwards.
                ExecImportFile(strSourcePath, false);
                Directory.Delete(strSourcePath, true);
                #endregion

                if (ImportProcessEvent != null)
                {
                    ImportProcessEvent("导入完成..", 100);
                }
                #endregion
            }
            else
            {
                Directory.Delete(strSourcePath, true);
                throw new Exception("压缩包格式有误，请选择正确的数据包！");
            }
        }
        
        /// <summary>
        /// 文件复制操作
        /// </summary>
        /// <param name="strSourcePath"></param>
        /// <returns></returns>
        public bool ExecImportFile(string strSourcePath,bool isoffline=false)
        {
            // strSourcePath must end with a separator, since the folder names are appended
            // directly: OldPath/ plus comp gives OldPath/comp.
            string strTemp = "{0}{1}";
            string strOldCompPath = string.Format(strTemp, strSourcePath, "comp");
            string strOldPkgPath = string.Format(strTemp, strSourcePath, "pkg");
            try
            {
                // The destination folders depend on isoffline; the method either returns true or
                // throws.
                CopyFile(strOldCompPath, Galrarix.B.AppUtility.GetOfflineCompFolder(isoffline));
                CopyFile(strOldPkgPath, Galrarix.B.AppUtility.GetOfflinePkgFolder(isoffline));
                
                return true;
            }
            catch (Exception e)
            {
                // Any copy error is rethrown as a new exception carrying the original message
                // behind a class-and-method prefix.
                throw new Exception("类：ImprotPort，方法：ExecImportFile，" + e.Message);
            }
        }

        /// <summary>
        /// 复制文件
        /// </summary>
        /// <param name="strSourcePath"></param>
        /// <param name="strTargetPath"></param>
        protected void CopyFile(string strSourcePath, string strTargetPath)
        {
            FileOperater fileOper = new FileOperater();
            fileOper.CopyDirectory(strSourcePath, strTargetPath);
        }

        /// <summary>
        /// 设置进度条信息
        /// </summary>
        /// <param name="maxInt"></param>
        public void SetZipProcess(int maxInt, string msg)
        {
            // With no listener attached, callbacks are not counted.
            if (ImportProcessEvent != null)
            {
                fileCount++;
                // The counter resets after each step; ProcessNumber climbs by one per step from 3
                // and stays at 20 once it gets there.
                if (fileCount == filesPerStep)
                {
                    if (ProcessNumber < 20)
                    {
                        ProcessNumber++;
                    }
                    else
                    {
                        ProcessNumber = 20;
                    }
                    ImportProcessEvent("正在解压文件...", ProcessNumber);
                    fileCount = 0;
                }
            }
        }

        #region 辅助

        /// <summary>
        /// ImportData resets filesPerStep, but fileCount and ProcessNumber keep their values if the
        /// same instance imports again.
        /// </summary>
        private int fileCount = 0;
        private int filesPerStep = 1;

        //开始进度
        private int ProcessNumber = 3;
        #endregion
    }
}
