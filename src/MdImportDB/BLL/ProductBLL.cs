/*
 * Returns every Product row from the database registered under the given connection key.
 */
using System.Data;
using MdImportDB.DAL;

namespace MdImportDB.BLL
{
    public class ProductBLL
    {
        /// <summary>
        /// 获取连接中的全部产品
        /// </summary>
        public static DataTable GetAllObj(string key)
        {
            return DbHelper.Query(key, "SELECT * FROM Product");
        }
    }
}
