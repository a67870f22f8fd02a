namespace Lanlavik.Progiciel.Web.Http
{
    /// <summary>
    /// The progiciel's web application: the base type that the web server's loader looks for in
    /// IP.Web.Http.dll. An application's web project derives its own WebApiApplication from it;
    /// without one, this class sets the web server up.
    /// </summary>
    public class WebApiApplication : Lanlavik.Web.Http.WebApiApplicationBase
    {
    }
}
