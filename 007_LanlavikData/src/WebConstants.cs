/*
 * Static, assignable strings describing the web folder layout: the API directory, the client
 * folder one level above it, an app domain name and the default file served.
 */
using System;
using System.IO;

namespace Lanlavik.Data
{
    static class WebConstants
    {
        public static string WebApiDirectoryPath = Path.Combine("Web", "Server");

        public static string WebApplicationDirectoryPathRelativeToWebApi = Path.Combine("..", "ClientWeb");
        public static string WebApplicationDirectoryName = "ClientWeb";

        public static string WebServersAppDomainName = "Web AppDomain";

        public static string WebFileServerDefaultFileName = "index.html";

    }   
}
