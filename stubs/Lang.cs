// Stand-in for the platform's language resource service: the resource strings lie in the program's
// own database (table LangResource) and go through its data helper, so they share its transactions.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using VALRELIO.Services.Dictionary.Bll;
using VALRELIO.Services.Lang.Model;

namespace VALRELIO.Services.Lang.Model
{
    public class ResourceStringInfo
    {
        public string LangResDomainID { get; set; }
        public string StringID { get; set; }
        public int LangID { get; set; }
        public string ResValue { get; set; }
        public string ResDesc { get; set; }
        public string DefaultValue { get; set; }
        public string DefaultDesc { get; set; }
    }
}

namespace VALRELIO.Services.Lang
{
    public static class LangContext
    {
        private static readonly int[] PortalLanguageIDs = { 9, 2052, 1028 };

        /// <summary>
        /// The LCID of the request's UI culture (Web.config takes it from the browser's language), or of
        /// its nearest parent that is one of the portal's languages (en-US gives 9, the portal's English).
        /// </summary>
        public static int CurrentUserPreferenceLanguageID
        {
            get
            {
                var culture = Thread.CurrentThread.CurrentUICulture;
                while (!PortalLanguageIDs.Contains(culture.LCID) && !culture.Parent.Equals(CultureInfo.InvariantCulture))
                {
                    culture = culture.Parent;
                }
                return culture.LCID;
            }
        }
    }

    public static class LocalLangFactory
    {
        public static ResourceStringInfo GetEmptyResourceStringInfo()
        {
            return new ResourceStringInfo();
        }

        public static DbResourceManager GetDbResourceManager()
        {
            return new DbResourceManager();
        }
    }

    public class DbResourceManager
    {
        /// <summary>
        /// The stored value ("" where it is empty), or null where none is stored.
        /// </summary>
        public string GetResourceString(string domainId, string stringId, int langId)
        {
            return SqlHelper.Query("SELECT ResValue FROM LangResource WHERE LangResDomainID = @p0 AND StringID = @p1 AND LangID = @p2",
                r => r[0] as string ?? "", domainId, stringId, langId).FirstOrDefault();
        }

        public bool Insert(ResourceStringInfo info)
        {
            return Write("INSERT", info);
        }

        public void BatchInsert(List<ResourceStringInfo> list)
        {
            list.ForEach(info => Write("INSERT", info));
        }

        /// <summary>
        /// Writes each over the stored one, adding it where none is stored.
        /// </summary>
        public void BatchUpdate(List<ResourceStringInfo> list)
        {
            list.ForEach(info => Write("INSERT OR REPLACE", info));
        }

        public void Delete(string domainId, string stringId)
        {
            SqlHelper.Execute("DELETE FROM LangResource WHERE LangResDomainID = @p0 AND StringID = @p1", domainId, stringId);
        }

        private static bool Write(string verb, ResourceStringInfo info)
        {
            return SqlHelper.Execute(verb + " INTO LangResource (LangResDomainID, StringID, LangID, ResValue, ResDesc, DefaultValue, DefaultDesc) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6)",
                info.LangResDomainID, info.StringID, info.LangID, info.ResValue, info.ResDesc, info.DefaultValue, info.DefaultDesc) == 1;
        }
    }
}
