/*
 * Returns the items of one dictionary as JSON rows for a grid. Each row carries the item's key,
 * flags and display order, plus its value and description in English, Traditional Chinese and
 * Simplified Chinese, gathered from the item's multilingual strings.
 */
using System;
using System.Collections.Generic;
using System.Web;
using VALRELIO.Services.Dictionary;
using VALRELIO.Runtime.Serialization.Json;
using VALRELIO.Services.Lang;
using VALRELIO.Runtime.Ioc.Dictionary.Model;
using VALRELIO.Services.Dictionary.Bll;

namespace VALRELIO.Services.Dictionary.Web.ajax
{
    public class GetDictItem : IHttpHandler
    {
        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/html";
            // The dictionary key is read from the posted form only; when it is missing or empty
            // the handler writes no body at all.
            string dictGuid = context.Request.Form["id"];
            List<MixedJsonDictionary> DictItemList = new List<MixedJsonDictionary>();
            if (!string.IsNullOrEmpty(dictGuid))
            {
                var itemList = DictItem.GetListDictItemByDictGid(dictGuid, false);
                foreach (var item in itemList)
                {
                    MixedJsonDictionary ItemRow=new MixedJsonDictionary();
                    JsonMultiLang val=new JsonMultiLang();
                    JsonMultiLang desc=new JsonMultiLang();

                    var multiDictItemLang = DictItem.GetMultiLang(item.DictItemGlobalCode);
                    // Each string is routed by its LangID text: "9" fills EN, "1028" fills TW and
                    // "2052" fills CN. Any other language is ignored, and a missing language
                    // leaves that field unset.
                    foreach (var dictItemLang in multiDictItemLang)
                    {
                        if (dictItemLang.LangID == "9")
                        {
                            val.EN = dictItemLang.Value;
                            desc.EN = dictItemLang.Desc;
                        }
                        else  if (dictItemLang.LangID == "1028")
                        {
                            val.TW = dictItemLang.Value;
                            desc.TW = dictItemLang.Desc;
                        }
                        else   if (dictItemLang.LangID == "2052")
                        {
                            val.CN = dictItemLang.Value;
                            desc.CN = dictItemLang.Desc;
                        }
                    }

                    ItemRow.ItemValue = val;
                    ItemRow.ItemDesc = desc;
                    ItemRow.DictGlobalCode = item.DictGlobalCode;
                    ItemRow.ItemKey=item.ItemKey;
                    ItemRow.StopFlag = item.StopFlag;
                    ItemRow.IsDefaultItem = item.IsDefaultItem;
                    ItemRow.DispOrder = item.DispOrder;
                    ItemRow.ID = item.ID;
                    ItemRow.DictItemGlobalCode = item.DictItemGlobalCode;
                    DictItemList.Add(ItemRow);
                }
                if (DictItemList.Count > 0)
                {

                    // The total is the number of items read, which equals the number of rows
                    // built; the wrapper object is assembled by hand around the serialized row
                    // list.
                    context.Response.Write(string.Format("{{success:true,total:{0},root:{1}}}", itemList.Count, JSONHelper.SerializeToJsonString(DictItemList)));
                }
                else
                {
                    // An empty dictionary still answers with success and an empty root array.
                    context.Response.Write("{success:true,total:0,root:[]}");
                }
            }
        }

        public bool IsReusable
        {
            get { return false; }
        }
    }
}
