/*
 * Carries a dictionary in the form Studio sends it: code, category, key and value types, language
 * strings, and a tree of data items.
 */
using System.Collections.Generic;
using VALRELIO.Runtime.Ioc.Dictionary.Model;

namespace VALRELIO.Runtime.Ioc.Dictionary.DTO
{
    /// <summary>
    /// Studio 传递的字典
    /// </summary>
    public class StudioDictionary
    {
        public string DictGuidKey { get; set; }
        public string CatgGuid { get; set; }
        public string DictKeyType { get; set; }
        public string DictValueType { get; set; }
        public string DictAliaskey { get; set; }
        public List<MultiLangInfo> MultiLangProperties { get; set; }
        public List<StudioDataItem> AllRootDataItem { get; set; }
    }

    public class StudioDataItem
    {
        public string DictItemGuid { get; set; }
        public string ItemKey { get; set; }
        public List<MultiLangInfo> MultiLangProperties { get; set; }
        /// <summary>
        /// Child items nest here, so the item tree can be of any depth.
        /// </summary>
        public List<StudioDataItem> AllRootSubDataItem { get; set; }
    }
}
