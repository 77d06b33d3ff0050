// Stand-in for the runtime's procedure base classes: only the members that src/ calls.
using System;
using System.Threading;
using GeneXus.Application;
using GeneXus.Encryption;
using Microsoft.AspNetCore.Http;
namespace GeneXus.Procedure
{
	public abstract class GXProcedure
	{
		protected IGxContext context;
		protected bool IsMain;

		public abstract void initialize( );
		public abstract void cleanup( );

		// The host owns the process, so a finished procedure has nothing more to end.
		protected void ExitApp( ) { }

		protected void Submit( WaitCallback callback, object state )
		{
			ThreadPool.QueueUserWorkItem(callback, state);
		}

		protected string Encrypt64( string text, string key )
		{
			return Crypto.Encrypt64(text, key);
		}

		protected string Decrypt64( string text, string key )
		{
			return Crypto.Decrypt64(text, key);
		}
	}

	public abstract class GXWebProcedure : GXProcedure
	{
		private string[] parms;
		private int nextPar;

		public virtual void webExecute( ) { }

		public override void cleanup( ) { }

		/// <summary>The host's call for one request: binds it to the context, then runs the procedure.</summary>
		public void ProcessRequest( HttpContext httpContext )
		{
			context.HttpContext = httpContext;
			webExecute();
		}

		/// <summary>The next of the comma-separated parameters in the query string, or "".</summary>
		protected string GetNextPar( )
		{
			parms ??= (context.HttpContext?.Request.QueryString.Value ?? "").TrimStart('?').Split(',');
			return nextPar < parms.Length ? Uri.UnescapeDataString(parms[nextPar++]) : "";
		}

		// The stand-in writes no JavaScript.
		protected bool isJsOutputEnabled( )
		{
			return false;
		}
	}
}
