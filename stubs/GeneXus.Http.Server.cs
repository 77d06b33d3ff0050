// Stand-in for the runtime's HTTP request and response: they read and write the ASP.NET Core
// request that the context serves.
using System.Text;
using GeneXus.Application;
using Microsoft.AspNetCore.Http;
namespace GeneXus.Http.Server
{
	public class GxHttpRequest
	{
		private readonly IGxContext context;

		public GxHttpRequest( IGxContext context )
		{
			this.context = context;
		}

		private HttpRequest Request { get { return context.HttpContext?.Request; } }

		public string Method { get { return Request?.Method ?? ""; } }

		public short Secure { get { return context.GetHttpSecure(); } }

		/// <summary>The form value, else the query value, else "".</summary>
		public string GetValue( string name )
		{
			if ( Request == null )
			{
				return "";
			}
			string value = Request.HasFormContentType ? Request.Form[name].ToString() : "";
			return value != "" ? value : Request.Query[name].ToString();
		}

		public string GetHeader( string name )
		{
			return Request?.Headers[name].ToString() ?? "";
		}
	}

	public class GxHttpResponse
	{
		private readonly IGxContext context;

		public GxHttpResponse( IGxContext context )
		{
			this.context = context;
		}

		public HttpResponse Response { get { return context.HttpContext?.Response; } }

		public void AppendHeader( string name, string value )
		{
			Response.Headers.Append(name, value);
		}

		public void AddString( string text )
		{
			byte[] bytes = Encoding.UTF8.GetBytes(text ?? "");
			Response.Body.Write(bytes, 0, bytes.Length);
		}
	}
}
