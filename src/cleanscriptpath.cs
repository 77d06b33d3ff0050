/*
 * Normalizes a script path. It trims one trailing slash, deletes the OAuth, servlet and SAML path
 * segments wherever they appear, then trims one trailing slash again. Callers pass the path by
 * reference through execute, which stores it, runs initialize and executePrivate, and copies the
 * result back. executeSubmit runs the same steps on a fresh instance through Submit.
 */
using System;
using GeneXus.Data;
using GeneXus.Data.NTier;
using GeneXus.Procedure;
using GeneXus.Utils;
using System.Xml.Serialization;
using GeneXus.Application;
using GeneXus.Metadata;
namespace GeneXus.Security.API
{
	public class cleanscriptpath : GXProcedure
	{
		public cleanscriptpath( )
		{
			context = new GxContext( );
			DataStoreUtil.LoadDataStores( context);
			// IsMain marks an instance that owns its context, so cleanup closes that context's
			// connections only then. The constructor taking a context borrows the caller's context
			// and leaves its connections open.
			IsMain = true;
			context.SetDefaultTheme("Modern", false);
		}

		public cleanscriptpath( IGxContext context )
		{
			this.context = context;
			IsMain = false;
		}

		public void execute( ref string aP0_ScriptPath )
		{
			this.AV8ScriptPath = aP0_ScriptPath;
			initialize();
			executePrivate();
			aP0_ScriptPath=this.AV8ScriptPath;
		}

		public string executeUdp( )
		{
			execute(ref aP0_ScriptPath);
			return AV8ScriptPath ;
		}

		public void executeSubmit( ref string aP0_ScriptPath )
		{
			cleanscriptpath objcleanscriptpath;
			objcleanscriptpath = new cleanscriptpath();
			objcleanscriptpath.AV8ScriptPath = aP0_ScriptPath;
			objcleanscriptpath.context.SetSubmitInitialConfig(context);
			objcleanscriptpath.initialize();
			Submit( executePrivateCatch,objcleanscriptpath);
			aP0_ScriptPath=this.AV8ScriptPath;
		}

		private void executePrivateCatch( Object stateInfo )
		{
			try
			{
				((cleanscriptpath)stateInfo).executePrivate();
			}
			catch ( Exception e )
			{
				GXUtil.SaveToEventLog("GeneXus 18 U2 - Trunk", e);
				throw;
			}
		}

		void executePrivate( )
		{
			// Substring is 1-based, so position Len is the last character. A lone "/" stays.
			if ( ( StringUtil.Len( AV8ScriptPath) > 1 ) && ( StringUtil.StrCmp(StringUtil.Substring( AV8ScriptPath, StringUtil.Len( AV8ScriptPath), 1), "/") == 0 ) )
			{
				AV8ScriptPath = StringUtil.Substring( AV8ScriptPath, 1, StringUtil.Len( AV8ScriptPath)-1);
			}
			// The longer "oauth/gam" and "saml/gam" must go before "oauth" and "saml", or
			// "/app/oauth/gam" would leave "/app//gam". Every occurrence is replaced, including
			// inside other words, so "/myoauthapp" becomes "/myapp". Example: "/app/oauth/gam/"
			// loses its slash above, becomes "/app/" here, and becomes "/app" below.
			AV8ScriptPath = StringUtil.StringReplace( AV8ScriptPath, "oauth/gam", "");
			AV8ScriptPath = StringUtil.StringReplace( AV8ScriptPath, "oauth", "");
			AV8ScriptPath = StringUtil.StringReplace( AV8ScriptPath, "servlet", "");
			AV8ScriptPath = StringUtil.StringReplace( AV8ScriptPath, "saml/gam", "");
			AV8ScriptPath = StringUtil.StringReplace( AV8ScriptPath, "saml", "");
			AV9Length = (short)(StringUtil.Len( AV8ScriptPath));
			if ( AV9Length > 1 )
			{
				if ( StringUtil.StrCmp(StringUtil.Substring( AV8ScriptPath, AV9Length, 1), "/") == 0 )
				{
					AV8ScriptPath = StringUtil.Substring( AV8ScriptPath, 1, AV9Length-1);
				}
			}
			cleanup();
		}

		public override void cleanup( )
		{
			CloseOpenCursors();
			if ( IsMain )
			{
				context.CloseConnections();
			}
			ExitApp();
		}

		protected void CloseOpenCursors( )
		{
		}

		public override void initialize( )
		{
			context.Gx_err = 0;
		}

		private short AV9Length ;
		private string AV8ScriptPath ;
		private string aP0_ScriptPath ;
	}

}
