// Stand-in for the runtime's application context: only the members that src/ calls.
using System;
using System.Globalization;
using GeneXus.Data;
using GeneXus.Data.NTier;
using Microsoft.AspNetCore.Http;
namespace GeneXus.Application
{
	public interface IGxContext
	{
		short Gx_err { get; set; }
		short nUserReturn { get; set; }
		string wjLoc { get; set; }
		LocalUtil localUtil { get; }
		HttpContext HttpContext { get; set; }
		void SetDefaultTheme( string theme );
		void SetDefaultTheme( string theme, bool isDefault );
		void SetSubmitInitialConfig( IGxContext submitter );
		IGxDataStore GetDataStore( string name );
		void CommitDataStores( string pgmName, IDataStoreProvider provider );
		void CloseConnections( );
		void StatusMessage( string message );
		string GetMessage( string id, string language );
		string GetLanguageProperty( string property );
		string GetPhysicalPath( );
		string GetCookie( string name );
		short SetCookie( string name, string value, string path, DateTime expires, string domain, int secure );
		short GetHttpSecure( );
		bool isAjaxRequest( );
		bool WillRedirect( );
		void Redirect( string url );
	}

	public class GxContext : IGxContext
	{
		private GxDataStore dataStore;

		public short Gx_err { get; set; }
		public short nUserReturn { get; set; }
		public string wjLoc { get; set; } = "";
		public LocalUtil localUtil { get; } = new LocalUtil();
		/// <summary>The request this context serves; null outside a request.</summary>
		public HttpContext HttpContext { get; set; }

		// The stand-in renders no pages, so a theme has nothing to act on.
		public void SetDefaultTheme( string theme ) { }
		public void SetDefaultTheme( string theme, bool isDefault ) { }
		// The stand-in context holds no settings that a submitted procedure could inherit.
		public void SetSubmitInitialConfig( IGxContext submitter ) { }

		/// <summary>The program has one database, so "GAM" and "Gam" name the same store.</summary>
		public IGxDataStore GetDataStore( string name )
		{
			return dataStore ??= new GxDataStore();
		}

		public void CommitDataStores( string pgmName, IDataStoreProvider provider )
		{
			dataStore?.Commit();
		}

		public void CloseConnections( )
		{
			dataStore?.Close();
		}

		public void StatusMessage( string message )
		{
			Console.Error.WriteLine(message);
		}

		/// <summary>
		/// In this stub the id itself comes back for any language, whereas the GeneXus runtime
		/// looks the id up in that language's translated messages.
		/// </summary>
		public string GetMessage( string id, string language )
		{
			return id;
		}

		public string GetLanguageProperty( string property )
		{
			return property == "time_fmt" ? "24" : "";
		}

		public string GetPhysicalPath( )
		{
			return AppContext.BaseDirectory;
		}

		public string GetCookie( string name )
		{
			return HttpContext?.Request.Cookies[name] ?? "";
		}

		public short SetCookie( string name, string value, string path, DateTime expires, string domain, int secure )
		{
			if ( HttpContext == null )
			{
				return 1;
			}
			HttpContext.Response.Cookies.Append(name, value, new CookieOptions {
				Path = string.IsNullOrEmpty(path) ? null : path,
				Domain = string.IsNullOrEmpty(domain) ? null : domain,
				Expires = expires == DateTime.MinValue ? null : expires,
				Secure = secure == 1 });
			return 0;
		}

		public short GetHttpSecure( )
		{
			return (short)(HttpContext != null && HttpContext.Request.IsHttps ? 1 : 0);
		}

		public bool isAjaxRequest( )
		{
			return HttpContext != null && HttpContext.Request.Headers["X-Requested-With"] == "XMLHttpRequest";
		}

		public bool WillRedirect( )
		{
			return !string.IsNullOrEmpty(wjLoc);
		}

		public void Redirect( string url )
		{
			HttpContext?.Response.Redirect(url);
		}
	}

	public class LocalUtil
	{
		/// <summary>Formats a date-time as month, day and year, then the time, with the given separators.</summary>
		public string TToC( DateTime value, int dateLength, int timeLength, short twelveHours, int dateFormat, string dateSeparator, string timeSeparator, string separator )
		{
			// In this stub dateFormat is not read, so the date is always month, day, year; the
			// GeneXus runtime orders the date by that argument.
			string date = "MM'" + dateSeparator + "'dd'" + dateSeparator + "'" + (dateLength >= 10 ? "yyyy" : "yy");
			string time = (twelveHours == 1 ? "hh" : "HH") + "'" + timeSeparator + "'mm" + (timeLength > 5 ? "'" + timeSeparator + "'ss" : "") + (twelveHours == 1 ? " tt" : "");
			return value.ToString(date + "'" + separator + "'" + time, CultureInfo.InvariantCulture);
		}
	}
}
