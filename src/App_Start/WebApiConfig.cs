/*
 * Adds the conventional Web API route at startup, through GlobalConfiguration.Configure; for
 * example, api/values/5 selects the values controller with id 5.
 */
using System.Web.Http;

namespace ReqRespTagDetails
{
    public static class WebApiConfig
    {
        /// <summary>
        /// Maps api/{controller}/{id}, the id optional.
        /// </summary>
        public static void Register(HttpConfiguration config)
        {
            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );
        }
    }
}
