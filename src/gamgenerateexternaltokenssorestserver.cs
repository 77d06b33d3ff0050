/*
 * Builds an external SSO REST token string by joining a token and a server token with '@'. Callers
 * use execute, executeUdp or executeSubmit. Each one copies its inputs into fields, calls
 * initialize and then runs executePrivate. executePrivate picks the parent token when it is
 * present, otherwise the plain token, and finishes with cleanup.
 */
using GeneXus.Data.ADO;
using GeneXus.Procs;
using GeneXus.Reorg;
using GeneXus.Programs;
using GeneXus.Data.NTier;
using GeneXus.Application;
using GeneXus.Utils;
using GeneXus.Data;
using GeneXus.Data.NTier.ADO;
using GeneXus.WebControls;
using System;
using GeneXus.Procedure;
using GeneXus.XML;
namespace GeneXus.Security.API
{
	public class gamgenerateexternaltokenssorestserver : GXProcedure
	{
		/// <summary>
		/// Standalone use creates and owns a fresh context and loads its data stores. It also sets
		/// IsMain so that cleanup closes this context's connections.
		/// </summary>
		public gamgenerateexternaltokenssorestserver( )
		{
			context = new GxContext( ) ;
			DataStoreUtil.LoadDataStores(context);
			IsMain = true;
			context.SetDefaultTheme("Modern");
		}

		/// <summary>
		/// Nested use shares the caller's context. IsMain stays false, so cleanup leaves the
		/// caller's connections open.
		/// </summary>
		public gamgenerateexternaltokenssorestserver( IGxContext context )
		{
			this.context = context;
			IsMain = false;
		}

		public void execute( SdtCacheRepository aP0_CacheRepository ,
		                     String aP1_Token ,
		                     String aP2_ParentToken ,
		                     String aP3_TokenServerSSORest ,
		                     out String aP4_TokenSSORest )
		{
			this.AV9CacheRepository = aP0_CacheRepository;
			this.AV12Token = aP1_Token;
			this.AV14ParentToken = aP2_ParentToken;
			this.AV13TokenServerSSORest = aP3_TokenServerSSORest;
			this.AV11TokenSSORest = "" ;
			initialize();
			executePrivate();
			aP4_TokenSSORest=this.AV11TokenSSORest;
		}

		/// <summary>
		/// Function-style wrapper that runs execute and returns the joined token directly instead
		/// of through an out parameter.
		/// </summary>
		public String executeUdp( SdtCacheRepository aP0_CacheRepository ,
		                          String aP1_Token ,
		                          String aP2_ParentToken ,
		                          String aP3_TokenServerSSORest )
		{
			execute(aP0_CacheRepository, aP1_Token, aP2_ParentToken, aP3_TokenServerSSORest, out aP4_TokenSSORest);
			return AV11TokenSSORest ;
		}

		/// <summary>
		/// Runs the work on a new instance through Submit. That instance is seeded with the inputs
		/// and with the caller's submit configuration before initialize runs.
		/// </summary>
		public void executeSubmit( SdtCacheRepository aP0_CacheRepository ,
		                           String aP1_Token ,
		                           String aP2_ParentToken ,
		                           String aP3_TokenServerSSORest ,
		                           out String aP4_TokenSSORest )
		{
			gamgenerateexternaltokenssorestserver objgamgenerateexternaltokenssorestserver;
			objgamgenerateexternaltokenssorestserver = new gamgenerateexternaltokenssorestserver();
			objgamgenerateexternaltokenssorestserver.AV9CacheRepository = aP0_CacheRepository;
			objgamgenerateexternaltokenssorestserver.AV12Token = aP1_Token;
			objgamgenerateexternaltokenssorestserver.AV14ParentToken = aP2_ParentToken;
			objgamgenerateexternaltokenssorestserver.AV13TokenServerSSORest = aP3_TokenServerSSORest;
			objgamgenerateexternaltokenssorestserver.AV11TokenSSORest = "" ;
			objgamgenerateexternaltokenssorestserver.context.SetSubmitInitialConfig(context);
			objgamgenerateexternaltokenssorestserver.initialize();
			Submit( executePrivateCatch,objgamgenerateexternaltokenssorestserver);
			aP4_TokenSSORest=this.AV11TokenSSORest;
		}

		/// <summary>
		/// Entry point handed to Submit. Any exception is written to the event log and then
		/// rethrown, so the failure still reaches the caller.
		/// </summary>
		void executePrivateCatch( object stateInfo )
		{
			try
			{
				((gamgenerateexternaltokenssorestserver)stateInfo).executePrivate();
			}
			catch ( Exception e )
			{
				GXUtil.SaveToEventLog("GeneXus 18 U2 - Trunk", e);
				throw;
			}
		}

		void executePrivate( )
		{
			AV11TokenSSORest = "";
			// A non-blank parent token takes precedence over the plain token. RTrim makes an
			// all-space value count as empty.
			if ( String.IsNullOrEmpty(StringUtil.RTrim( AV14ParentToken)) )
			{
				if ( ! String.IsNullOrEmpty(StringUtil.RTrim( AV12Token)) && ! String.IsNullOrEmpty(StringUtil.RTrim( AV13TokenServerSSORest)) )
				{
					// Example: token ' abc ' and server token 'srv1' give 'abc@srv1'. If either
					// part is blank, the result stays the empty string set above.
					AV11TokenSSORest = StringUtil.Trim( AV12Token) + "@" + StringUtil.Trim( AV13TokenServerSSORest);
				}
			}
			else
			{
				if ( ! String.IsNullOrEmpty(StringUtil.RTrim( AV14ParentToken)) && ! String.IsNullOrEmpty(StringUtil.RTrim( AV13TokenServerSSORest)) )
				{
					AV11TokenSSORest = StringUtil.Trim( AV14ParentToken) + "@" + StringUtil.Trim( AV13TokenServerSSORest);
				}
			}
			cleanup();
		}

		public override void cleanup( )
		{
			CloseOpenCursors();
			// Connections are closed only when this object created its own context in the
			// parameterless constructor.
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
			AV11TokenSSORest = "";
			/* GeneXus formulas. */
			context.Gx_err = 0;
		}

		private String AV12Token ;
		private String AV14ParentToken ;
		private String AV13TokenServerSSORest ;
		private String AV11TokenSSORest ;
		private String aP4_TokenSSORest ;
		private SdtCacheRepository AV9CacheRepository ;
	}

}
