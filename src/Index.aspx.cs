/*
 * Guards the dictionary management page. On every load it asks the auth service whether the
 * current user holds the dictionary-management permission code, and it sends users without that
 * permission to the no-permission page.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using VALRELIO.Runtime.Biz.Service;
using VALRELIO.Auth.Biz.Services;

namespace VALRELIO.Services.Dictionary.Web
{
    public partial class Index : System.Web.UI.Page
    {
        protected VALRELIO.Runtime.WebControls.ResourceManager resourceManager;

        protected void Page_Load(object sender, EventArgs e)
        {
            string authCode = "VALRELIO.Services.Dictionary.DictManagement.DictManagement";

            var authService = ServiceFactory.GetService<IAuthAPIService>();

            bool hasPermission = authService.HasPermission(authCode);
            // Only a failed check redirects; a permitted user falls through and the page renders
            // normally.
            if (!hasPermission)
            {
                Response.Redirect("~/Portal/Error/NoAuthPage.htm");
                Response.End();
            }
        }
    }
}
