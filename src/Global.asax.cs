using System.Web.Http;
using System.Web.Routing;

namespace ReqRespTagDetails
{
    /// <summary>
    /// Registers the Web API and MVC routes when the application starts.
    /// </summary>
    public class WebApiApplication : System.Web.HttpApplication
    {
        protected void Application_Start()
        {
            GlobalConfiguration.Configure(WebApiConfig.Register);
            RouteConfig.RegisterRoutes(RouteTable.Routes);
        }
    }
}
