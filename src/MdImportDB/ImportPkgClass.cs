/*
 * Copies the PkgClass tree from the package database depth first, and with each class the Product
 * rows of that class whose Id is not already in productList, so products already listed are left
 * as they are in the target.
 */
using System;
using System.Data;
using System.Linq;
using MdImportDB.DAL;

namespace MdImportDB
{
    public class ImportPkgClass
    {
        /// <summary>
        /// 模型包的连接名
        /// </summary>
        public string ConnectKey = "";

        /// <summary>
        /// 导入父级下的产品分类及其子级，并导入本地库没有的分类产品
        /// </summary>
        public void ImportPkgCls(int parentId, DataTable productList, string strTarget)
        {
            DataTable dt = DbHelper.Query(ConnectKey, "SELECT * FROM PkgClass WHERE ParentId = $p0", parentId);
            foreach (DataRow row in dt.Rows)
            {
                DbHelper.Save(strTarget, "PkgClass", row);
                DataTable products = DbHelper.Query(ConnectKey, "SELECT * FROM Product WHERE ClassId = $p0", row["Id"]);
                foreach (DataRow product in products.Rows)
                {
                    // Boxed Equals needs the same type and value: text '1' does not match integer
                    // 1.
                    if (!productList.AsEnumerable().Any(p => p["Id"].Equals(product["Id"])))
                    {
                        DbHelper.Save(strTarget, "Product", product);
                    }
                }
                ImportPkgCls(Convert.ToInt32(row["Id"]), productList, strTarget);
            }
        }
    }
}
