// The host's part for the token endpoint: each request to /oauth/access_token goes to the web
// procedure agamoauth20getaccesstoken, which writes the whole reply itself.
using GeneXus.Security.API;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;

WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
builder.WebHost.ConfigureKestrel(options => options.AllowSynchronousIO = true);
WebApplication app = builder.Build();
app.Map("/oauth/access_token", (HttpContext httpContext) => new agamoauth20getaccesstoken().ProcessRequest(httpContext));
app.Run();
