/*
 * Feeds a lazily loaded category tree: each request names a node and its type, and the handler
 * returns that node's children as JSON tree nodes. The root node yields the top-level categories.
 * A category node yields its dictionaries as leaves, named in the current user's language,
 * followed by its subcategories.
 */
using System;
using System.Collections.Generic;
using System.Web;
using VALRELIO.Services.Dictionary;
using VALRELIO.Runtime.Serialization.Json;
using VALRELIO.Runtime.Serialization.Label;
using VALRELIO.Runtime.Ioc.Dictionary.Model;
using VALRELIO.Services.Dictionary.Bll;
using VALRELIO.Services.Lang;

namespace VALRELIO.Services.Dictionary.Web.ajax
{
    public class lefttree : IHttpHandler
    {
        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/html";
            // Both the node and typeID form fields must be posted, since ToString on a missing
            // field throws. A non-root node whose type is not catg, such as a dictionary leaf,
            // gets an empty response.
            string node = context.Request.Form["node"].ToString();
            //获取typeid，判断返回的是根目录类别还是树节点
            string typeID = context.Request.Form["typeID"].ToString();
            // Compared as text against each string's LangID below.
            string langID = LangContext.CurrentUserPreferenceLanguageID.ToString();
            //请求的节点为root时，获取系统根类别　       
            if (node == "root")
            {
                //获取系统根类别															
                List<CategoryInfo> rootList = Category.GetRootCategories();
                List<JsonTree> treeItemList = new List<JsonTree>();
                //遍历List，将类别信息放在JsonList中返回
                foreach (var item in rootList)
                {
                    JsonTree t = new JsonTree();
                    t.ID = item.ID.ToString();
                    t.Text = item.CatgName;
                    t.Leaf = false;
                    t.TypeID = "catg";
                    treeItemList.Add(t);
                }
                context.Response.Write(JSONHelper.SerializeToJsonString(treeItemList));
            }
            else if (typeID == "catg")
            {
                //获取此类别下的字典
                var dictList = Bll.Dictionary.GetListDictionaryInfo(node);
                List<JsonTree> treeItemList = new List<JsonTree>();
                foreach (var item in dictList)
                {
                    // The first string whose language matches the user's replaces the dictionary
                    // name; with no match, the name from the dictionary record is kept.
                    foreach (var mlInfo in Bll.Dictionary.GetMultiLang(item.DictGlobalCode))
                    {
                        if (mlInfo.LangID == langID)
                        {
                            item.DictName = mlInfo.Value;
                            break;
                        }
                    }
                    JsonTree t = new JsonTree();
                    // Dictionary leaves use the global code as ID while categories use the numeric
                    // ID; the typeID tag tells the client which kind of node a later request
                    // refers to.
                    t.ID = item.DictGlobalCode;
                    t.Text = item.DictName;
                    t.Leaf = true;
                    t.Icon = "images/VALRELIO_datatable.png";
                    t.TypeID = "dict";
                    treeItemList.Add(t);
                }
                // The category node's ID is parsed back to Int64 to fetch its child categories,
                // which are listed after its dictionaries.
                var catgList = Category.GetListCategoryByPID(System.Convert.ToInt64(node));
                foreach (var item in catgList)
                {
                    JsonTree t = new JsonTree();
                    t.ID = item.ID.ToString();
                    t.Text = item.CatgName;
                    t.Leaf = false;
                    t.TypeID = "catg";
                    treeItemList.Add(t);
                }
                //将Jsonlist中信息返回
                context.Response.Write(JSONHelper.SerializeToJsonString(treeItemList));
            }
        }

        public bool IsReusable
        {
            get { return false; }
        }
    }

    /// <summary>
    /// Serialized tree node; the Alias attributes give the lowercase keys id, text, leaf, icon and
    /// typeID in the JSON sent to the tree.
    /// </summary>
    internal class JsonTree
    {
        /// <summary>
        /// 节点编号
        /// </summary>
        [AliasAttribute("id")]
        public string ID { get; set; }
        /// <summary>
        /// 节点名称
        /// </summary>
        [AliasAttribute("text")]
        public string Text { get; set; }
        /// <summary>
        ///  是否是叶节点
        /// </summary>
        [AliasAttribute("leaf")]
        public Boolean Leaf { get; set; }
        /// <summary>
        /// 图标
        /// </summary>
        [AliasAttribute("icon")]
        public string Icon { get; set; }
        /// <summary>
        /// 节点类别标记：catg or dict
        /// </summary>
        [AliasAttribute("typeID")]
        public string TypeID { get; set; }
    }
}
