/*
 * Copies relation tables from the package database to the target, reporting progress on a scale
 * set by start and span. Flat tables are copied whole by ImportTable; PkgInfo is copied as a tree,
 * depth first, with each row's Version replaced.
 */
using System;
using System.Data;
using MdImportDB.DAL;

namespace MdImportDB
{
    public class ImportComm
    {
        /// <summary>
        /// 模型包的连接名
        /// </summary>
        public string ConnectKey = "";

        /// <summary>
        /// 导入企业分类扩展信息
        /// </summary>
        public void ImportPkgClassExt(string strTarget)
        {
            // No handler is passed, so this table is copied without progress reports.
            ImportTable("PkgClassExt", strTarget, null, 0, 0);
        }

        /// <summary>
        /// 导入产品和属性关系
        /// </summary>
        public void ImportProductPro(string strTarget, ImportProecessEventHandle handle, int start, int span)
        {
            ImportTable("ProductPro", strTarget, handle, start, span);
        }

        /// <summary>
        /// 导入产品和状态关系
        /// </summary>
        public void ImportProductStu(string strTarget, ImportProecessEventHandle handle, int start, int span)
        {
            ImportTable("ProductStu", strTarget, handle, start, span);
        }

        /// <summary>
        /// 导入父级下的产品和包关系及其子级，写入版本号
        /// </summary>
        public void ImportPkgInfo(int parentId, string strTarget, int version, ImportProecessEventHandle handle, int start, int span)
        {
            DataTable dt = DbHelper.Query(ConnectKey, "SELECT * FROM PkgInfo WHERE ParentId = $p0", parentId);
            int count = dt.Rows.Count;
            for (int i = 0; i < count; i++)
            {
                DataRow row = dt.Rows[i];
                // The package's own Version value is overwritten in memory before saving, so the
                // target row gets the given version.
                row["Version"] = version;
                DbHelper.Save(strTarget, "PkgInfo", row);
                // Each child gets an equal slice of this span: with start 40, span 30 and 3 rows,
                // row 0's children report within 40 to 50, then row 0 reports 50; integer division
                // makes the slice 0 when span is below count.
                ImportPkgInfo(Convert.ToInt32(row["Id"]), strTarget, version, handle, start + span * i / count, span / count);
                Report(handle, start + span * (i + 1) / count);
            }
        }

        /// <summary>
        /// 导入产品和图片关系
        /// </summary>
        public void ImportPkgInfoPicture(string strTarget, ImportProecessEventHandle handle, int start, int span)
        {
            ImportTable("PkgInfoPicture", strTarget, handle, start, span);
        }

        private void ImportTable(string table, string strTarget, ImportProecessEventHandle handle, int start, int span)
        {
            DataTable dt = DbHelper.Query(ConnectKey, "SELECT * FROM " + table);
            int count = dt.Rows.Count;
            for (int i = 0; i < count; i++)
            {
                DbHelper.Save(strTarget, table, dt.Rows[i]);
                // With start 0, span 20 and 4 rows this reports 5, 10, 15, 20; an empty table
                // reports nothing.
                Report(handle, start + span * (i + 1) / count);
            }
        }

        private void Report(ImportProecessEventHandle handle, int process)
        {
            // A null handler turns reporting off.
            if (handle != null)
            {
                handle("导入关系数据...", process);
            }
        }
    }
}
