/*
 * Plain data classes for categories, dictionaries, items and their language strings, filled by the
 * Bll classes.
 */
using System.Collections.Generic;

namespace VALRELIO.Runtime.Ioc.Dictionary.Model
{
    public class CategoryInfo
    {
        public long ID { get; set; }
        public string CatgName { get; set; }
    }

    public class DictionaryInfo
    {
        public string DictGlobalCode { get; set; }
        public string ModuleFullCode { get; set; }
        public string DictKeyType { get; set; }
        public string DictValueType { get; set; }
        public string DictAliasCode { get; set; }
        public string DictName { get; set; }
        public bool IsSystem { get; set; }
        public bool StopFlag { get; set; }
        public List<MultiLangInfo> MultiLangProperties { get; set; }
    }

    public class DictItemInfo
    {
        /// <summary>
        /// Row sequence ID, by which Update and Delete find the row; LangResource strings are keyed
        /// on the global code below instead.
        /// </summary>
        public long ID { get; set; }
        public string DictItemGlobalCode { get; set; }
        public string ParentDictItemGlobalCode { get; set; }
        public string DictGlobalCode { get; set; }
        public string ItemKey { get; set; }
        public bool IsDefaultItem { get; set; }
        public bool StopFlag { get; set; }
        public bool IsSystem { get; set; }
        /// <summary>
        /// Items sort by this, then by ID.
        /// </summary>
        public int DispOrder { get; set; }
        /// <summary>
        /// Select leaves this null; LocalDictionaryFactory fills it.
        /// </summary>
        public List<MultiLangInfo> MultiLangProperties { get; set; }
    }

    /// <summary>
    /// 多语言信息：LangID 为 LCID，LangName 为区域性名称（如 zh-CN）
    /// </summary>
    public class MultiLangInfo
    {
        /// <summary>
        /// The LCID as text, for example "2052".
        /// </summary>
        public string LangID { get; set; }
        public string LangName { get; set; }
        public string Value { get; set; }
        public string Desc { get; set; }
        public string DefaultValue { get; set; }
        public string DefaultDesc { get; set; }
    }

    /// <summary>
    /// 字典及其数据项
    /// </summary>
    public class LocalDictionary : DictionaryInfo
    {
        /// <summary>
        /// When built by LocalDictionaryFactory, this list includes stopped items.
        /// </summary>
        public List<DictItemInfo> Items { get; set; }
    }
}
