/*
 * Reads and writes DictItem rows, and the language strings that dictionaries and items keep in
 * LangResource. Every item read goes through Select, which appends the caller's filter and maps
 * each row. Insert and Update share Columns and Values, so columns and parameters stay paired.
 * Strings are looked up under the fixed domain from GetDictionaryServiceLangResDomain, with the
 * dictionary or item code as StringID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using VALRELIO.Runtime.Ioc.Dictionary.Model;

namespace VALRELIO.Services.Dictionary.Bll
{
    public static class DictItem
    {
        private const string Columns = "DictItemGlobalCode, ParentDictItemGlobalCode, DictGlobalCode, ItemKey, IsDefaultItem, StopFlag, IsSystem, DispOrder";

        /// <summary>
        /// 数据字典服务的多语言资源域
        /// </summary>
        public static string GetDictionaryServiceLangResDomain()
        {
            return "8631A8BB-205F-47A0-88D6-0E6E3A74FAEC";
        }

        /// <summary>
        /// 获取字典的数据项，onlyEnabled 为 true 时不含停用项
        /// </summary>
        public static List<DictItemInfo> GetListDictItemByDictGid(string dictCode, bool onlyEnabled)
        {
            // With onlyEnabled false the @p1 = 0 test holds and stopped items are kept; with true,
            // only rows whose StopFlag is 0 pass.
            return Select("DictGlobalCode = @p0 AND (@p1 = 0 OR StopFlag = 0)", dictCode, onlyEnabled);
        }

        public static DictItemInfo GetSingleDictItemById(string itemCode)
        {
            return Select("DictItemGlobalCode = @p0", itemCode).FirstOrDefault();
        }

        public static DictItemInfo GetSingleDictItem(string dictCode, string itemKey)
        {
            return Select("DictGlobalCode = @p0 AND ItemKey = @p1", dictCode, itemKey).FirstOrDefault();
        }

        public static DictItemInfo GetSingleDictItemBySequenceID(long id)
        {
            return Select("ID = @p0", id).FirstOrDefault();
        }

        public static bool Insert(DictItemInfo item)
        {
            // True only when exactly one row was written.
            return SqlHelper.Execute("INSERT INTO DictItem (" + Columns + ") VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)", Values(item)) == 1;
        }

        public static bool Update(DictItemInfo item)
        {
            // Uses SQLite's row-value form to set all eight columns at once. The row is found by
            // its sequence ID, so the code, key and dictionary may all change. Gives false when no
            // row has that ID.
            return SqlHelper.Execute("UPDATE DictItem SET (" + Columns + ") = (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7) WHERE ID = @p8",
                Values(item).Concat(new object[] { item.ID }).ToArray()) == 1;
        }

        public static bool Delete(long id)
        {
            return SqlHelper.Execute("DELETE FROM DictItem WHERE ID = @p0", id) == 1;
        }

        /// <summary>
        /// 获取字典或数据项在数据字典服务资源域中的多语言信息
        /// </summary>
        public static List<MultiLangInfo> GetMultiLang(string code)
        {
            // LangName turns the stored LCID into a culture name, so 2052 gives zh-CN; an LCID
            // with no culture makes GetCultureInfo throw.
            return SqlHelper.Query("SELECT * FROM LangResource WHERE LangResDomainID = @p0 AND StringID = @p1 ORDER BY LangID",
                r => new MultiLangInfo
                {
                    LangID = r["LangID"].ToString(),
                    LangName = CultureInfo.GetCultureInfo(Convert.ToInt32(r["LangID"])).Name,
                    Value = r["ResValue"] as string,
                    Desc = r["ResDesc"] as string,
                    DefaultValue = r["DefaultValue"] as string,
                    DefaultDesc = r["DefaultDesc"] as string
                }, GetDictionaryServiceLangResDomain(), code);
        }

        private static List<DictItemInfo> Select(string where, params object[] args)
        {
            // The where fragment is spliced into the SQL, so it must name arguments by position as
            // @p0, @p1 and so on. Ties in DispOrder fall back to ID.
            return SqlHelper.Query("SELECT * FROM DictItem WHERE " + where + " ORDER BY DispOrder, ID", r => new DictItemInfo
            {
                // Text columns are read with as, which turns NULL into null. The flag columns go
                // through Convert.ToBoolean, where any nonzero integer gives true.
                ID = Convert.ToInt64(r["ID"]),
                DictItemGlobalCode = r["DictItemGlobalCode"] as string,
                ParentDictItemGlobalCode = r["ParentDictItemGlobalCode"] as string,
                DictGlobalCode = r["DictGlobalCode"] as string,
                ItemKey = r["ItemKey"] as string,
                IsDefaultItem = Convert.ToBoolean(r["IsDefaultItem"]),
                StopFlag = Convert.ToBoolean(r["StopFlag"]),
                IsSystem = Convert.ToBoolean(r["IsSystem"]),
                DispOrder = Convert.ToInt32(r["DispOrder"])
            }, args);
        }

        private static object[] Values(DictItemInfo item)
        {
            return new object[] { item.DictItemGlobalCode, item.ParentDictItemGlobalCode, item.DictGlobalCode, item.ItemKey, item.IsDefaultItem, item.StopFlag, item.IsSystem, item.DispOrder };
        }
    }
}
