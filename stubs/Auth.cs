// Stand-in for the portal's service container and permission service (a sign-in service is not
// rebuilt here): ServiceFactory creates the implementation that Web.config's appSettings name for an
// interface, and AuthAPIService grants the codes listed in the appSetting GrantedAuthCodes.
using System;
using System.Configuration;
using System.Linq;

namespace VALRELIO.Runtime.Biz.Service
{
    public static class ServiceFactory
    {
        public static T GetService<T>()
        {
            return (T)Activator.CreateInstance(Type.GetType(ConfigurationManager.AppSettings[typeof(T).FullName], true));
        }
    }
}

namespace VALRELIO.Auth.Biz.Services
{
    public interface IAuthAPIService
    {
        bool HasPermission(string authCode);
    }

    public class AuthAPIService : IAuthAPIService
    {
        public bool HasPermission(string authCode)
        {
            return (ConfigurationManager.AppSettings["GrantedAuthCodes"] ?? "").Split(',').Contains(authCode);
        }
    }
}
