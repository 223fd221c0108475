/*
 * Sets up the web host's services and request pipeline. Controllers are registered, and CORS lets
 * loopback origins call them with credentials and any method or header.
 */
using System;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
//https://docs.microsoft.com/en-us/aspnet/core/security/cors?view=aspnetcore-3.1

namespace XUpdater
{
    public class Startup
    {
        public Startup(IConfiguration configuration)
        {
            Configuration = configuration;
        }

        public IConfiguration Configuration { get; }

        // This method gets called by the runtime. Use this method to add services to the container.
        public void ConfigureServices(IServiceCollection services)
        {
            // The CORS services must be registered for UseCors in Configure to work.
            services.AddCors();
            services.AddControllers();
        }

        // This method gets called by the runtime. Use this method to configure the HTTP request pipeline.
        public void Configure(IApplicationBuilder app, IWebHostEnvironment env)
        {
            // UseCors sits between UseRouting and UseEndpoints so the policy applies to the routed
            // controller endpoints.
            app.UseRouting();
            app.UseCors(x => x
                .AllowAnyMethod()
                .AllowAnyHeader()
                .SetIsOriginAllowed(origin => Uri.TryCreate(origin, UriKind.Absolute, out Uri uri) && uri.IsLoopback)
                .AllowCredentials());

            app.UseAuthentication();
            app.UseAuthorization();

            app.UseEndpoints(x => x.MapControllers());
        }
    }
}
