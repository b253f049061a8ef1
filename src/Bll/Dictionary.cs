/*
 * Reads and inserts Dictionary rows, and Map maps each row. Only the single lookup by code
 * attaches the dictionary's language strings, fetched through DictItem.GetMultiLang, so
 * dictionaries and items share one resource domain keyed by their codes. List results leave
 * MultiLangProperties null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using VALRELIO.Runtime.Ioc.Dictionary.Model;

namespace VALRELIO.Services.Dictionary.Bll
{
    public static class Dictionary
    {
        public static DictionaryInfo GetSingleDictionaryInfoByGuid(string dictCode)
        {
            var dict = SqlHelper.Query("SELECT * FROM Dictionary WHERE DictGlobalCode = @p0", Map, dictCode).FirstOrDefault();
            // An unknown code returns null without running the string query.
            if (dict != null)
            {
                dict.MultiLangProperties = GetMultiLang(dictCode);
            }
            return dict;
        }

        /// <summary>
        /// 获取类别下的字典：字典的 ModuleFullCode 等于类别的模块编码
        /// </summary>
        public static List<DictionaryInfo> GetListDictionaryInfo(string categoryId)
        {
            // A dictionary belongs to the category whose ModuleCode equals its ModuleFullCode.
            // categoryId is matched against Category.ID, and an unknown ID gives an empty list.
            return SqlHelper.Query("SELECT d.* FROM Dictionary d JOIN Category c ON c.ModuleCode = d.ModuleFullCode WHERE c.ID = @p0 ORDER BY d.DictGlobalCode",
                Map, categoryId);
        }

        public static List<MultiLangInfo> GetMultiLang(string dictCode)
        {
            return DictItem.GetMultiLang(dictCode);
        }

        public static bool Insert(DictionaryInfo dict)
        {
            // Parameters follow the column list in order; returns true only when one row was
            // inserted.
            return SqlHelper.Execute("INSERT INTO Dictionary (DictGlobalCode, ModuleFullCode, DictKeyType, DictValueType, DictAliasCode, DictName, IsSystem, StopFlag) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)",
                dict.DictGlobalCode, dict.ModuleFullCode, dict.DictKeyType, dict.DictValueType, dict.DictAliasCode, dict.DictName, dict.IsSystem, dict.StopFlag) == 1;
        }

        private static DictionaryInfo Map(IDataRecord r)
        {
            return new DictionaryInfo
            {
                DictGlobalCode = r["DictGlobalCode"] as string,
                ModuleFullCode = r["ModuleFullCode"] as string,
                DictKeyType = r["DictKeyType"] as string,
                DictValueType = r["DictValueType"] as string,
                DictAliasCode = r["DictAliasCode"] as string,
                DictName = r["DictName"] as string,
                IsSystem = Convert.ToBoolean(r["IsSystem"]),
                StopFlag = Convert.ToBoolean(r["StopFlag"])
            };
        }
    }
}
