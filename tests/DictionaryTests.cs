/*
 * Drives the running program end to end over HTTP. Each test imports a dictionary through the SOAP
 * service under its own code HR.<name>, then reads it back through the ajax handlers and the
 * service, or saves changes through dictitemadd.ashx. Some checks read the SQLite file directly
 * through Scalar. The static constructor waits for the site, makes one service call so the
 * database exists, then seeds the categories the tree tests rely on. Tests run one at a time
 * because they share the server, its database and Web.config.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Mono.Data.Sqlite;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VALRELIO.Services.Dictionary.Tests
{
    /// <summary>
    /// Speaks HTTP to the program that test.sh started (PORT) over its own copy of src/ (APP_ROOT).
    /// </summary>
    public class DictionaryTests
    {
        /// <summary>
        /// {0} is the code suffix and {1} the language of item A's value. Item B nests under A, and
        /// the dictionary name comes in zh-CN and en.
        /// </summary>
        private const string Studio = "<StudioDictionary><DictGuidKey>HR.{0}</DictGuidKey><CatgGuid>X</CatgGuid><MultiLangProperties>"
            + "<MultiLangInfo><LangName>zh-CN</LangName><Value>名{0}</Value></MultiLangInfo><MultiLangInfo><LangName>en</LangName><Value>Name{0}</Value></MultiLangInfo>"
            + "</MultiLangProperties><AllRootDataItem><StudioDataItem><DictItemGuid>HR.{0}.A</DictItemGuid><ItemKey>A</ItemKey><MultiLangProperties>"
            + "<MultiLangInfo><LangName>{1}</LangName><Value>甲</Value></MultiLangInfo></MultiLangProperties><AllRootSubDataItem><StudioDataItem>"
            + "<DictItemGuid>HR.{0}.B</DictItemGuid><ItemKey>B</ItemKey></StudioDataItem></AllRootSubDataItem></StudioDataItem></AllRootDataItem></StudioDictionary>";
        private static readonly string Root = Environment.GetEnvironmentVariable("APP_ROOT");
        /// <summary>
        /// Redirects are not followed, so the permission test sees the 302 itself.
        /// </summary>
        private static readonly HttpClient Http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false })
        {
            BaseAddress = new Uri("http://127.0.0.1:" + Environment.GetEnvironmentVariable("PORT") + "/")
        };

        static DictionaryTests()
        {
            WaitFor("Index.aspx");
            // Has to come before the INSERT: the call makes the program open its database, which
            // creates the file and tables on first use.
            Post("Services/DictionaryService.asmx/GetAllRootCategories");
            // Category 1, with module HR, is a root and category 2 is its child; imported
            // HR.<name> dictionaries are expected under category 1.
            Scalar("INSERT INTO Category (ID, ParentID, ModuleCode, CatgName) VALUES (1, 0, 'HR', '人事'), (2, 1, 'HR.Pay', '薪资')", "");
        }

        [Fact]
        public void PageRendersWithPermissionAndRedirectsWithout()
        {
            string config = Path.Combine(Root, "Web.config"), granted = File.ReadAllText(config);
            Assert.Equal(200, WaitFor("Index.aspx"));
            // Removing the permission code revokes the grant. ASP.NET restarts the application
            // when Web.config changes, so the status is polled until the 302 appears.
            File.WriteAllText(config, granted.Replace("VALRELIO.Services.Dictionary.DictManagement.DictManagement", ""));
            try
            {
                Assert.Equal(302, WaitFor("Index.aspx", 302));
                Assert.EndsWith("/Portal/Error/NoAuthPage.htm", Http.GetAsync("Index.aspx").Result.Headers.Location.ToString());
                Assert.Equal(200, WaitFor("Portal/Error/NoAuthPage.htm"));
            }
            finally
            {
                // Restores the grant and waits for the page, so later tests see the granted state.
                File.WriteAllText(config, granted);
                WaitFor("Index.aspx", 200);
            }
        }

        [Fact]
        public void TreeListsCategoriesThenDictionariesInTheBrowsersLanguage()
        {
            Import("Tree");
            // Only root categories appear at the root, with their ids sent as strings.
            Assert.Equal("[{\"id\":\"1\",\"text\":\"人事\",\"leaf\":false,\"typeID\":\"catg\"}]", Post("ajax/lefttree.ashx", "node", "root", "typeID", "root"));
            Assert.Contains("{\"id\":\"HR.Tree\",\"text\":\"名Tree\",\"leaf\":true,\"icon\":\"images/VALRELIO_datatable.png\",\"typeID\":\"dict\"}",
                Post("ajax/lefttree.ashx", "node", "1", "typeID", "catg"));
            // The odd first argument is the Accept-Language header. In English the dictionary
            // shows its en name, and the list ends with subcategory 2, so dictionaries come first.
            string english = Post("ajax/lefttree.ashx", "en-US,en", "node", "1", "typeID", "catg");
            Assert.Contains("\"id\":\"HR.Tree\",\"text\":\"NameTree\"", english);
            Assert.EndsWith("{\"id\":\"2\",\"text\":\"薪资\",\"leaf\":false,\"typeID\":\"catg\"}]", english);
        }

        [Fact]
        public void DetailsGiveNamesPerLanguageAndNothingWithoutId()
        {
            Import("Details");
            // The default zh-CN header gives Chinese labels. Only EN and CN names appear because
            // the import supplied zh-CN and en; the missing TW is left out.
            Assert.Equal("{success:true,data:{\"catg\":\"HR\",\"IsSystem\":\"自定义\",\"StopFlag\":\"启用\",\"DictCode\":\"HR.Details\",\"DictName\":{\"EN\":\"NameDetails\",\"CN\":\"名Details\"},\"DictDesc\":{\"EN\":\"\",\"CN\":\"\"}}}",
                Post("ajax/LoadDictionary.ashx?id=HR.Details"));
            // With no id the handler returns an empty data object rather than an error.
            Assert.Equal("{success:true,data:{}}", Post("ajax/LoadDictionary.ashx"));
        }

        [Fact]
        public void ItemListGivesItemsAndZeroForNone()
        {
            Import("List");
            string list = Post("ajax/GetDictItem.ashx", "id", "HR.List");
            // Both items are listed flat, child B included. Item A's value was imported in en, so
            // it fills the EN slot.
            Assert.StartsWith("{success:true,total:2,root:[{\"ItemValue\":{\"EN\":\"甲\"}", list);
            Assert.Contains("\"ItemKey\":\"B\",\"DictItemGlobalCode\":\"HR.List.B\"", list);
            Assert.Equal("{success:true,total:0,root:[]}", Post("ajax/GetDictItem.ashx", "id", "HR.None"));
        }

        [Fact]
        public void SaveStoresNamesAndNewItems()
        {
            Import("Save");
            // The new key ' C ' is expected back trimmed as C.
            Assert.Equal("{success:true,msg:'保存成功'}", Save("Save", "Saved", "[{'State':'new','DictGlobalCode':'HR.Save','ItemKey':' C ','DictItemGlobalCode':'HR.Save.C','ItemValue':{'EN':'Cee','CN':'丙','TW':'丙'},'ItemDesc':{}}]"));
            Assert.Contains("\"id\":\"HR.Save\",\"text\":\"Saved\"", Post("ajax/lefttree.ashx", "en", "node", "1", "typeID", "catg"));
            Assert.Contains("\"DictName\":{\"EN\":\"Saved\",\"TW\":\"Saved\",\"CN\":\"Saved\"}", Post("ajax/LoadDictionary.ashx?id=HR.Save"));
            Assert.Contains("{\"ItemValue\":{\"EN\":\"Cee\",\"TW\":\"丙\",\"CN\":\"丙\"},\"ItemDesc\":{},\"DictGlobalCode\":\"HR.Save\",\"ItemKey\":\"C\"",
                Post("ajax/GetDictItem.ashx", "id", "HR.Save"));
        }

        [Fact]
        public void SaveEditsDeletesAndRollsBackADuplicateKey()
        {
            Import("Edit");
            long a = Id("HR.Edit.A"), b = Id("HR.Edit.B");
            // A's code changes to HR.Edit.A2 and B's DispOrder to 1, each item found by its row
            // ID.
            Assert.Equal("{success:true,msg:'保存成功'}", Save("Edit", "Edited", "[{'State':'edit','ID':" + a + ",'ItemKey':'A','DictItemGlobalCode':'HR.Edit.A2','ItemValue':{'EN':'Ay'},'ItemDesc':{}},"
                + "{'State':'edit','ID':" + b + ",'ItemKey':'B','DictItemGlobalCode':'HR.Edit.B','DispOrder':1,'ItemValue':{'EN':'Bee'},'ItemDesc':{}}]"));
            string list = Post("ajax/GetDictItem.ashx", "id", "HR.Edit");
            Assert.Contains("{\"ItemValue\":{\"EN\":\"Ay\"},\"ItemDesc\":{},\"DictGlobalCode\":\"HR.Edit\",\"ItemKey\":\"A\",\"DictItemGlobalCode\":\"HR.Edit.A2\"", list);
            Assert.Contains("{\"ItemValue\":{\"EN\":\"Bee\"},\"ItemDesc\":{},\"DictGlobalCode\":\"HR.Edit\",\"ItemKey\":\"B\"", list);
            // After a code is renamed, no strings may remain under the old code.
            Assert.Equal(0L, Scalar("SELECT count(*) FROM LangResource WHERE StringID = @p", "HR.Edit.A"));

            Assert.Equal("{success:true,msg:'保存成功'}", Save("Edit", "Edited", "[{'State':'del','ID':" + a + ",'DictItemGlobalCode':'HR.Edit.A2'}]"));
            list = Post("ajax/GetDictItem.ashx", "id", "HR.Edit");
            Assert.StartsWith("{success:true,total:1,", list);
            // Deleting an item removes its strings too.
            Assert.Equal(0L, Scalar("SELECT count(*) FROM LangResource WHERE StringID = @p", "HR.Edit.A2"));

            // The edit to B and a new item reusing key B go in one save. The duplicate fails the
            // whole save, so the items and the dictionary name stay as they were, showing that one
            // transaction spans both.
            Assert.Equal("{success:false,msg:'保存失败,数据库已存在相同的键'}", Save("Edit", "Lost", "[{'State':'edit','ID':" + b + ",'ItemKey':'B','DictItemGlobalCode':'HR.Edit.B','ItemValue':{'EN':'Lost'},'ItemDesc':{}},"
                + "{'State':'new','DictGlobalCode':'HR.Edit','ItemKey':'B','DictItemGlobalCode':'HR.Edit.C','ItemValue':{},'ItemDesc':{}}]"));
            Assert.Equal(list, Post("ajax/GetDictItem.ashx", "id", "HR.Edit"));
            Assert.Contains("\"EN\":\"Edited\"", Post("ajax/LoadDictionary.ashx?id=HR.Edit"));
        }

        [Fact]
        public void ImportStoresADictionaryOnce()
        {
            // Importing the same dictionary twice must succeed both times without adding rows.
            Assert.Contains("<AddDictionaryResult>true</AddDictionaryResult>", Import("Once"));
            Assert.Contains("<AddDictionaryResult>true</AddDictionaryResult>", Import("Once"));
            Assert.Equal(6L, Stored("Once"));
            Save("Once", "Once", "[{'State':'edit','ID':" + Id("HR.Once.A") + ",'ItemKey':'A','DictItemGlobalCode':'HR.Once.A','ItemValue':{'EN':'Ay'},'ItemDesc':{}}]");
            Assert.Contains("<AddDictionaryResult>true</AddDictionaryResult>", Import("Once", "zh-CN"));
            Assert.Equal(9L, Stored("Once"));
        }

        [Fact]
        public void ImportWithAnUnknownLanguageFailsAndStoresNothing()
        {
            // An unknown language name draws a SOAP fault, and none of the dictionary's rows may
            // remain, so the import is all or nothing.
            Assert.Contains("<soap:Fault>", Import("Bad", "no-such-language"));
            Assert.Equal(0L, Stored("Bad"));
        }

        [Fact]
        public void ReadGivesTheDictionaryWholeAndNothingWhenUnknown()
        {
            Import("Read");
            // Whitespace between tags is removed so the checks ignore indentation.
            string read = Regex.Replace(Post("Services/DictionaryService.asmx/GetDictionaryByGuid", "guid", "HR.Read"), @">\s+<", "><");
            Assert.Contains("<LangName>zh-CN</LangName><Value>名Read</Value>", read);
            // B's nesting under A in the Studio XML comes back as its ParentDictItemGlobalCode.
            Assert.Contains("<DictItemGlobalCode>HR.Read.B</DictItemGlobalCode><ParentDictItemGlobalCode>HR.Read.A</ParentDictItemGlobalCode>", read);
            Assert.Contains("<Value>甲</Value>", read);
            // An unknown code gives a nil result rather than a fault.
            Assert.Contains("xsi:nil=\"true\"", Post("Services/DictionaryService.asmx/GetDictionaryByGuid", "guid", "HR.Unknown"));
        }

        [Fact]
        public void RootCategoriesLeaveSubCategoriesOut()
        {
            string roots = Regex.Replace(Post("Services/DictionaryService.asmx/GetAllRootCategories"), @">\s+<", "><");
            Assert.Contains("<ID>1</ID><CatgName>人事</CatgName>", roots);
            // Category 2 has ParentID 1, so it must not be among the roots.
            Assert.DoesNotContain("薪资", roots);
        }

        private static string Import(string code, string itemLanguage = "en")
        {
            // Sends a SOAP 1.1 request in which the Studio XML travels escaped, as the text of
            // studioXmlInfo.
            var request = new HttpRequestMessage(HttpMethod.Post, "Services/DictionaryService.asmx");
            request.Headers.Add("SOAPAction", "\"http://dictionary.example/AddDictionary\"");
            request.Content = new StringContent("<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><AddDictionary xmlns=\"http://dictionary.example/\"><studioXmlInfo>"
                + SecurityElement.Escape(string.Format(Studio, code, itemLanguage)) + "</studioXmlInfo></AddDictionary></soap:Body></soap:Envelope>", Encoding.UTF8, "text/xml");
            return Http.SendAsync(request).Result.Content.ReadAsStringAsync().Result;
        }

        private static string Save(string code, string name, string items)
        {
            // The same name goes into all three languages, for both the value and the description.
            string names = "{'EN':'" + name + "','CN':'" + name + "','TW':'" + name + "'}";
            return Post("ajax/dictitemadd.ashx", "DictItems", items, "DictGlobalCode", "HR." + code, "MultiLangValue", names, "MultiLangDesc", names);
        }

        /// <summary>
        /// Posts the form fields (name, value, ...); an odd first argument is the browser's language.
        /// </summary>
        private static string Post(string path, params string[] fields)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, path);
            // The language defaults to zh-CN. With an odd count the first field is the language
            // and is skipped, so Post(p, "en", "node", "1") sends node=1 in English.
            request.Headers.Add("Accept-Language", fields.Length % 2 == 1 ? fields[0] : "zh-CN");
            var pairs = fields.Skip(fields.Length % 2).ToArray();
            // A repeated field name would make ToDictionary throw.
            request.Content = new FormUrlEncodedContent(Enumerable.Range(0, pairs.Length / 2)
                .ToDictionary(i => pairs[2 * i], i => pairs[2 * i + 1]));
            return Http.SendAsync(request).Result.Content.ReadAsStringAsync().Result;
        }

        private static int WaitFor(string path, int status = 200)
        {
            // Makes up to 120 tries, 500 ms apart, so about a minute. The sleep sits in the loop's
            // step, so it follows failed and thrown tries alike.
            for (int i = 0; i < 120; i++, Thread.Sleep(500))
            {
                try
                {
                    var code = (int)Http.GetAsync(path).Result.StatusCode;
                    // The last try returns whatever status came back, for the caller to compare; 0
                    // means that last try threw.
                    if (code == status || i == 119)
                    {
                        return code;
                    }
                }
                catch (AggregateException)
                {
                }
            }
            return 0;
        }

        private static long Id(string itemCode)
        {
            // Gives 0 when no item has the code, through the ?? in Scalar.
            return Scalar("SELECT ID FROM DictItem WHERE DictItemGlobalCode = @p", itemCode);
        }

        private static long Stored(string code)
        {
            // Sums the rows of the three tables whose code starts with HR.<code>.
            // ImportStoresADictionaryOnce expects the same 6 after the first and second imports.
            return Scalar("SELECT (SELECT count(*) FROM Dictionary WHERE DictGlobalCode LIKE @p) + (SELECT count(*) FROM DictItem WHERE DictGlobalCode LIKE @p)"
                + " + (SELECT count(*) FROM LangResource WHERE StringID LIKE @p)", "HR." + code + "%");
        }

        private static long Scalar(string sql, string value)
        {
            // Opens the database file directly, outside the program and its transactions.
            using (var conn = new SqliteConnection("Data Source=" + Path.Combine(Root, "App_Data", "Dictionary.db")))
            using (var cmd = new SqliteCommand(sql, conn))
            {
                conn.Open();
                cmd.Parameters.AddWithValue("@p", value);
                // ExecuteScalar gives null when no row comes back, as for an INSERT or an unknown
                // code, and that becomes 0.
                return Convert.ToInt64(cmd.ExecuteScalar() ?? 0L);
            }
        }
    }
}
