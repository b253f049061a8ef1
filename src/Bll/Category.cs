/*
 * Reads the Category table as a tree keyed by ParentID: roots are the rows whose ParentID is 0.
 * Each query returns only the ID and name, ordered by ID.
 */
using System;
using System.Collections.Generic;
using VALRELIO.Runtime.Ioc.Dictionary.Model;

namespace VALRELIO.Services.Dictionary.Bll
{
    public static class Category
    {
        /// <summary>
        /// 获取根类别
        /// </summary>
        public static List<CategoryInfo> GetRootCategories()
        {
            return GetListCategoryByPID(0);
        }

        /// <summary>
        /// 获取子类别
        /// </summary>
        public static List<CategoryInfo> GetListCategoryByPID(long parentId)
        {
            return SqlHelper.Query("SELECT ID, CatgName FROM Category WHERE ParentID = @p0 ORDER BY ID",
                r => new CategoryInfo { ID = Convert.ToInt64(r["ID"]), CatgName = r["CatgName"] as string }, parentId);
        }
    }
}
