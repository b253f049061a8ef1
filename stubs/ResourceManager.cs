// Stand-in for the portal's ResourceManager control, which loads the page's script resources on the
// portal; here it is a plain control that renders nothing.
namespace VALRELIO.Runtime.WebControls
{
    public class ResourceManager : System.Web.UI.Control
    {
    }
}
