/*
 * Answers a request for one dictionary's details with a JSON object. The object holds the
 * dictionary's module code, its system and stop flags as display labels, its key, and its name and
 * description split into English, Traditional Chinese and Simplified Chinese.
 */
using System.Collections.Generic;
using System.Web;
using VALRELIO.Runtime.Serialization.Json;
using VALRELIO.Runtime.Ioc.Dictionary.Model;
using VALRELIO.Services.Dictionary.Bll;

namespace VALRELIO.Services.Dictionary.Web.ajax
{
    public class LoadDictionary : IHttpHandler
    {
        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";
            // The HttpRequest indexer looks up id in the query string, form, cookies and server
            // variables, so the id can arrive by either GET or POST.
            string guid = context.Request["id"];
            if (!string.IsNullOrEmpty(guid))
            {
                var dict = Bll.Dictionary.GetSingleDictionaryInfoByGuid(guid);
                if (dict != null)
                {
                    JsonMultiLang val = new JsonMultiLang();
                    JsonMultiLang desc = new JsonMultiLang();
                    // Uses the same LangID routing as the item grid: "9" goes to EN, "1028" to TW
                    // and "2052" to CN, and other languages are dropped.
                    foreach(var multiDictLang in dict.MultiLangProperties)
                    {
                        if (multiDictLang.LangID == "9")
                        {
                            val.EN = multiDictLang.Value;
                            desc.EN = multiDictLang.Desc;
                        }
                        else if (multiDictLang.LangID == "1028")
                        {
                            val.TW = multiDictLang.Value;
                            desc.TW = multiDictLang.Desc;
                        }
                        else if (multiDictLang.LangID == "2052")
                        {
                            val.CN = multiDictLang.Value;
                            desc.CN = multiDictLang.Desc;
                        }
                    }
                    var rtnVal = new
                        {
                            catg=dict.ModuleFullCode,
                            IsSystem = dict.IsSystem?"系统":"自定义",
                            StopFlag = dict.StopFlag?"禁用":"启用",
                            DictCode = dict.DictGlobalCode,
                            DictName = val,
                            DictDesc = desc
                        };
                    context.Response.Write(string.Format("{{success:true,data:{0}}}", JSONHelper.SerializeToJsonString(rtnVal)));
                }
                else
                {
                    // An unknown id gives the same empty success response as a missing id.
                    context.Response.Write("{success:true,data:{}}");
                }
            }
            else
            {
                context.Response.Write("{success:true,data:{}}");
            }
        }

        public bool IsReusable
        {
            get { return false; }
        }
    }
}
