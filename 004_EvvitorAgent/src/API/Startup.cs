/*
 * Configures the ASP.NET Core host: MVC with endpoint routing off, PascalCase JSON that leaves out
 * nulls, and a conventional default route. It also holds the static agent that every
 * EvvitorApiController copies in its constructor. OwinHello writes a fixed plain-text reply
 * straight into an OWIN environment dictionary.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.AspNetCore.Mvc;

using Obrovio.Common;
using Obrovio.Common.Security;
using Obrovio.Common.Security.Auditing;

using Obrovio.CMS.WebApi;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Primitives;

namespace Evvitor.Agent.API
{
    public class Startup
    {
        /// <summary>
        /// Must be set before requests arrive, since controller constructors read it.
        /// </summary>
        public static IAgent Agent { get; set; }

        public void ConfigureServices(IServiceCollection services)
        {
            // Endpoint routing is turned off so the UseMvc route mapping in Configure is allowed.
            services.AddMvc(op => op.EnableEndpointRouting = false);
            services.AddRouting();

            services
                .AddControllers(options =>
                {

                })
                .ConfigureApiBehaviorOptions(options =>
                {
                    //wyłączam wewnętrzny walidator komunikatów model state invalid 
                    options.SuppressModelStateInvalidFilter = true;
                })
                .AddJsonOptions(options =>
                {
                    // we nie use Camel => Pascal
                    options.JsonSerializerOptions.PropertyNamingPolicy = null;
                    // Properties whose value is null are left out of the serialized JSON instead
                    // of written as null.
                    options.JsonSerializerOptions.IgnoreNullValues = true;
                });
        }

        public void Configure(IApplicationBuilder appBuilder)
        {
            appBuilder.UseRouting();

            // Conventional fallback route; the attribute routes on the controllers apply alongside
            // it.
            appBuilder.UseMvc(op => op.MapRoute(name: "DefaultApi", template: "api/{controller}/{id?}"));
        }

        public Task OwinHello(IDictionary<string, object> environment)
        {
            string responseText = "Hello World via OWIN";
            byte[] responseBytes = Encoding.UTF8.GetBytes(responseText);

            // OWIN Environment Dictionary
            Stream responseStream = (Stream)environment["owin.ResponseBody"];
            var responseHeaders = (IDictionary<string, string[]>)environment["owin.ResponseHeaders"];

            // Finish response
            responseHeaders["Content-Length"] = new string[] { responseBytes.Length.ToString(CultureInfo.InvariantCulture) };
            responseHeaders["Content-Type"] = new string[] { "text/plain" };
            return responseStream.WriteAsync(responseBytes, 0, responseBytes.Length);
        }
    }
}
