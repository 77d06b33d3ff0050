/*
 * Validates an OAuth refresh token and issues a new access token for an application. When the
 * application requires client access unique per user, executePrivate first reads an active grant
 * row from gam.OauthGrantUserApp that matches repository, application and refresh token. It
 * rejects grants that are missing, expired or revoked. It then asks gamsessionapi for a session in
 * REFRESHTOK mode and fills the OAuth response from that session. For per-user applications it
 * writes the new tokens back to the grant row. On failure S111 deletes the matched grant, and
 * cleanup commits the default data store.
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
	public class gamvalidrefreshtokenandgetnewtoken : GXProcedure
	{
		/// <summary>
		/// Standalone use builds its own context and data stores and marks IsMain, so cleanup
		/// closes its connections.
		/// </summary>
		public gamvalidrefreshtokenandgetnewtoken( )
		{
			context = new GxContext( ) ;
			DataStoreUtil.LoadDataStores(context);
			dsGAM = context.GetDataStore("GAM");
			dsDefault = context.GetDataStore("Gam");
			IsMain = true;
			context.SetDefaultTheme("Modern");
		}

		/// <summary>
		/// Shares the caller's context. Connections stay open after cleanup, but cleanup still
		/// commits on that shared context.
		/// </summary>
		public gamvalidrefreshtokenandgetnewtoken( IGxContext context )
		{
			this.context = context;
			IsMain = false;
			dsGAM = context.GetDataStore("GAM");
			dsDefault = context.GetDataStore("Gam");
		}

		/// <summary>
		/// initialize replaces the output objects created here, so the objects returned are the
		/// ones executePrivate filled.
		/// </summary>
		public void execute( SdtCacheRepository aP0_CacheRepository ,
		                     SdtApplicationSDT aP1_Application ,
		                     String aP2_RefreshToken ,
		                     out SdtSessionSDT aP3_Session ,
		                     out SdtOauth20AccessTokenSDT aP4_Oauth20AccessTokenSDT ,
		                     out GXBaseCollection<SdtErrorSDT> aP5_Errors )
		{
			this.AV10CacheRepository = aP0_CacheRepository;
			this.AV9Application = aP1_Application;
			this.AV19RefreshToken = aP2_RefreshToken;
			this.AV20Session = new SdtSessionSDT(context) ;
			this.AV15Oauth20AccessTokenSDT = new SdtOauth20AccessTokenSDT(context) ;
			this.AV12Errors = new GXBaseCollection<SdtErrorSDT>( context, "ErrorSDT", "genexus.security") ;
			initialize();
			executePrivate();
			aP3_Session=this.AV20Session;
			aP4_Oauth20AccessTokenSDT=this.AV15Oauth20AccessTokenSDT;
			aP5_Errors=this.AV12Errors;
		}

		/// <summary>
		/// Returns the error list. An empty list means the session and access-token outputs were
		/// filled.
		/// </summary>
		public GXBaseCollection<SdtErrorSDT> executeUdp( SdtCacheRepository aP0_CacheRepository ,
		                                                 SdtApplicationSDT aP1_Application ,
		                                                 String aP2_RefreshToken ,
		                                                 out SdtSessionSDT aP3_Session ,
		                                                 out SdtOauth20AccessTokenSDT aP4_Oauth20AccessTokenSDT )
		{
			execute(aP0_CacheRepository, aP1_Application, aP2_RefreshToken, out aP3_Session, out aP4_Oauth20AccessTokenSDT, out aP5_Errors);
			return AV12Errors ;
		}

		/// <summary>
		/// Runs executePrivate on a separate instance through Submit, with the inputs copied onto
		/// that instance.
		/// </summary>
		public void executeSubmit( SdtCacheRepository aP0_CacheRepository ,
		                           SdtApplicationSDT aP1_Application ,
		                           String aP2_RefreshToken ,
		                           out SdtSessionSDT aP3_Session ,
		                           out SdtOauth20AccessTokenSDT aP4_Oauth20AccessTokenSDT ,
		                           out GXBaseCollection<SdtErrorSDT> aP5_Errors )
		{
			gamvalidrefreshtokenandgetnewtoken objgamvalidrefreshtokenandgetnewtoken;
			objgamvalidrefreshtokenandgetnewtoken = new gamvalidrefreshtokenandgetnewtoken();
			objgamvalidrefreshtokenandgetnewtoken.AV10CacheRepository = aP0_CacheRepository;
			objgamvalidrefreshtokenandgetnewtoken.AV9Application = aP1_Application;
			objgamvalidrefreshtokenandgetnewtoken.AV19RefreshToken = aP2_RefreshToken;
			objgamvalidrefreshtokenandgetnewtoken.AV20Session = new SdtSessionSDT(context) ;
			objgamvalidrefreshtokenandgetnewtoken.AV15Oauth20AccessTokenSDT = new SdtOauth20AccessTokenSDT(context) ;
			objgamvalidrefreshtokenandgetnewtoken.AV12Errors = new GXBaseCollection<SdtErrorSDT>( context, "ErrorSDT", "genexus.security") ;
			objgamvalidrefreshtokenandgetnewtoken.context.SetSubmitInitialConfig(context);
			objgamvalidrefreshtokenandgetnewtoken.initialize();
			Submit( executePrivateCatch,objgamvalidrefreshtokenandgetnewtoken);
			aP3_Session=this.AV20Session;
			aP4_Oauth20AccessTokenSDT=this.AV15Oauth20AccessTokenSDT;
			aP5_Errors=this.AV12Errors;
		}

		/// <summary>
		/// Submit entry point. It logs the exception to the event log and rethrows it.
		/// </summary>
		void executePrivateCatch( object stateInfo )
		{
			try
			{
				((gamvalidrefreshtokenandgetnewtoken)stateInfo).executePrivate();
			}
			catch ( Exception e )
			{
				GXUtil.SaveToEventLog("GeneXus 18 U2 - Trunk", e);
				throw;
			}
		}

		void executePrivate( )
		{
			// One timestamp is reused both for the expiry comparison and as the update date
			// written by P00M83.
			AV14Now = DateTimeUtil.ServerNow( context, pr_default);
			AV13GenerateNewAccessToken = false;
			AV8AccessTokenOLD = "";
			// Grant lookup, grant checks and the grant update happen only for applications flagged
			// unique by user. Otherwise a new token is requested without them.
			if ( AV9Application.gxTpr_Clientaccessuniquebyuser )
			{
				AV25GrantFound = 0;
				/* Using cursor P00M82 */
				pr_default.execute(0, new Object[] {AV10CacheRepository.gxTpr_Id, AV9Application.gxTpr_Id, AV19RefreshToken});
				// The cursor selects TOP 1, so this loop reads at most one row. The break makes
				// that explicit, and AV25GrantFound records whether a row was found.
				while ( (pr_default.getStatus(0) != 101) )
				{
					A912OGUserAppRefreshToken = P00M82_A912OGUserAppRefreshToken[0];
					n912OGUserAppRefreshToken = P00M82_n912OGUserAppRefreshToken[0];
					A1033OGUserAppStatus = P00M82_A1033OGUserAppStatus[0];
					A131AppId = P00M82_A131AppId[0];
					A1RepId = P00M82_A1RepId[0];
					A901OGUserAppCode = P00M82_A901OGUserAppCode[0];
					A1032OGUserAppExpire = P00M82_A1032OGUserAppExpire[0];
					n1032OGUserAppExpire = P00M82_n1032OGUserAppExpire[0];
					A906OGUserAppRevokedDate = P00M82_A906OGUserAppRevokedDate[0];
					n906OGUserAppRevokedDate = P00M82_n906OGUserAppRevokedDate[0];
					A907OGUserAppSesToken = P00M82_A907OGUserAppSesToken[0];
					n907OGUserAppSesToken = P00M82_n907OGUserAppSesToken[0];
					A286UserGUID = P00M82_A286UserGUID[0];
					// The values copied out here feed the expiry and revoke checks. The grant code
					// also becomes the key for the P00M83 update and the S111 delete.
					AV25GrantFound = 1;
					AV16OGUserAppCode = A901OGUserAppCode;
					AV17OGUserAppExpire = A1032OGUserAppExpire;
					AV18OGUserAppRevokedDate = A906OGUserAppRevokedDate;
					AV8AccessTokenOLD = A907OGUserAppSesToken;
					break;
				}
				pr_default.close(0);
				// No active grant holds this refresh token, so error 106 is added.
				// AV16OGUserAppCode is still empty, so the later S111 call deletes nothing.
				if ( AV25GrantFound == 0 )
				{
					AV11Error = new SdtErrorSDT(context);
					AV11Error.gxTpr_Code = 106;
					AV11Error.gxTpr_Message = GeneXus.Programs.genexussecuritycommon.gxdomaingamerrormessages.getDescription(context,AV11Error.gxTpr_Code);
					AV12Errors.Add(AV11Error, 0);
				}
				if ( AV12Errors.Count == 0 )
				{
					// An empty (MinValue) expiry is accepted as never expiring. Example: with
					// expiry 10:00, a current time of 09:59 passes and 10:01 adds error 134.
					if ( (DateTime.MinValue==AV17OGUserAppExpire) || ( AV17OGUserAppExpire >= AV14Now ) )
					{
						// Any revoked date rejects the grant with error 107, even when it has not
						// expired yet.
						if ( DateTime.MinValue==AV18OGUserAppRevokedDate )
						{
							AV13GenerateNewAccessToken = true;
						}
						else
						{
							AV11Error = new SdtErrorSDT(context);
							AV11Error.gxTpr_Code = 107;
							AV11Error.gxTpr_Message = GeneXus.Programs.genexussecuritycommon.gxdomaingamerrormessages.getDescription(context,AV11Error.gxTpr_Code);
							AV12Errors.Add(AV11Error, 0);
						}
					}
					else
					{
						AV11Error = new SdtErrorSDT(context);
						AV11Error.gxTpr_Code = 134;
						AV11Error.gxTpr_Message = GeneXus.Programs.genexussecuritycommon.gxdomaingamerrormessages.getDescription(context,AV11Error.gxTpr_Code);
						AV12Errors.Add(AV11Error, 0);
					}
				}
			}
			else
			{
				// Without per-user grant tracking, the refresh token goes to the session API
				// without the grant checks above.
				AV13GenerateNewAccessToken = true;
			}
			if ( (AV12Errors.Count==0) && ( AV13GenerateNewAccessToken ) )
			{
				// gamsessionapi receives the mode, type, application id and refresh token. It
				// fills AV20Session and, through its out parameter, replaces AV12Errors with its
				// own list.
				AV21SessionPar.gxTpr_Mode = "REFRESHTOK";
				AV21SessionPar.gxTpr_Type = 3;
				AV21SessionPar.gxTpr_Applicationid = AV9Application.gxTpr_Id;
				AV21SessionPar.gxTpr_Refreshtoken = AV19RefreshToken;
				new gamsessionapi(context ).execute( AV10CacheRepository,  AV21SessionPar, ref  AV20Session, out  AV12Errors) ;
				if ( AV12Errors.Count == 0 )
				{
					AV22Token = "";
					// The SSO REST token is used only when the application enables SSO REST and
					// the session supplies a non-blank one. Otherwise the plain session token
					// becomes the access token.
					if ( AV9Application.gxTpr_Ssorestenable )
					{
						AV22Token = AV20Session.gxTpr_Ssoresttoken;
					}
					if ( ! String.IsNullOrEmpty(StringUtil.RTrim( AV22Token)) )
					{
						AV15Oauth20AccessTokenSDT.gxTpr_Access_token = AV22Token;
					}
					else
					{
						AV15Oauth20AccessTokenSDT.gxTpr_Access_token = AV20Session.gxTpr_Token;
					}
					AV15Oauth20AccessTokenSDT.gxTpr_Token_type = "Bearer";
					// The policy value is multiplied by 60. Example: a policy value of 20 gives an
					// expires_in of 1200.
					AV15Oauth20AccessTokenSDT.gxTpr_Expires_in = AV20Session.gxTpr_Securitypolicy.gxTpr_Oauthtokenexpire*60;
					AV15Oauth20AccessTokenSDT.gxTpr_Refresh_token = StringUtil.Trim( AV20Session.gxTpr_Refreshtoken);
					AV15Oauth20AccessTokenSDT.gxTpr_Scope = StringUtil.Trim( AV20Session.gxTpr_Scope);
					AV15Oauth20AccessTokenSDT.gxTpr_User_guid = StringUtil.Trim( AV20Session.gxTpr_User.gxTpr_Guid);
					// The grant row is rewritten with the session's refresh and session tokens. A
					// later call must then present the stored refresh token to match P00M82.
					if ( AV9Application.gxTpr_Clientaccessuniquebyuser )
					{
						AV26GrantUpdated = 0;
						/*
							INSERT RECORD ON TABLE OauthGrantUserApp

						*/
						n946OGUserAppUpdDate = false;
						// Null indicators set to false make P00M83 write the date, user, refresh
						// token and session token as values instead of NULL.
						n947OGUserAppUpdUser = false;
						n912OGUserAppRefreshToken = false;
						n907OGUserAppSesToken = false;
						/* Using cursor P00M83 */
						pr_default.execute(1, new Object[] {n946OGUserAppUpdDate, AV14Now, n947OGUserAppUpdUser, AV20Session.gxTpr_User.gxTpr_Guid, n912OGUserAppRefreshToken, AV20Session.gxTpr_Refreshtoken, n907OGUserAppSesToken, AV20Session.gxTpr_Token, AV10CacheRepository.gxTpr_Id, AV16OGUserAppCode});
						// Status 101, the same end-of-data code tested in the read loop, means no
						// row matched the repository and grant code. In that case error 106 is
						// added.
						if ( (pr_default.getStatus(1) != 101) )
						{
							AV26GrantUpdated = 1;
						}
						pr_default.close(1);
						// Flags OauthGrantUserApp as updated in the smart cache provider after the
						// write.
						pr_default.SmartCacheProvider.SetUpdated("OauthGrantUserApp");
						if ( AV26GrantUpdated == 0 )
						{
							AV11Error = new SdtErrorSDT(context);
							AV11Error.gxTpr_Code = 106;
							AV11Error.gxTpr_Message = GeneXus.Programs.genexussecuritycommon.gxdomaingamerrormessages.getDescription(context,AV11Error.gxTpr_Code);
							AV12Errors.Add(AV11Error, 0);
						}
					}
				}
				else
				{
					// The session API failed. Its errors are returned, and S111 deletes the
					// matched grant.
					S111 ();
					if (returnInSub) return;
				}
			}
			else
			{
				// The grant was missing, expired or revoked, or no token was generated. S111
				// removes the matched grant if one was read.
				S111 ();
				if (returnInSub) return;
			}
			// Reached on every path because S111 sets returnInSub to false. It commits pending
			// changes such as the P00M83 update.
			cleanup();
		}

		/// <summary>
		/// Deletes the grant row keyed by repository and grant code and commits at once. It does
		/// nothing when no grant was read, for example for applications without per-user grants or
		/// when P00M82 found no row.
		/// </summary>
		protected void S111( )
		{
			/* 'EXPIREREFRESHTOKEN' Routine */
			returnInSub = false;
			if ( ! String.IsNullOrEmpty(StringUtil.RTrim( AV16OGUserAppCode)) )
			{
				/* Using cursor P00M84 */
				pr_default.execute(2, new Object[] {AV10CacheRepository.gxTpr_Id, AV16OGUserAppCode});
				pr_default.close(2);
				pr_default.SmartCacheProvider.SetUpdated("OauthGrantUserApp");
				context.CommitDataStores("gamvalidrefreshtokenandgetnewtoken",pr_default);
			}
		}

		/// <summary>
		/// The commit happens before connections are closed. With a shared context, this also
		/// commits the caller's pending work.
		/// </summary>
		public override void cleanup( )
		{
			context.CommitDataStores("gamvalidrefreshtokenandgetnewtoken",pr_default);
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

		/// <summary>
		/// The single-element arrays are the buffers P00M82 fills. Their order in the pr_default
		/// constructor must match the buf indexes 0 to 12 used in getResults.
		/// </summary>
		public override void initialize( )
		{
			AV20Session = new SdtSessionSDT(context);
			AV15Oauth20AccessTokenSDT = new SdtOauth20AccessTokenSDT(context);
			AV12Errors = new GXBaseCollection<SdtErrorSDT>( context, "ErrorSDT", "genexus.security");
			AV8AccessTokenOLD = "";
			scmdbuf = "";
			P00M82_A912OGUserAppRefreshToken = new String[] {""} ;
			P00M82_n912OGUserAppRefreshToken = new bool[] {false} ;
			P00M82_A1033OGUserAppStatus = new String[] {""} ;
			P00M82_A131AppId = new long[1] ;
			P00M82_A1RepId = new int[1] ;
			P00M82_A901OGUserAppCode = new String[] {""} ;
			P00M82_A1032OGUserAppExpire = new DateTime[] {DateTime.MinValue} ;
			P00M82_n1032OGUserAppExpire = new bool[] {false} ;
			P00M82_A906OGUserAppRevokedDate = new DateTime[] {DateTime.MinValue} ;
			P00M82_n906OGUserAppRevokedDate = new bool[] {false} ;
			P00M82_A907OGUserAppSesToken = new String[] {""} ;
			P00M82_n907OGUserAppSesToken = new bool[] {false} ;
			P00M82_A286UserGUID = new String[] {""} ;
			A912OGUserAppRefreshToken = "";
			A1033OGUserAppStatus = "";
			A901OGUserAppCode = "";
			A1032OGUserAppExpire = DateTime.MinValue;
			A906OGUserAppRevokedDate = DateTime.MinValue;
			A907OGUserAppSesToken = "";
			A286UserGUID = "";
			AV16OGUserAppCode = "";
			AV17OGUserAppExpire = DateTime.MinValue;
			AV18OGUserAppRevokedDate = DateTime.MinValue;
			AV11Error = new SdtErrorSDT(context);
			AV14Now = DateTime.MinValue;
			AV21SessionPar = new SdtAPISessionParSDT(context);
			AV22Token = "";
			A946OGUserAppUpdDate = DateTime.MinValue;
			A947OGUserAppUpdUser = "";
			// The GAM helper defines no cursors, so this provider gets an empty buffer list.
			pr_gam = new DataStoreProvider(context, new gamvalidrefreshtokenandgetnewtoken__gam(),
				new Object[][] {
				}
			);
			// The three entries line up with cursors 0 to 2 (read, update, delete). Only the read
			// cursor has result buffers.
			pr_default = new DataStoreProvider(context, new gamvalidrefreshtokenandgetnewtoken__default(),
				new Object[][] {
				new Object[] {
				P00M82_A912OGUserAppRefreshToken, P00M82_n912OGUserAppRefreshToken, P00M82_A1033OGUserAppStatus, P00M82_A131AppId, P00M82_A1RepId, P00M82_A901OGUserAppCode, P00M82_A1032OGUserAppExpire, P00M82_n1032OGUserAppExpire, P00M82_A906OGUserAppRevokedDate, P00M82_n906OGUserAppRevokedDate,
				P00M82_A907OGUserAppSesToken, P00M82_n907OGUserAppSesToken, P00M82_A286UserGUID
				}
				, new Object[] {
				}
				, new Object[] {
				}
			}
			);
			/* GeneXus formulas. */
			context.Gx_err = 0;
		}

		/// <summary>
		/// Set to 1 when P00M82 found a grant row, otherwise 0.
		/// </summary>
		private short AV25GrantFound ;
		/// <summary>
		/// Set to 1 when P00M83 matched a row, otherwise 0.
		/// </summary>
		private short AV26GrantUpdated ;
		private int A1RepId ;
		private long A131AppId ;
		private String AV19RefreshToken ;
		private String AV8AccessTokenOLD ;
		private String scmdbuf ;
		private String A912OGUserAppRefreshToken ;
		private String A1033OGUserAppStatus ;
		private String A901OGUserAppCode ;
		private String A907OGUserAppSesToken ;
		private String A286UserGUID ;
		private String AV16OGUserAppCode ;
		private String AV22Token ;
		private DateTime A1032OGUserAppExpire ;
		private DateTime A906OGUserAppRevokedDate ;
		private DateTime AV17OGUserAppExpire ;
		private DateTime AV18OGUserAppRevokedDate ;
		private DateTime AV14Now ;
		private DateTime A946OGUserAppUpdDate ;
		/// <summary>
		/// Set only when the grant passed every check, or when the application has no per-user
		/// grants.
		/// </summary>
		private bool AV13GenerateNewAccessToken ;
		private bool n912OGUserAppRefreshToken ;
		private bool n1032OGUserAppExpire ;
		private bool n906OGUserAppRevokedDate ;
		private bool n907OGUserAppSesToken ;
		private bool n946OGUserAppUpdDate ;
		private bool n947OGUserAppUpdUser ;
		private bool returnInSub ;
		private String A947OGUserAppUpdUser ;
		private IGxDataStore dsGAM ;
		private IGxDataStore dsDefault ;
		private IDataStoreProvider pr_default ;
		private String[] P00M82_A912OGUserAppRefreshToken ;
		private bool[] P00M82_n912OGUserAppRefreshToken ;
		private String[] P00M82_A1033OGUserAppStatus ;
		private long[] P00M82_A131AppId ;
		private int[] P00M82_A1RepId ;
		private String[] P00M82_A901OGUserAppCode ;
		private DateTime[] P00M82_A1032OGUserAppExpire ;
		private bool[] P00M82_n1032OGUserAppExpire ;
		private DateTime[] P00M82_A906OGUserAppRevokedDate ;
		private bool[] P00M82_n906OGUserAppRevokedDate ;
		private String[] P00M82_A907OGUserAppSesToken ;
		private bool[] P00M82_n907OGUserAppSesToken ;
		private String[] P00M82_A286UserGUID ;
		private IDataStoreProvider pr_gam ;
		private GXBaseCollection<SdtErrorSDT> AV12Errors ;
		private SdtApplicationSDT AV9Application ;
		private SdtCacheRepository AV10CacheRepository ;
		private SdtErrorSDT AV11Error ;
		private SdtOauth20AccessTokenSDT AV15Oauth20AccessTokenSDT ;
		private SdtSessionSDT AV20Session ;
		private SdtAPISessionParSDT AV21SessionPar ;
		private SdtOauth20AccessTokenSDT aP4_Oauth20AccessTokenSDT ;
		private SdtSessionSDT aP3_Session ;
		private GXBaseCollection<SdtErrorSDT> aP5_Errors ;
	}

	/// <summary>
	/// Helper for the GAM store that declares no cursors, so getResults has nothing to map.
	/// </summary>
	public class gamvalidrefreshtokenandgetnewtoken__gam : DataStoreHelperBase, IDataStoreHelper
	{
		public ICursor[] getCursors( )
		{
			cursorDefinitions();
			return new Cursor[] {};
		}

		private static CursorDef[] def;
		private void cursorDefinitions( )
		{
			if ( def == null )
			 {
				 def = new CursorDef[] {};
			 }
		}

		public void getResults( int cursor ,
		                        IFieldGetter rslt ,
		                        Object[] buf )
		{
		}

		public override String getDataStoreName( )
		{
			return "GAM";
		}

	}

	/// <summary>
	/// The position of each cursor in getCursors is the number that pr_default.execute, getStatus
	/// and close use: 0 reads the grant, 1 updates it and 2 deletes it.
	/// </summary>
	public class gamvalidrefreshtokenandgetnewtoken__default : DataStoreHelperBase, IDataStoreHelper
	{
		public ICursor[] getCursors( )
		{
			cursorDefinitions();
			return new Cursor[] {
				new ForEachCursor(def[0])
				,new UpdateCursor(def[1])
				,new UpdateCursor(def[2])
			};
		}

		/// <summary>
		/// Static, so the definitions are built once and shared by every instance.
		/// </summary>
		private static CursorDef[] def;
		private void cursorDefinitions( )
		{
			if ( def == null )
			 {
				 Object[] prmP00M82;
				 // Parameter order must match the argument arrays passed to pr_default.execute for
				 // each cursor.
				 prmP00M82 = new Object[] {
				 new ParDef("@AV10CacheRepository__Id",GXType.Int32,9,0) ,
				 new ParDef("@AV9Application__Id",GXType.Int64,12,0) ,
				 new ParDef("@AV19RefreshToken",GXType.NVarChar,40,0)
				 };
				 Object[] prmP00M83;
				 prmP00M83 = new Object[] {
				 new ParDef("@OGUserAppUpdDate",GXType.DateTime2,10,5){Nullable=true} ,
				 new ParDef("@OGUserAppUpdUser",GXType.VarChar,250,60){Nullable=true} ,
				 new ParDef("@OGUserAppRefreshToken",GXType.NVarChar,40,0){Nullable=true} ,
				 new ParDef("@OGUserAppSesToken",GXType.NVarChar,120,0){Nullable=true} ,
				 new ParDef("@AV10CacheRepository__Id",GXType.Int32,9,0) ,
				 new ParDef("@AV16OGUserAppCode",GXType.NVarChar,120,0)
				 };
				 Object[] prmP00M84;
				 prmP00M84 = new Object[] {
				 new ParDef("@AV10CacheRepository__Id",GXType.Int32,9,0) ,
				 new ParDef("@AV16OGUserAppCode",GXType.NVarChar,120,0)
				 };
				 // P00M82 reads with NOLOCK and returns at most one row, and only for grants with
				 // status 'A'.
				 def= new CursorDef[] {
					new CursorDef("P00M82", "SELECT TOP 1 [OGUserAppRefreshToken], [OGUserAppStatus], [AppId], [RepId], [OGUserAppCode], [OGUserAppExpire], [OGUserAppRevokedDate], [OGUserAppSesToken], [UserGUID] FROM gam.[OauthGrantUserApp] WITH (NOLOCK) WHERE ([RepId] = @AV10CacheRepository__Id) AND ([AppId] = @AV9Application__Id) AND ([OGUserAppStatus] = 'A') AND ([OGUserAppRefreshToken] = @AV19RefreshToken) ORDER BY [RepId], [UserGUID], [AppId], [OGUserAppStatus] ",false, GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKWARNING, false, this,prmP00M82,1, GxCacheFrequency.OFF ,false,true )
					,new CursorDef("P00M83", "UPDATE gam.[OauthGrantUserApp] SET [OGUserAppUpdDate]=@OGUserAppUpdDate, [OGUserAppUpdUser]=@OGUserAppUpdUser, [OGUserAppRefreshToken]=@OGUserAppRefreshToken, [OGUserAppSesToken]=@OGUserAppSesToken  WHERE [RepId] = @AV10CacheRepository__Id and [OGUserAppCode] = @AV16OGUserAppCode", GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKWARNING,prmP00M83)
					,new CursorDef("P00M84", "DELETE FROM gam.[OauthGrantUserApp]  WHERE [RepId] = @AV10CacheRepository__Id and [OGUserAppCode] = @AV16OGUserAppCode", GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKWARNING,prmP00M84)
				 };
			 }
		}

		public void getResults( int cursor ,
		                        IFieldGetter rslt ,
		                        Object[] buf )
		{
			switch ( cursor )
			{
				// Columns are read in SELECT order starting at 1. Each nullable column's value is
				// followed by its wasNull flag, and string lengths match the declared column
				// sizes.
				case 0 :
					((String[]) buf[0])[0] = rslt.getString(1, 40);
					((bool[]) buf[1])[0] = rslt.wasNull(1);
					((String[]) buf[2])[0] = rslt.getString(2, 1);
					((long[]) buf[3])[0] = rslt.getLong(3);
					((int[]) buf[4])[0] = rslt.getInt(4);
					((String[]) buf[5])[0] = rslt.getString(5, 120);
					((DateTime[]) buf[6])[0] = rslt.getGXDateTime(6);
					((bool[]) buf[7])[0] = rslt.wasNull(6);
					((DateTime[]) buf[8])[0] = rslt.getGXDateTime(7);
					((bool[]) buf[9])[0] = rslt.wasNull(7);
					((String[]) buf[10])[0] = rslt.getString(8, 120);
					((bool[]) buf[11])[0] = rslt.wasNull(8);
					((String[]) buf[12])[0] = rslt.getString(9, 40);
					return;
			}
		}

		public override String getDataStoreName( )
		{
			return "GAM";
		}

	}

}
