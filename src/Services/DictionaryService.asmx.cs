/*
 * Exposes dictionary data as an ASMX web service and lets a designer tool push a whole dictionary
 * in as XML. AddDictionary deserializes that XML and, inside one transaction, writes the
 * dictionary's multilingual strings, the dictionary record and its item tree. InsertMultiLang and
 * the recursive AddDictItem do the per-string and per-item work. Each helper reports success as a
 * bool that the caller ANDs into one flag, and the transaction is committed only when that flag
 * stays true. Records that already exist are skipped rather than overwritten.
 */
using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Collections.Generic;
using System.Transactions;
using System.Web.Services;
using System.Xml;
using System.Xml.Serialization;
using VALRELIO.Runtime.Common.Logging;
using VALRELIO.Runtime.Ioc.Dictionary;
using VALRELIO.Runtime.Ioc.Dictionary.DTO;
using VALRELIO.Runtime.Ioc.Dictionary.Model;
using VALRELIO.Services.Dictionary.Bll;
using VALRELIO.Services.Lang;
using VALRELIO.Services.Lang.Model;

namespace VALRELIO.Services.Dictionary.Web.Services
{
    [WebService(Namespace = "http://dictionary.example/")]
    public class DictionaryService : System.Web.Services.WebService
    {
        [WebMethod]
        [XmlInclude(typeof(LocalDictionary))]
        public LocalDictionary GetDictionaryByGuid(string guid)
        {
            // Direct pass-through; the result for an unknown guid is whatever
            // LocalDictionaryFactory returns.
            return LocalDictionaryFactory.GetDictionary(guid);
        }
        [WebMethod]
        public List<CategoryInfo> GetAllRootCategories()
        {
            return Category.GetRootCategories();
        }


        [WebMethod]
        public bool AddDictionary(string studioXmlInfo)
        {
            // Starts true and is ANDed with the result of each step, so a single false step leaves
            // it false for the rest of the call.
            bool addFlag = true;
            var logger = VALRELIOLogManager.GetLogger(typeof(DictionaryService));
            logger.WriteTraceLog(LogLevel.Trace, m =>
            {
                m("Studio开始调用数据字典服务传递的xml为{0}", studioXmlInfo);
            });
            StringReader studio = new StringReader(studioXmlInfo);
            // The reader refuses DTDs and has no resolver, so no DTD declarations or external
            // resources are processed while the XML is read.
            XmlReaderSettings readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            XmlSerializer StudioSerializer = new XmlSerializer(typeof(StudioDictionary));
            StudioDictionary studioDictionary = null;
            // Every write below shares this ambient transaction; leaving the using block without
            // Complete rolls all of it back.
            using (TransactionScope sco = new TransactionScope())
            {
                try
                {
                    studioDictionary = (StudioDictionary)StudioSerializer.Deserialize(XmlReader.Create(studio, readerSettings));
                    
                    var dictGuid = studioDictionary.DictGuidKey;

                    logger.WriteTraceLog(LogLevel.Trace, m => m("数据字典服务xml反序列化成功 字典fullcode为{0}", dictGuid));
                    DictionaryInfo dict = new DictionaryInfo();
                    dict.DictGlobalCode = dictGuid;
                    // CatgGuid is only the fallback module code; the dotted-key rule below
                    // overrides it.
                    dict.ModuleFullCode = studioDictionary.CatgGuid;
                    dict.DictKeyType = studioDictionary.DictKeyType;
                    dict.DictValueType = studioDictionary.DictValueType;
                    dict.DictAliasCode = studioDictionary.DictAliaskey;

                    // The module code is taken from the text before the first dot of the
                    // dictionary key, e.g. "Sales.OrderType" gives "Sales"; a key without a dot
                    // keeps CatgGuid.
                    if (studioDictionary.DictGuidKey.Contains('.'))
                    {
                        dict.ModuleFullCode = studioDictionary.DictGuidKey.Split('.')[0];
                    }
                    // The dictionary-level strings use the dictionary key itself as their string
                    // ID.
                    addFlag = InsertMultiLang(dictGuid, studioDictionary.MultiLangProperties);
                    logger.WriteTraceLog(LogLevel.Trace, m => m("添加字典多语言信息结果为{0}", addFlag));
                    // An existing dictionary is left as it is and does not lower the flag; only a
                    // missing one is inserted.
                    if (Bll.Dictionary.GetSingleDictionaryInfoByGuid(dictGuid) == null)
                    {
                        // The &= operator does not short-circuit, so later steps still run after a
                        // failure; the flag only decides whether the transaction commits.
                        addFlag &= Bll.Dictionary.Insert(dict);
                    }
                    logger.WriteTraceLog(LogLevel.Trace, m => m("添加字典结果为{0}", addFlag));
                    if (studioDictionary.AllRootDataItem != null && studioDictionary.AllRootDataItem.Count > 0)
                    {
                        addFlag &= AddDictItem(dictGuid, studioDictionary.AllRootDataItem);
                        logger.WriteTraceLog(LogLevel.Trace, m => m("添加字典数据项结果为{0}", addFlag));
                    }
                    // A false flag skips Complete, so every write above is rolled back, and the
                    // method returns false to the caller instead of throwing.
                    if (addFlag)
                    {
                        sco.Complete();
                        logger.WriteTraceLog(LogLevel.Trace, "Studio调用数据字典服务成功");
                    }
                }
                catch (Exception ex)
                {
                    addFlag = false;
                    sco.Dispose();
                    // Any failure, including malformed XML, reaches the caller as a new exception
                    // that carries only the original message.
                    throw new Exception(ex.Message);
                }
            }

            return addFlag;
        }

        /// <summary>
        /// 插入多语言信息
        /// </summary>
        /// <param name="stringID"></param>
        /// <param name="list"></param>
        private bool InsertMultiLang(string stringID, List<MultiLangInfo> list)
        {
            // Writes one resource string per language entry under the dictionary-service domain,
            // keyed by stringID and the culture's LCID; a null or empty list writes nothing and
            // returns true.
            bool flag = true;
            if (list != null && list.Count > 0)
            {
                foreach (MultiLangInfo detail in list)
                {
                    var info = LocalLangFactory.GetEmptyResourceStringInfo();
                    info.LangResDomainID = DictItem.GetDictionaryServiceLangResDomain();
                    info.StringID = stringID;
                    // The language name is resolved as a .NET culture name, e.g. "zh-CN" yields
                    // LCID 2052, which becomes the stored LangID.
                    var langCultureInfo =  System.Globalization.CultureInfo.GetCultureInfo(detail.LangName);
                    if (langCultureInfo != null)
                    {
                        info.LangID = langCultureInfo.LCID;
                    }
                    // Missing texts are stored as empty strings rather than null.
                    info.ResValue = detail.Value ?? "";
                    info.ResDesc = detail.Desc ?? "";
                    info.DefaultValue = detail.DefaultValue ?? "";
                    info.DefaultDesc = detail.DefaultDesc ?? "";
                    // A string that already exists for this domain, ID and language is kept
                    // unchanged and still counts as success.
                    if (LocalLangFactory.GetDbResourceManager().GetResourceString(DictItem.GetDictionaryServiceLangResDomain(),
                        stringID,
                        info.LangID) == null)
                    {
                        flag &= LocalLangFactory.GetDbResourceManager().Insert(info);
                    }
                }
            }
            return flag;
        }

        /// <summary>
        /// 添加字典项
        /// </summary>
        /// <param name="dictGuid"></param>
        /// <param name="list"></param>
        /// <param name="parentDataItem"></param>
        /// <returns></returns>
        private bool AddDictItem(string dictGuid, List<StudioDataItem> list, DictItemInfo parentDataItem = null)
        {
            // Walks the item tree depth-first. Each item and its strings are inserted, then the
            // method recurses into the item's children with that item as parent. A null or empty
            // list returns true.
            bool flag = true;
            if (list != null && list.Count > 0)
            {
                foreach (StudioDataItem DataItemDetail in list)
                {
                    DictItemInfo DataItem = new DictItemInfo();
                    string dictItemGuid = DataItemDetail.DictItemGuid;
                    // Root items get an empty parent code; children carry their parent's
                    // DictItemGlobalCode, which is what links the tree together.
                    DataItem.ParentDictItemGlobalCode = parentDataItem == null ? "" : parentDataItem.DictItemGlobalCode;
                    DataItem.DictItemGlobalCode = dictItemGuid;
                    DataItem.DictGlobalCode = dictGuid;
                    DataItem.ItemKey = DataItemDetail.ItemKey;

                    // An existing item is not re-inserted, but its strings and its children are
                    // still processed.
                    if (Bll.DictItem.GetSingleDictItemById(dictItemGuid) == null)
                    {
                        flag &= Bll.DictItem.Insert(DataItem);
                    }
                    flag &= InsertMultiLang(dictItemGuid, DataItemDetail.MultiLangProperties);
                    if (DataItemDetail.AllRootSubDataItem != null && DataItemDetail.AllRootSubDataItem.Count > 0)
                    {
                        // Passing the freshly built DataItem as parent is enough, because only its
                        // DictItemGlobalCode is read.
                        flag &= AddDictItem(dictGuid, DataItemDetail.AllRootSubDataItem, DataItem);
                    }
                }
            }
            return flag;
        }
    }
}
