/*
 * Handles session requests against the GAM tables; only the token refresh mode does work. The
 * refresh routine reads the live session by refresh token, checks renewals, security policy and
 * user through sibling procedures whose errors are merged with gamconcaterrors, then generates new
 * tokens, updates the session row and fills the session object. cleanup commits the data store on
 * every call.
 */
using System;
using GeneXus.Application;
using GeneXus.Data.NTier;
using GeneXus.Procedure;
using GeneXus.Programs.genexussecuritycommon;
using GeneXus.Utils;
namespace GeneXus.Security.API
{
	/// <summary>
	/// Session operations for the API. Mode "REFRESHTOK" renews the live session of the application
	/// that holds the refresh token: new token and refresh token, a new expiry and one renewal fewer.
	/// </summary>
	public class gamsessionapi : GXProcedure
	{
		public gamsessionapi( IGxContext context )
		{
			this.context = context;
			IsMain = false;
		}

		/// <summary>
		/// The session is filled in place only when the refresh succeeds; on any error it keeps the
		/// caller's values and the errors explain why.
		/// </summary>
		public void execute( SdtCacheRepository aP0_CacheRepository ,
							 SdtAPISessionParSDT aP1_SessionPar ,
							 ref SdtSessionSDT aP2_Session ,
							 out GXBaseCollection<SdtErrorSDT> aP3_Errors )
		{
			this.AV8CacheRepository = aP0_CacheRepository;
			this.AV9SessionPar = aP1_SessionPar;
			this.AV10Session = aP2_Session;
			initialize();
			executePrivate();
			aP2_Session=this.AV10Session;
			aP3_Errors=this.AV11Errors;
		}

		void executePrivate( )
		{
			// Any mode text other than REFRESHTOK skips all work, so the call ends with an empty
			// error list.
			if ( StringUtil.StrCmp(AV9SessionPar.gxTpr_Mode, "REFRESHTOK") == 0 )
			{
				/* Execute user subroutine: 'REFRESH.TOKEN' */
				S111 ();
			}
			cleanup();
		}

		protected void S111( )
		{
			/* 'REFRESH.TOKEN' Routine */
			AV13Now = DateTimeUtil.Now( context);
			/* Using cursor P00SA2 */
			pr_default.execute(0, new Object[] {AV8CacheRepository.gxTpr_Id, AV9SessionPar.gxTpr_Applicationid, AV9SessionPar.gxTpr_Refreshtoken});
			// Found is captured before close; the row's values stay in the P00SA2 arrays, which
			// the rest of the routine reads after the cursor is closed.
			AV14Found = (pr_default.getStatus(0) != 101);
			pr_default.close(0);
			if ( ! AV14Found )
			{
				// No open session of this application holds the refresh token: error 106 is added
				// and nothing is changed.
				S121( 106);
				return;
			}
			// Renewals left are checked before any token is made: with 0 or less error 108 is
			// added; with 3 the update later writes 2, and with 1 it writes 0, so the next refresh
			// of that session gets 108.
			if ( P00SA2_SesOauthTokenMaxRenew[0] <= 0 )
			{
				S121( 108);
				return;
			}
			// The policy is looked up for the session's user; its errors are appended to the
			// routine's list.
			new gamgetsecuritypolicy(context ).execute(  AV8CacheRepository,  P00SA2_UserGUID[0], out  AV15SecurityPolicy, out  AV16Errors2) ;
			new gamconcaterrors(context ).execute( ref  AV11Errors,  AV16Errors2) ;
			// The user is checked only when the policy was found, with all three rules on, so a
			// deleted, inactive or other-namespace user stops the refresh.
			if ( AV11Errors.Count == 0 )
			{
				AV17GAMGetUserDataValid_SDT.gxTpr_Isdeleted = true;
				AV17GAMGetUserDataValid_SDT.gxTpr_Isactive = true;
				AV17GAMGetUserDataValid_SDT.gxTpr_Issamenamespace = true;
				new gamgetuserdata(context ).execute(  AV8CacheRepository,  P00SA2_UserGUID[0],  AV17GAMGetUserDataValid_SDT, ref  AV18User, out  AV16Errors2) ;
				new gamconcaterrors(context ).execute( ref  AV11Errors,  AV16Errors2) ;
			}
			// Any error so far returns before tokens are made or the row is updated.
			if ( AV11Errors.Count > 0 )
			{
				return;
			}
			new gamgeneraterefreshtoken(context ).execute(  AV8CacheRepository,  1, out  AV19Token) ;
			new gamgeneraterefreshtoken(context ).execute(  AV8CacheRepository,  1, out  AV20RefreshToken) ;
			// The policy gives the lifetime in minutes; zero leaves the session without an expiry.
			AV21SesAppTokenExp = DateTime.MinValue;
			if ( AV15SecurityPolicy.gxTpr_Oauthtokenexpire != 0 )
			{
				// With a lifetime of 30, 60*30 = 1800 is passed to TAdd and added to the instant
				// read at the start of the routine.
				AV21SesAppTokenExp = DateTimeUtil.TAdd( AV13Now, 60*(AV15SecurityPolicy.gxTpr_Oauthtokenexpire));
			}
			/* Using cursor P00SA3 */
			pr_default.execute(1, new Object[] {AV19Token, AV20RefreshToken, AV21SesAppTokenExp, (short)(P00SA2_SesOauthTokenMaxRenew[0]-1), AV13Now, AV8CacheRepository.gxTpr_Id, P00SA2_SesToken[0]});
			// The update just run is keyed by repository and the old SesToken read from the row,
			// since SesToken itself is rewritten; it also stores the renewals less one and the
			// same instant as last access.
			pr_default.close(1);
			// Tells the provider's smart cache that the Session table changed after the update.
			pr_default.SmartCacheProvider.SetUpdated("Session");
			// The SSO REST token takes the server form when the session JSON carries one, else the
			// client form from the composed external token.
			AV22GAMSessionJSON_SDT.FromJSonString(P00SA2_SesJson[0], null);
			// RTrim then IsNullOrEmpty means a value of only blanks counts as absent and takes the
			// client path.
			if ( ! String.IsNullOrEmpty(StringUtil.RTrim( AV22GAMSessionJSON_SDT.gxTpr_Tokenssorest)) )
			{
				new gamgenerateexternaltokenssorestserver(context ).execute(  AV8CacheRepository,  AV19Token,  StringUtil.Trim( P00SA2_SesExtToken[0]),  AV22GAMSessionJSON_SDT.gxTpr_Tokenssorest, out  AV23SSORestToken) ;
			}
			else
			{
				new gamexternaltokencompose(context ).execute(  P00SA2_SesExtToken2[0],  P00SA2_SesExtToken3[0], out  AV24ExternalToken) ;
				new gamgenerateexternaltokenssorestclient(context ).execute(  AV8CacheRepository,  AV24ExternalToken, out  AV23SSORestToken) ;
			}
			AV10Session.gxTpr_Token = AV19Token;
			AV10Session.gxTpr_Refreshtoken = AV20RefreshToken;
			AV10Session.gxTpr_Ssoresttoken = AV23SSORestToken;
			AV10Session.gxTpr_Scope = StringUtil.Trim( P00SA2_SesOauthScope[0]);
			AV10Session.gxTpr_Securitypolicy = AV15SecurityPolicy;
			AV10Session.gxTpr_User = AV18User;
		}

		/// <summary>
		/// Adds one error with the given code and its description from the GAM message domain to
		/// the list returned by execute.
		/// </summary>
		protected void S121( short code )
		{
			/* 'ADDERROR' Routine */
			AV12Error = new SdtErrorSDT(context);
			AV12Error.gxTpr_Code = code;
			AV12Error.gxTpr_Message = gxdomaingamerrormessages.getDescription(context,AV12Error.gxTpr_Code);
			AV11Errors.Add(AV12Error, 0);
		}

		public override void cleanup( )
		{
			// Runs after every call, including early returns from the refresh routine, so the
			// commit covers the session update when one was made.
			context.CommitDataStores("gamsessionapi",pr_default);
			ExitApp();
		}

		public override void initialize( )
		{
			AV11Errors = new GXBaseCollection<SdtErrorSDT>( context, "ErrorSDT", "genexus.security");
			AV13Now = DateTime.MinValue;
			AV15SecurityPolicy = new SdtSecurityPolicySDT(context);
			AV16Errors2 = new GXBaseCollection<SdtErrorSDT>( context, "ErrorSDT", "genexus.security");
			AV17GAMGetUserDataValid_SDT = new SdtGAMGetUserDataValid_SDT(context);
			AV18User = new SdtUserSDT(context);
			AV19Token = "";
			AV20RefreshToken = "";
			AV21SesAppTokenExp = DateTime.MinValue;
			AV22GAMSessionJSON_SDT = new SdtGAMSessionJSON_SDT(context);
			AV23SSORestToken = "";
			AV24ExternalToken = "";
			P00SA2_SesToken = new string[] {""} ;
			P00SA2_UserGUID = new string[] {""} ;
			P00SA2_SesOauthScope = new string[] {""} ;
			P00SA2_SesOauthTokenMaxRenew = new short[1] ;
			P00SA2_SesExtToken = new string[] {""} ;
			P00SA2_SesExtToken2 = new string[] {""} ;
			P00SA2_SesExtToken3 = new string[] {""} ;
			P00SA2_SesJson = new string[] {""} ;
			// Two buffer sets match the two cursors: the select fills eight arrays in column
			// order, and the update gets an empty set since it returns no columns.
			pr_default = new DataStoreProvider(context, new gamsessionapi__default(),
				new Object[][] {
					new Object[] {
					P00SA2_SesToken, P00SA2_UserGUID, P00SA2_SesOauthScope, P00SA2_SesOauthTokenMaxRenew, P00SA2_SesExtToken, P00SA2_SesExtToken2, P00SA2_SesExtToken3, P00SA2_SesJson
					}
					, new Object[] {
					}
				}
			);
			context.Gx_err = 0;
		}

		private bool AV14Found ;
		private string AV19Token ;
		private string AV20RefreshToken ;
		private string AV23SSORestToken ;
		private string AV24ExternalToken ;
		private DateTime AV13Now ;
		private DateTime AV21SesAppTokenExp ;
		private IDataStoreProvider pr_default ;
		private string[] P00SA2_SesToken ;
		private string[] P00SA2_UserGUID ;
		private string[] P00SA2_SesOauthScope ;
		private short[] P00SA2_SesOauthTokenMaxRenew ;
		private string[] P00SA2_SesExtToken ;
		private string[] P00SA2_SesExtToken2 ;
		private string[] P00SA2_SesExtToken3 ;
		private string[] P00SA2_SesJson ;
		private GXBaseCollection<SdtErrorSDT> AV11Errors ;
		private GXBaseCollection<SdtErrorSDT> AV16Errors2 ;
		private SdtCacheRepository AV8CacheRepository ;
		private SdtAPISessionParSDT AV9SessionPar ;
		private SdtSessionSDT AV10Session ;
		private SdtErrorSDT AV12Error ;
		private SdtSecurityPolicySDT AV15SecurityPolicy ;
		private SdtGAMGetUserDataValid_SDT AV17GAMGetUserDataValid_SDT ;
		private SdtUserSDT AV18User ;
		private SdtGAMSessionJSON_SDT AV22GAMSessionJSON_SDT ;
	}

	public class gamsessionapi__default : DataStoreHelperBase, IDataStoreHelper
	{
		public ICursor[] getCursors( )
		{
			cursorDefinitions();
			return new Cursor[] {
				new ForEachCursor(def[0])
				,new UpdateCursor(def[1])
			};
		}

		private static CursorDef[] def;
		private void cursorDefinitions( )
		{
			if ( def == null )
			{
				// The select is keyed by repository, application and refresh token; with TOP 1 and
				// ORDER BY RepId, SesToken, a refresh token shared by two live sessions returns
				// the one with the lowest SesToken.
				Object[] prmP00SA2;
				prmP00SA2 = new Object[] {
				new ParDef("@AV8CacheRepository__Id",GXType.Int32,9,0) ,
				new ParDef("@AV9SessionPar__Applicationid",GXType.Int64,12,0) ,
				new ParDef("@AV9SessionPar__Refreshtoken",GXType.NVarChar,40,0)
				};
				// Parameter order must follow the array passed when running the update: new token,
				// new refresh token, expiry, renewals, last access, repository id, old token.
				Object[] prmP00SA3;
				prmP00SA3 = new Object[] {
				new ParDef("@SesToken",GXType.NVarChar,120,0) ,
				new ParDef("@SesRefreshToken",GXType.NVarChar,40,0) ,
				new ParDef("@SesAppTokenExp",GXType.DateTime2,10,5) ,
				new ParDef("@SesOauthTokenMaxRenew",GXType.Int16,4,0) ,
				new ParDef("@SesLastAcc",GXType.DateTime2,10,5) ,
				new ParDef("@AV8CacheRepository__Id",GXType.Int32,9,0) ,
				new ParDef("@P00SA2_SesToken",GXType.NVarChar,120,0)
				};
				// Only a session that has not ended can be renewed.
				def= new CursorDef[] {
					new CursorDef("P00SA2", "SELECT TOP 1 [SesToken], [UserGUID], [SesOauthScope], [SesOauthTokenMaxRenew], [SesExtToken], [SesExtToken2], [SesExtToken3], [SesJson] FROM gam.[Session] WITH (NOLOCK) WHERE ([RepId] = @AV8CacheRepository__Id) AND ([AppId] = @AV9SessionPar__Applicationid) AND ([SesRefreshToken] = @AV9SessionPar__Refreshtoken) AND ([SesEndDate] IS NULL) ORDER BY [RepId], [SesToken] ",false, GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKWARNING, false, this,prmP00SA2,1, GxCacheFrequency.OFF ,false,true )
					,new CursorDef("P00SA3", "UPDATE gam.[Session] SET [SesToken]=@SesToken, [SesRefreshToken]=@SesRefreshToken, [SesAppTokenExp]=@SesAppTokenExp, [SesOauthTokenMaxRenew]=@SesOauthTokenMaxRenew, [SesLastAcc]=@SesLastAcc  WHERE [RepId] = @AV8CacheRepository__Id and [SesToken] = @P00SA2_SesToken", GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKWARNING,prmP00SA3)
				};
			}
		}

		public void getResults( int cursor ,
								IFieldGetter rslt ,
								Object[] buf )
		{
			switch ( cursor )
			{
				// String lengths read: 120 for the session token and the first external token, 40
				// for the user GUID, 400 for the scope, 2000 for each other external token part
				// and 4000 for the session JSON.
				case 0 :
					((string[]) buf[0])[0] = rslt.getString(1, 120);
					((string[]) buf[1])[0] = rslt.getString(2, 40);
					((string[]) buf[2])[0] = rslt.getString(3, 400);
					((short[]) buf[3])[0] = rslt.getShort(4);
					((string[]) buf[4])[0] = rslt.getString(5, 120);
					((string[]) buf[5])[0] = rslt.getString(6, 2000);
					((string[]) buf[6])[0] = rslt.getString(7, 2000);
					((string[]) buf[7])[0] = rslt.getString(8, 4000);
					return;
			}
		}

		public override string getDataStoreName( )
		{
			return "GAM";
		}

	}

}
