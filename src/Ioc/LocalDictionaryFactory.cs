/*
 * Assembles a dictionary with its items and the language strings of both from the Bll classes. It
 * runs one query for the dictionary and its strings, one for the items, then one more per item for
 * that item's strings.
 */
using VALRELIO.Runtime.Ioc.Dictionary.Model;
using Bll = VALRELIO.Services.Dictionary.Bll;

namespace VALRELIO.Runtime.Ioc.Dictionary
{
    public static class LocalDictionaryFactory
    {
        /// <summary>
        /// 取字典及其数据项，字典不存在时返回 null
        /// </summary>
        public static LocalDictionary GetDictionary(string guid)
        {
            var dict = Bll.Dictionary.GetSingleDictionaryInfoByGuid(guid);
            if (dict == null)
            {
                return null;
            }
            // Passing false keeps stopped items. The list is flat, in DispOrder then ID order, and
            // nesting lives only in ParentDictItemGlobalCode.
            var items = Bll.DictItem.GetListDictItemByDictGid(guid, false);
            foreach (var item in items)
            {
                item.MultiLangProperties = Bll.DictItem.GetMultiLang(item.DictItemGlobalCode);
            }
            return new LocalDictionary
            {
                DictGlobalCode = dict.DictGlobalCode,
                ModuleFullCode = dict.ModuleFullCode,
                DictKeyType = dict.DictKeyType,
                DictValueType = dict.DictValueType,
                DictAliasCode = dict.DictAliasCode,
                DictName = dict.DictName,
                IsSystem = dict.IsSystem,
                StopFlag = dict.StopFlag,
                MultiLangProperties = dict.MultiLangProperties,
                Items = items
            };
        }
    }
}
