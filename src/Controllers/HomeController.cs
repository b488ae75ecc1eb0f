/*
 * Serves the MVC home page: it sets the page title and renders the default view.
 */
using System.Web.Mvc;

namespace ReqRespTagDetails.Controllers
{
    public class HomeController : Controller
    {
        public ActionResult Index()
        {
            ViewBag.Title = "Home Page";

            return View();
        }
    }
}
