/*
 * Expires the integrated-security-by-domain cookie when the cache repository has that feature
 * enabled. With onlyIfServer set, the cookie is removed only when the repository's mode compares
 * equal to "server"; otherwise any enabled mode is enough. The cookie is overwritten with an empty
 * value, path "/", the repository's domain name and DateTime.MinValue as expiry, using the current
 * request's Secure flag.
 */
using System;
using GeneXus.Data;
using GeneXus.Data.NTier;
using GeneXus.Http.Server;
using GeneXus.Procedure;
using GeneXus.Utils;
using System.Xml.Serialization;
using GeneXus.Application;
using GeneXus.Metadata;
namespace GeneXus.Security.API
{
	public class gamdeletecookieintegratedsecuritybydomain : GXProcedure
	{
		public gamdeletecookieintegratedsecuritybydomain( )
		{
			context = new GxContext( );
			DataStoreUtil.LoadDataStores( context);
			IsMain = true;
			context.SetDefaultTheme("Modern", false);
		}

		public gamdeletecookieintegratedsecuritybydomain( IGxContext context )
		{
			this.context = context;
			IsMain = false;
		}

		public void execute( SdtCacheRepository aP0_CacheRepository ,
							 bool aP1_onlyIfServer )
		{
			this.AV8CacheRepository = aP0_CacheRepository;
			this.AV12onlyIfServer = aP1_onlyIfServer;
			initialize();
			executePrivate();
		}

		public void executeSubmit( SdtCacheRepository aP0_CacheRepository ,
								   bool aP1_onlyIfServer )
		{
			gamdeletecookieintegratedsecuritybydomain objgamdeletecookieintegratedsecuritybydomain;
			objgamdeletecookieintegratedsecuritybydomain = new gamdeletecookieintegratedsecuritybydomain();
			objgamdeletecookieintegratedsecuritybydomain.AV8CacheRepository = aP0_CacheRepository;
			objgamdeletecookieintegratedsecuritybydomain.AV12onlyIfServer = aP1_onlyIfServer;
			objgamdeletecookieintegratedsecuritybydomain.context.SetSubmitInitialConfig(context);
			objgamdeletecookieintegratedsecuritybydomain.initialize();
			// The submitted instance receives both inputs and runs its own initialize, so it has
			// its own request object; the procedure has no outputs to copy back.
			Submit( executePrivateCatch,objgamdeletecookieintegratedsecuritybydomain);
		}

		private void executePrivateCatch( Object stateInfo )
		{
			try
			{
				((gamdeletecookieintegratedsecuritybydomain)stateInfo).executePrivate();
			}
			catch ( Exception e )
			{
				GXUtil.SaveToEventLog("GeneXus 18 U2 - Trunk", e);
				// A failure in the submitted run is written to the event log and then rethrown, so
				// it is not swallowed.
				throw;
			}
		}

		void executePrivate( )
		{
			if ( AV8CacheRepository.gxTpr_Integratedsecuritybydomainenable )
			{
				AV13DeleteCookie = true;
				// Example: an enabled repository in mode "client" has its cookie deleted when
				// onlyIfServer is false, but keeps it when onlyIfServer is true.
				if ( AV12onlyIfServer )
				{
					if ( StringUtil.StrCmp(AV8CacheRepository.gxTpr_Integratedsecuritybydomainmode, "server") == 0 )
					{
						AV13DeleteCookie = true;
					}
					else
					{
						AV13DeleteCookie = false;
					}
				}
				if ( AV13DeleteCookie )
				{
					// The request object is built in initialize, so initialize must run before
					// executePrivate or this read finds a null field.
					AV9isSecure = AV11HTTPRequest.Secure;
					AV10res = context.SetCookie("GAMIntSecByDomain", "", "/", DateTime.MinValue, AV8CacheRepository.gxTpr_Integratedsecuritybydomainname, AV9isSecure);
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
			AV11HTTPRequest = new GxHttpRequest( context);
			context.Gx_err = 0;
		}

		private short AV9isSecure ;
		private short AV10res ;
		private bool AV12onlyIfServer ;
		private bool AV13DeleteCookie ;
		private GxHttpRequest AV11HTTPRequest ;
		private SdtCacheRepository AV8CacheRepository ;
	}

}
