/*
 * Shapes the item JSON exchanged with the page scripts. The tests compare that JSON as text in
 * declaration order, so reordering properties changes what they expect.
 */
namespace VALRELIO.Services.Dictionary.Web.ajax
{
    /// <summary>
    /// 页面脚本的多语言值：英文、繁体、简体
    /// </summary>
    public class JsonMultiLang
    {
        public string EN { get; set; }
        public string TW { get; set; }
        public string CN { get; set; }
    }

    /// <summary>
    /// 页面脚本的数据项，State 为 new、del 或修改
    /// </summary>
    public class MixedJsonDictionary
    {
        public JsonMultiLang ItemValue { get; set; }
        public JsonMultiLang ItemDesc { get; set; }
        public string DictGlobalCode { get; set; }
        public string ItemKey { get; set; }
        public string DictItemGlobalCode { get; set; }
        public string State { get; set; }
        public bool StopFlag { get; set; }
        public bool IsDefaultItem { get; set; }
        public int DispOrder { get; set; }
        /// <summary>
        /// Row sequence ID, by which edits and deletions name the item.
        /// </summary>
        public long ID { get; set; }
    }
}
