/*
 * Handlers for the ASP.NET application and session lifecycle events. Every handler body is empty,
 * so application start and end, unhandled errors, and session start and end get only the
 * framework's default behaviour.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.Security;
using System.Web.Profile;

namespace Mimero.Blog
{
    public class global_asax : HttpApplication
    {
        void Application_Start(object sender, EventArgs e)
        {

        }

        void Application_End(object sender, EventArgs e)
        {
        }

        void Application_Error(object sender, EventArgs e)
        {
        }

        void Session_Start(object sender, EventArgs e)
        {
        }

        void Session_End(object sender, EventArgs e)
        {
        }
    }
}
