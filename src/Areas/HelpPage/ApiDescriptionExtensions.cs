/*
 * Builds an identifier for a Web API action from its HTTP method, its route path with slashes
 * turned to hyphens and braces dropped, and the key names of any query template.
 */
using System;
using System.Text;
using System.Web.Http.Description;

namespace ReqRespTagDetails.Areas.HelpPage
{
    public static class ApiDescriptionExtensions
    {
        /// <summary>
        /// Gets the friendly identifier for the given <see cref="ApiDescription"/>.
        /// </summary>
        /// <param name="description">The <see cref="ApiDescription"/>.</param>
        /// <returns>The friendly identifier for the <see cref="ApiDescription"/>.</returns>
        public static string GetFriendlyId(this ApiDescription description)
        {
            string path = description.RelativePath;
            // Text before the first '?' is the route path; a second part, if present, is parsed
            // only for its key names.
            string[] urlParts = path.Split('?');
            string localPath = urlParts[0];
            string queryKeyString = null;
            if (urlParts.Length > 1)
            {
                string query = urlParts[1];
                string[] queryKeys = System.Web.HttpUtility.ParseQueryString(query).AllKeys;
                queryKeyString = string.Join("_", queryKeys);
            }

            // Example: GET with api/items/{id}?page={p}&sort.by={s} gives
            // GET-api-items-id_page_sort-by; keys are joined by underscores, values are dropped,
            // and dots in keys become hyphens.
            StringBuilder friendlyPath = new StringBuilder();
            friendlyPath.AppendFormat("{0}-{1}",
                description.HttpMethod.Method,
                localPath.Replace("/", "-").Replace("{", string.Empty).Replace("}", string.Empty));
            if (queryKeyString != null)
            {
                friendlyPath.AppendFormat("_{0}", queryKeyString.Replace('.', '-'));
            }
            return friendlyPath.ToString();
        }
    }
}
