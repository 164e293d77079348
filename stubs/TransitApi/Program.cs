// Replacement for the app's transit services: starts the server on the URL given, http://127.0.0.1:5080 by default.
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;

namespace TransitApi
{
    public class Program
    {
        public static void Main(string[] args)
        {
            WebApplication app = TransitServer.Start(args.Length > 0 ? args[0] : "http://127.0.0.1:5080");
            app.WaitForShutdown();
        }
    }
}
