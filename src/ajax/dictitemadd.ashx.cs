/*
 * Saves the edits made to one dictionary in a single request. It first updates the dictionary's
 * own name and description in three languages. It then applies every changed item row as a delete,
 * an insert or an update, keeping each item's multilingual strings in step. All writes share one
 * transaction that is committed only after every row has been applied, so one failing row undoes
 * the whole save. The client always receives a success or failure object with a message rather
 * than an exception.
 */
using System;
using System.Collections.Generic;
using System.Web;
using VALRELIO.Services.Dictionary;
using VALRELIO.Runtime.Serialization.Json;
using VALRELIO.Runtime.Ioc.Dictionary;
using VALRELIO.Services.Lang;
using System.Transactions;
using VALRELIO.Runtime.Ioc.Dictionary.Model;
using VALRELIO.Services.Lang.Model;
using VALRELIO.Services.Dictionary.Bll;

namespace VALRELIO.Services.Dictionary.Web.ajax
{
    public class dictitemadd : IHttpHandler
    {
        public void ProcessRequest(HttpContext context)
        {
            string DictItems = context.Request["DictItems"];
            string DictGlobalCode = context.Request["DictGlobalCode"];
            string MultiLangValue = context.Request["MultiLangValue"];
            string MultiLangDesc = context.Request["MultiLangDesc"];
            // Default failure text (save failed, duplicate keys are not allowed), which is
            // reported for any exception unless a step below replaces it.
            string message = "保存失败,不允许有重复的键值";
            // Every database call below enlists in this scope; the catch path ends it without
            // Complete, which discards all writes made by this request.
            using (TransactionScope scop = new TransactionScope())
            {
                try
                {
                    // DictItems is a JSON array of rows, each carrying a State marker; the two
                    // multilingual objects hold the dictionary's name and its description per
                    // language.
                    List<MixedJsonDictionary> dictItemList = JSONHelper.DeserializeToObject<List<MixedJsonDictionary>>(DictItems);
                    JsonMultiLang multiLangValue = JSONHelper.DeserializeToObject<JsonMultiLang>(MultiLangValue);
                    JsonMultiLang multiLangDesc = JSONHelper.DeserializeToObject<JsonMultiLang>(MultiLangDesc);
                    List<ResourceStringInfo> resValueMultiLang = new List<ResourceStringInfo>();
                    // The dictionary's own strings use DictGlobalCode as the string ID and LCIDs
                    // 9, 2052 and 1028 for EN, CN and TW; values are trimmed, descriptions are
                    // not.
                    resValueMultiLang.Add(new ResourceStringInfo()
                    {
                        LangResDomainID = DictItem.GetDictionaryServiceLangResDomain(),
                        StringID = DictGlobalCode,
                        LangID = 9,
                        ResValue = multiLangValue.EN.Trim(),
                        ResDesc = multiLangDesc.EN,
                    });
                    resValueMultiLang.Add(new ResourceStringInfo()
                     {
                         LangResDomainID = DictItem.GetDictionaryServiceLangResDomain(),
                         StringID = DictGlobalCode,
                         LangID = 2052,
                         ResValue = multiLangValue.CN.Trim(),
                         ResDesc = multiLangDesc.CN,
                     });
                    resValueMultiLang.Add(new ResourceStringInfo()
                    {
                        LangResDomainID = DictItem.GetDictionaryServiceLangResDomain(),
                        StringID = DictGlobalCode,
                        LangID = 1028,
                        ResValue = multiLangValue.TW.Trim(),
                        ResDesc = multiLangDesc.TW,
                    });
                    // These strings are written as an update, so they are expected to exist
                    // already.
                    LocalLangFactory.GetDbResourceManager().BatchUpdate(resValueMultiLang);
                    //根据数据删除，修改，指定数据项
                    foreach (MixedJsonDictionary dict in dictItemList)
                    {
                        #region 删除
                        // Rows are dispatched by State: "del" deletes, "new" inserts, and any
                        // other value, including none, is treated as an edit of an existing row.
                        if (dict.State == "del")
                        {
                            // The item is deleted by its numeric ID while its strings are deleted
                            // by its global code, so a deleted row must carry both.
                            DictItem.Delete(dict.ID);
                            LocalLangFactory.GetDbResourceManager().Delete(DictItem.GetDictionaryServiceLangResDomain(), dict.DictItemGlobalCode);
                        }
                        #endregion

                        #region 添加
                        else if (dict.State == "new")
                        {
                            // Duplicate check against the database by dictionary and trimmed key.
                            // A hit switches the message to say the key already exists in the
                            // database and aborts the whole save through the catch.
                            DictItemInfo resDict = DictItem.GetSingleDictItem(dict.DictGlobalCode, dict.ItemKey.Trim());
                            if (resDict != null)
                            {
                                message = "保存失败,数据库已存在相同的键";
                                throw new Exception("存在重复的键值");
                            }
                            // New items are always stored as non-system.
                            DictItem.Insert(new DictItemInfo()
                            {
                                DictGlobalCode = dict.DictGlobalCode,
                                ItemKey = dict.ItemKey.Trim(),
                                DictItemGlobalCode = dict.DictItemGlobalCode,
                                IsDefaultItem = dict.IsDefaultItem,
                                DispOrder = dict.DispOrder,
                                StopFlag = dict.StopFlag,
                                IsSystem = false,
                            });

                            // The new item's strings are inserted, not updated, under its own
                            // global code with the same three LCIDs.
                            List<ResourceStringInfo> resValueDictItem = new List<ResourceStringInfo>();
                            resValueDictItem.Add(new ResourceStringInfo()
                            {
                                LangResDomainID = DictItem.GetDictionaryServiceLangResDomain(),
                                StringID = dict.DictItemGlobalCode,
                                LangID = 9,
                                ResValue = dict.ItemValue.EN,
                                ResDesc = dict.ItemDesc.EN,
                            });
                            resValueDictItem.Add(
                                new ResourceStringInfo()
                                {
                                    LangResDomainID = DictItem.GetDictionaryServiceLangResDomain(),
                                    StringID = dict.DictItemGlobalCode,
                                    LangID = 2052,
                                    ResValue = dict.ItemValue.CN,
                                    ResDesc = dict.ItemDesc.CN,
                                });
                            resValueDictItem.Add(
                                new ResourceStringInfo()
                                {
                                    LangResDomainID = DictItem.GetDictionaryServiceLangResDomain(),
                                    StringID = dict.DictItemGlobalCode,
                                    LangID = 1028,
                                    ResValue = dict.ItemValue.TW,
                                    ResDesc = dict.ItemDesc.TW,
                                });
                            LocalLangFactory.GetDbResourceManager().BatchInsert(resValueDictItem);
                        }
                        #endregion

                        #region 修改
                        else
                        {
                            // The row is found by its sequence ID so that its global code can be
                            // changed; the old code is kept so that the strings can be moved.
                            var dicItem = DictItem.GetSingleDictItemBySequenceID(dict.ID);
                            var oldKey = dicItem.DictItemGlobalCode;
                            dicItem.DictItemGlobalCode = dict.DictItemGlobalCode;
                            dicItem.ItemKey = dict.ItemKey.Trim();
                            dicItem.IsDefaultItem = dict.IsDefaultItem;
                            dicItem.DispOrder = dict.DispOrder;
                            dicItem.StopFlag = dict.StopFlag;
                            // Edited items are marked non-system as well.
                            dicItem.IsSystem = false;
                            DictItem.Update(dicItem);
                            List<ResourceStringInfo> resValueDictItem = new List<ResourceStringInfo>();
                            resValueDictItem.Add(new ResourceStringInfo()
                            {
                                LangResDomainID = DictItem.GetDictionaryServiceLangResDomain(),
                                StringID = dict.DictItemGlobalCode,
                                LangID = 9,
                                ResValue = dict.ItemValue.EN,
                                ResDesc = dict.ItemDesc.EN,
                            });
                            resValueDictItem.Add(
                                new ResourceStringInfo()
                                {
                                    LangResDomainID = DictItem.GetDictionaryServiceLangResDomain(),
                                    StringID = dict.DictItemGlobalCode,
                                    LangID = 2052,
                                    ResValue = dict.ItemValue.CN,
                                    ResDesc = dict.ItemDesc.CN,
                                });
                            resValueDictItem.Add(
                                new ResourceStringInfo()
                                {
                                    LangResDomainID = DictItem.GetDictionaryServiceLangResDomain(),
                                    StringID = dict.DictItemGlobalCode,
                                    LangID = 1028,
                                    ResValue = dict.ItemValue.TW,
                                    ResDesc = dict.ItemDesc.TW,
                                });
                            // The global code is the string ID. If it is unchanged, the existing
                            // strings are updated in place. If it changed, the strings under the
                            // old code are deleted and reinserted under the new one.
                            if (dict.DictItemGlobalCode == oldKey)
                            {
                                LocalLangFactory.GetDbResourceManager().BatchUpdate(resValueDictItem);
                            }
                            else
                            {
                                LocalLangFactory.GetDbResourceManager().Delete(DictItem.GetDictionaryServiceLangResDomain(), oldKey);
                                LocalLangFactory.GetDbResourceManager().BatchInsert(resValueDictItem);
                            }
                        }
                        #endregion
                    }
                    // Complete runs only after every row succeeded; an exception in any row skips
                    // it.
                    scop.Complete();
                    context.Response.Write("{success:true,msg:'保存成功'}");
                }
                catch
                {
                    scop.Dispose();
                    // The message is placed inside single quotes in a hand-built object literal.
                    context.Response.Write(string.Format("{{success:false,msg:'{0}'}}",message));
                }
            }
        }

        public bool IsReusable
        {
            get { return false; }
        }
    }
}
