/*
 * Copies the CoInfo tree from the package database into the target one depth first: each row whose
 * ParentId matches is saved, then its own children by its Id.
 */
using System;
using System.Data;
using MdImportDB.DAL;

namespace MdImportDB
{
    public class ImportCoInfo
    {
        /// <summary>
        /// 模型包的连接名
        /// </summary>
        public string ConnectKey = "";

        /// <summary>
        /// 导入父级下的企业信息及其子级
        /// </summary>
        public void ImportCoInfoData(int parentId, string strTarget)
        {
            DataTable dt = DbHelper.Query(ConnectKey, "SELECT * FROM CoInfo WHERE ParentId = $p0", parentId);
            foreach (DataRow row in dt.Rows)
            {
                DbHelper.Save(strTarget, "CoInfo", row);
                ImportCoInfoData(Convert.ToInt32(row["Id"]), strTarget);
            }
        }
    }
}
