/*
 * Exchanges an authorization code for a bearer-token response: the code's grant row is looked up
 * by repository, code and application, marked as used or failed, and its stored session token is
 * then checked against the session table. executePrivate runs S111 (grant check) and, only when it
 * left no errors, S121 (session check), which may call S131 to issue a refresh token. The steps
 * share state through instance fields: S111 sets the clock value, the session token and the
 * grant's user id that S121 then reads. Results come back as a filled token object plus an error
 * list, and an empty list means success. The nested helper class defines the five SQL cursors that
 * pr_default runs by index.
 */
using GeneXus.Cryptography;
using System;
using Microsoft.AspNetCore.Http;
using GeneXus.Application;
using GeneXus.Data;
using GeneXus.Data.NTier;
using GeneXus.Utils;
namespace GeneXus.Security.API {
	/// <summary>
	/// One instance serves one call. The fields hold that call's inputs, cursor buffers and
	/// results, so an instance is not meant to run two requests at the same time.
	/// </summary>
	public class gamoauth20validaccesscodeandactivetoken : GeneXus.Procedure.GXProcedure {
		/// <summary>
		/// Standalone use: the procedure builds and owns its context, so IsMain makes cleanup close
		/// the connections afterwards.
		/// </summary>
		public gamoauth20validaccesscodeandactivetoken( )
		{
			context = new Application.GxContext( );
			GeneXus.Data.NTier.DataStoreUtil.LoadDataStores( context);
			dsGAM = this.context.GetDataStore("GAM");
			dsDefault = this.context.GetDataStore("Gam");
			IsMain = true;
			context.SetDefaultTheme("Modern"  , false );
		}

		/// <summary>
		/// Nested use: the caller's context and connections are shared, and IsMain stays false so
		/// cleanup leaves those connections open for the caller.
		/// </summary>
		public gamoauth20validaccesscodeandactivetoken( IGxContext context )
		{
			this.context = context;
			IsMain = false ;
			dsGAM = context.GetDataStore("GAM");
			dsDefault = context.GetDataStore("Gam");
		}

		/// <summary>
		/// Inputs are copied to fields before initialize runs. initialize replaces the token object
		/// and error list created here, so the outputs handed back are the instances created by
		/// initialize.
		/// </summary>
		public void execute( SdtCacheRepository aP0_CacheRepository ,
							 SdtApplicationSDT aP1_Application ,
							 string aP2_AccessCode ,
							 out SdtOauth20AccessTokenSDT aP3_GAMOauth20AccessTokenSDT ,
							 out GXBaseCollection<SdtErrorSDT> aP4_Errors )
		{
			this.AV11CacheRepository = aP0_CacheRepository;
			this.AV10Application = aP1_Application;
			this.AV8AccessCode = aP2_AccessCode;
			this.AV14GAMOauth20AccessTokenSDT = new SdtOauth20AccessTokenSDT(context) ;
			this.AV13Errors = new GXBaseCollection<SdtErrorSDT>( context, "ErrorSDT", "genexus.security") ;
			initialize();
			executePrivate();
			aP3_GAMOauth20AccessTokenSDT=this.AV14GAMOauth20AccessTokenSDT;
			aP4_Errors=this.AV13Errors;
		}

		/// <summary>
		/// Same as execute, but the error list also comes back as the return value, so a caller can
		/// test its Count directly.
		/// </summary>
		public GXBaseCollection<SdtErrorSDT> executeUdp( SdtCacheRepository aP0_CacheRepository ,
														 SdtApplicationSDT aP1_Application ,
														 string aP2_AccessCode ,
														 out SdtOauth20AccessTokenSDT aP3_GAMOauth20AccessTokenSDT )
		{
			execute(aP0_CacheRepository, aP1_Application, aP2_AccessCode, out aP3_GAMOauth20AccessTokenSDT, out aP4_Errors);
			return AV13Errors ;
		}

		/// <summary>
		/// Runs the work on a separate instance through Submit. That instance gets its own copies
		/// of the inputs and is initialized here, before Submit hands it to executePrivateCatch.
		/// </summary>
		public void executeSubmit( SdtCacheRepository aP0_CacheRepository ,
								   SdtApplicationSDT aP1_Application ,
								   string aP2_AccessCode ,
								   out SdtOauth20AccessTokenSDT aP3_GAMOauth20AccessTokenSDT ,
								   out GXBaseCollection<SdtErrorSDT> aP4_Errors )
		{
			gamoauth20validaccesscodeandactivetoken objgamoauth20validaccesscodeandactivetoken;
			objgamoauth20validaccesscodeandactivetoken = new gamoauth20validaccesscodeandactivetoken();
			objgamoauth20validaccesscodeandactivetoken.AV11CacheRepository = aP0_CacheRepository;
			objgamoauth20validaccesscodeandactivetoken.AV10Application = aP1_Application;
			objgamoauth20validaccesscodeandactivetoken.AV8AccessCode = aP2_AccessCode;
			objgamoauth20validaccesscodeandactivetoken.AV14GAMOauth20AccessTokenSDT = new SdtOauth20AccessTokenSDT(context) ;
			objgamoauth20validaccesscodeandactivetoken.AV13Errors = new GXBaseCollection<SdtErrorSDT>( context, "ErrorSDT", "genexus.security") ;
			// Copies this context's submit settings onto the new instance's own context before it
			// runs.
			objgamoauth20validaccesscodeandactivetoken.context.SetSubmitInitialConfig(context);
			objgamoauth20validaccesscodeandactivetoken.initialize();
			Submit( executePrivateCatch,objgamoauth20validaccesscodeandactivetoken);
			aP3_GAMOauth20AccessTokenSDT=this.AV14GAMOauth20AccessTokenSDT;
			aP4_Errors=this.AV13Errors;
		}

		/// <summary>
		/// The stateInfo argument is the instance built by executeSubmit. A failure is written to
		/// the event log and then rethrown, so the caller still sees the exception.
		/// </summary>
		void executePrivateCatch( object stateInfo )
		{
			try
			{
				((gamoauth20validaccesscodeandactivetoken)stateInfo).executePrivate();
			}
			catch ( Exception e )
			{
				GXUtil.SaveToEventLog("GeneXus 18 U2 - Trunk", e);
				throw;
			}
		}

		/// <summary>
		/// Control flow: S111 always runs. S121 runs only when S111 added no errors, so an unknown,
		/// expired or replayed code never reaches the session lookup. Each path ends in cleanup,
		/// which commits the grant update made by S111 even when errors were recorded.
		/// </summary>
		void executePrivate( )
		{
			if ( AV11CacheRepository.gxTpr_Enabletracing > 0 )
			{
				context.StatusMessage( "GAMTrace-==+++GAMOauth20ValidAccessCodeAndActiveToken ====== START ---") ;
				context.StatusMessage( "GAMTrace-&Parm1:"+StringUtil.Str( AV11CacheRepository.gxTpr_Id, 9, 0));
				context.StatusMessage( "GAMTrace-&Parm2:"+AV10Application.ToJSonString(false, true));
				// Secrets are traced only as "****" or empty, so logs show whether a value was
				// present but not what it was.
				context.StatusMessage( "GAMTrace-&Parm3:"+MaskSecret( AV8AccessCode));
			}
			/* Execute user subroutine: 'VALID.ACCESS.CODE' */
			S111 ();
			// S111 and S121 clear returnInSub when they start, so this only stops early if a
			// routine sets it again.
			if ( returnInSub )
			{
				cleanup();
				return;
			}
			if ( AV13Errors.Count == 0 )
			{
				/* Execute user subroutine: 'VALID.TOKEN' */
				S121 ();
				if ( returnInSub )
				{
					cleanup();
					return;
				}
			}
			// Exit trace: the token object is masked as a whole, because its JSON carries the
			// access and refresh tokens.
			if ( AV11CacheRepository.gxTpr_Enabletracing > 0 )
			{
				context.StatusMessage( "GAMTrace-&GAMOauth20AccessTokenSDT:"+MaskSecret( AV14GAMOauth20AccessTokenSDT.ToJSonString(false, true)));
				context.StatusMessage( "GAMTrace-&Errors..:"+AV13Errors.ToJSonString(false));
				context.StatusMessage( "GAMTrace-==-GAMOauth20ValidAccessCodeAndActiveToken ====== END ---") ;
			}
			cleanup();
		}

		/// <summary>
		/// Returns "" for null or empty input and a fixed four-star string otherwise, so neither
		/// the content nor the length of a secret reaches the trace.
		/// </summary>
		private static string MaskSecret( string value )
		{
			return String.IsNullOrEmpty(value) ? "" : "****";
		}

		/// <summary>
		/// Reads the grant for this code, decides its new status and revoked date, and writes them
		/// back. On success it leaves AV9Token and AV23UserGUID set for S121, and AV15Now fixed as
		/// the single clock reading used by both routines.
		/// </summary>
		protected void S111( )
		{
			/* 'VALID.ACCESS.CODE' Routine */
			returnInSub = false;
			if ( AV11CacheRepository.gxTpr_Enabletracing > 0 )
			{
				context.StatusMessage( "GAMTrace-==ValidAccessCode ++++++") ;
				context.StatusMessage( "GAMTrace-ValidToken &AccessCode:"+MaskSecret( AV8AccessCode));
			}
			// Time is read once here. All later expiry checks and written timestamps in S121 reuse
			// this value, so one request works from one consistent clock reading.
			AV15Now = DateTimeUtil.Now( context);
			AV38GrantFound = 0;
			/* Using cursor P00ME2 */
			pr_default.execute(0, new Object[] {AV11CacheRepository.gxTpr_Id, AV8AccessCode, AV10Application.gxTpr_Id});
			// The cursor is SELECT TOP 1, so the loop body runs at most once and the break just
			// leaves after copying that row. Status 101 means no more rows.
			while ( (pr_default.getStatus(0) != 101) )
			{
				A1033OGUserAppStatus = P00ME2_A1033OGUserAppStatus[0];
				A131AppId = P00ME2_A131AppId[0];
				A901OGUserAppCode = P00ME2_A901OGUserAppCode[0];
				A1RepId = P00ME2_A1RepId[0];
				A906OGUserAppRevokedDate = P00ME2_A906OGUserAppRevokedDate[0];
				n906OGUserAppRevokedDate = P00ME2_n906OGUserAppRevokedDate[0];
				A1032OGUserAppExpire = P00ME2_A1032OGUserAppExpire[0];
				n1032OGUserAppExpire = P00ME2_n1032OGUserAppExpire[0];
				A907OGUserAppSesToken = P00ME2_A907OGUserAppSesToken[0];
				n907OGUserAppSesToken = P00ME2_n907OGUserAppSesToken[0];
				A286UserGUID = P00ME2_A286UserGUID[0];
				n286UserGUID = P00ME2_n286UserGUID[0];
				AV38GrantFound = 1;
				AV17OGUserAppRevokedDate = A906OGUserAppRevokedDate;
				AV16OGUserAppExpire = A1032OGUserAppExpire;
				AV9Token = A907OGUserAppSesToken;
				AV23UserGUID = A286UserGUID;
				break;
			}
			// Closing the cursor before any update frees it. The later UPDATE on the same table is
			// a separate cursor (index 1).
			pr_default.close(0);
			// No matching row for this repository, code and application gives error 291, and the
			// count check below then skips the update entirely.
			if ( AV38GrantFound == 0 )
			{
				AV12Error = new SdtErrorSDT(context);
				AV12Error.gxTpr_Code = 291;
				AV12Error.gxTpr_Message = GeneXus.Programs.genexussecuritycommon.gxdomaingamerrormessages.getDescription(context,AV12Error.gxTpr_Code);
				AV13Errors.Add(AV12Error, 0);
			}
			if ( AV13Errors.Count == 0 )
			{
				// DateTime.MinValue stands for "no expiry set", so a grant with no stored expiry
				// never fails here. Example: expiry 10:00 and AV15Now 10:05 gives status "F",
				// revoked date 10:05 and error 134, which still gets written to the row below.
				if ( ! (DateTime.MinValue==AV16OGUserAppExpire) && ( AV15Now > AV16OGUserAppExpire ) )
				{
					AV17OGUserAppRevokedDate = AV15Now;
					AV18OGUserAppStatus = "F";
					AV12Error = new SdtErrorSDT(context);
					AV12Error.gxTpr_Code = 134;
					AV12Error.gxTpr_Message = GeneXus.Programs.genexussecuritycommon.gxdomaingamerrormessages.getDescription(context,AV12Error.gxTpr_Code);
					AV13Errors.Add(AV12Error, 0);
				}
				else if ( DateTime.MinValue==AV17OGUserAppRevokedDate )
				{
					// First redemption: the revoked date is stamped with the current time and the
					// status set to "C", so a second use of the same code takes the replay branch.
					AV17OGUserAppRevokedDate = AV15Now;
					AV18OGUserAppStatus = "C";
				}
				else
				{
					// Already revoked, so the code is being replayed. Blanking the token and user
					// id makes the session lookup in S121 find nothing and report error 16, while
					// the update below rewrites the revoked date and status with the values
					// already stored.
					AV18OGUserAppStatus = A1033OGUserAppStatus;
					AV9Token = "";
					AV23UserGUID = "";
				}
				if ( AV11CacheRepository.gxTpr_Enabletracing > 0 )
				{
					context.StatusMessage( "GAMTrace-Update Grant - Status:"+AV18OGUserAppStatus+"   Date:"+context.localUtil.TToC( AV17OGUserAppRevokedDate, 10, 5, (short)((StringUtil.StrCmp(context.GetLanguageProperty( "time_fmt"), "12")==0) ? 1 : 0), 1, "/", ":", " "));
				}
				// The revoked date is always written as non-null. The update runs for all three
				// branches above, including the expired one that already added error 134.
				n906OGUserAppRevokedDate = false;
				/* Using cursor P00ME3 */
				pr_default.execute(1, new Object[] {n906OGUserAppRevokedDate, AV17OGUserAppRevokedDate, AV18OGUserAppStatus, AV11CacheRepository.gxTpr_Id, AV8AccessCode});
				pr_default.close(1);
				// Marks the cached OauthGrantUserApp data as stale so later cached reads do not
				// return the old status.
				pr_default.SmartCacheProvider.SetUpdated("OauthGrantUserApp");
			}
		}

		/// <summary>
		/// Looks up the session named by the grant's token and checks it against the grant's user
		/// and the security policy. It then either ends an expired session with error 13, or renews
		/// the session's OAuth fields and fills the token response. Its checks run in order, and
		/// each one is skipped once AV13Errors is non-empty.
		/// </summary>
		protected void S121( )
		{
			/* 'VALID.TOKEN' Routine */
			returnInSub = false;
			if ( AV11CacheRepository.gxTpr_Enabletracing > 0 )
			{
				context.StatusMessage( "GAMTrace-==ValidToken ++++++") ;
				context.StatusMessage( "GAMTrace-ValidToken &Token:"+MaskSecret( AV9Token));
			}
			AV40SessionFound = 0;
			// These two fields are the parameters of cursors 2, 3 and 4, so they are set again
			// before each of those queries.
			AV41Sessions_1_repositoryid = AV11CacheRepository.gxTpr_Id;
			AV42Sessions_2_token = AV9Token;
			/* Using cursor P00ME4 */
			pr_default.execute(2, new Object[] {AV41Sessions_1_repositoryid, AV42Sessions_2_token});
			// TOP 1 query again: at most one session row is copied. The user id, scope and parent
			// token are trimmed when copied, but the grant's AV23UserGUID is not.
			while ( (pr_default.getStatus(2) != 101) )
			{
				A82SesSts = P00ME4_A82SesSts[0];
				A276SesToken = P00ME4_A276SesToken[0];
				A1RepId = P00ME4_A1RepId[0];
				A286UserGUID = P00ME4_A286UserGUID[0];
				n286UserGUID = P00ME4_n286UserGUID[0];
				A892SesAppTokenExp = P00ME4_A892SesAppTokenExp[0];
				n892SesAppTokenExp = P00ME4_n892SesAppTokenExp[0];
				A1085SesOauthScope = P00ME4_A1085SesOauthScope[0];
				n1085SesOauthScope = P00ME4_n1085SesOauthScope[0];
				A534SesExtToken = P00ME4_A534SesExtToken[0];
				A1067SesExtToken2 = P00ME4_A1067SesExtToken2[0];
				n1067SesExtToken2 = P00ME4_n1067SesExtToken2[0];
				A1127SesExtToken3 = P00ME4_A1127SesExtToken3[0];
				n1127SesExtToken3 = P00ME4_n1127SesExtToken3[0];
				A1138SesJson = P00ME4_A1138SesJson[0];
				n1138SesJson = P00ME4_n1138SesJson[0];
				AV40SessionFound = 1;
				AV22SesUserGUID = StringUtil.Trim( A286UserGUID);
				AV19SesAppTokenExp = A892SesAppTokenExp;
				AV30SesOauthScope = StringUtil.Trim( A1085SesOauthScope);
				AV33ParentToken = StringUtil.Trim( A534SesExtToken);
				// The two extra token columns are combined into AV34ExternalToken. That value is
				// only used later if the session JSON has no SSO REST token.
				new gamexternaltokencompose(context ).execute(  A1067SesExtToken2,  A1127SesExtToken3, out  AV34ExternalToken) ;
				// The session's JSON column is parsed so its SSO REST token field can pick the
				// token generator further down.
				AV31GAMSessionJSON_SDT.FromJSonString(A1138SesJson, null);
				break;
			}
			pr_default.close(2);
			// A missing session gives error 16. This also covers the replay case, where S111
			// blanked the token.
			if ( AV40SessionFound == 0 )
			{
				AV12Error = new SdtErrorSDT(context);
				AV12Error.gxTpr_Code = 16;
				AV12Error.gxTpr_Message = GeneXus.Programs.genexussecuritycommon.gxdomaingamerrormessages.getDescription(context,AV12Error.gxTpr_Code);
				AV13Errors.Add(AV12Error, 0);
			}
			if ( AV13Errors.Count == 0 )
			{
				// Policy errors are appended to the shared list with gamconcaterrors instead of
				// replacing it, so any earlier errors are kept.
				new gamgetsecuritypolicy(context ).execute(  AV11CacheRepository,  AV22SesUserGUID, out  AV25SecurityPolicy, out  AV26Errors2) ;
				new gamconcaterrors(context ).execute( ref  AV13Errors,  AV26Errors2) ;
			}
			if ( AV13Errors.Count == 0 )
			{
				if ( AV11CacheRepository.gxTpr_Enabletracing > 0 )
				{
					context.StatusMessage( "GAMTrace-ValidToken &SesUserGUID:"+AV22SesUserGUID);
					context.StatusMessage( "GAMTrace-ValidToken &SecurityPolicy:"+AV25SecurityPolicy.ToJSonString(false, true));
					context.StatusMessage( "GAMTrace-ValidToken &ParentToken:"+MaskSecret( AV33ParentToken));
				}
				// The session must belong to the same user as the grant. A mismatch gives error
				// 121, and no session data is changed.
				if ( StringUtil.StrCmp(AV23UserGUID, AV22SesUserGUID) == 0 )
				{
					// A MinValue session expiry means the session has no application-token expiry,
					// so only a set value that lies before AV15Now counts as expired.
					if ( ! (DateTime.MinValue==AV19SesAppTokenExp) )
					{
						if ( AV15Now > AV19SesAppTokenExp )
						{
							if ( AV11CacheRepository.gxTpr_Enabletracing > 0 )
							{
								context.StatusMessage( "GAMTrace-ValidToken Expired - &Now:"+context.localUtil.TToC( AV15Now, 10, 5, (short)((StringUtil.StrCmp(context.GetLanguageProperty( "time_fmt"), "12")==0) ? 1 : 0), 1, "/", ":", " ")+"   &SesAppTokenExp:"+context.localUtil.TToC( AV19SesAppTokenExp, 10, 5, (short)((StringUtil.StrCmp(context.GetLanguageProperty( "time_fmt"), "12")==0) ? 1 : 0), 1, "/", ":", " "));
							}
							AV12Error = new SdtErrorSDT(context);
							AV12Error.gxTpr_Code = 13;
							AV12Error.gxTpr_Message = GeneXus.Programs.genexussecuritycommon.gxdomaingamerrormessages.getDescription(context,AV12Error.gxTpr_Code);
							AV13Errors.Add(AV12Error, 0);
							// Expired session: its end date is set to AV15Now through cursor 3,
							// and the routine returns with error 13. executePrivate then still
							// traces and commits.
							AV41Sessions_1_repositoryid = AV11CacheRepository.gxTpr_Id;
							AV42Sessions_2_token = AV9Token;
							/* Using cursor P00ME5 */
							pr_default.execute(3, new Object[] {AV15Now, AV41Sessions_1_repositoryid, AV42Sessions_2_token});
							pr_default.close(3);
							pr_default.SmartCacheProvider.SetUpdated("Session");
							// This return does not set returnInSub, so executePrivate continues
							// with its final trace and cleanup.
							return;
						}
					}
					// A session created from a parent token is only usable while that parent token
					// is alive. gamvalidalivetoken replaces AV13Errors with its own result.
					if ( ! String.IsNullOrEmpty(StringUtil.RTrim( AV33ParentToken)) )
					{
						new gamvalidalivetoken(context ).execute(  AV11CacheRepository,  AV33ParentToken, out  AV13Errors) ;
					}
					if ( AV13Errors.Count == 0 )
					{
						// Validity filter passed to gamgetuserdata.
						AV28GAMGetUserDataValid_SDT.gxTpr_Isdeleted = true;
						AV28GAMGetUserDataValid_SDT.gxTpr_Isactive = true;
						AV28GAMGetUserDataValid_SDT.gxTpr_Issamenamespace = true;
						// Like the parent check above, this call overwrites AV13Errors. A user that
						// fails the validity filter ends the routine here, before the session update
						// and token issue below.
						new gamgetuserdata(context ).execute(  AV11CacheRepository,  AV22SesUserGUID,  AV28GAMGetUserDataValid_SDT, ref  AV29User, out  AV13Errors) ;
						if ( AV13Errors.Count > 0 )
						{
							return;
						}
						// The policy value is in minutes. It is stored unchanged on the session
						// and multiplied by 60 for the seconds-based time arithmetic below.
						AV24SesOauthTokenExpires = AV25SecurityPolicy.gxTpr_Oauthtokenexpire;
						AV19SesAppTokenExp = DateTime.MinValue;
						// A zero policy value means no expiry: SesAppTokenExp stays MinValue, S131
						// is skipped and AV27RefreshToken keeps the "" set in initialize. Example:
						// a value of 30 gives AV15Now plus 1800 seconds and expires_in 1800.
						if ( AV25SecurityPolicy.gxTpr_Oauthtokenexpire != 0 )
						{
							AV19SesAppTokenExp = DateTimeUtil.TAdd( AV15Now, 60*(AV25SecurityPolicy.gxTpr_Oauthtokenexpire));
							/* Execute user subroutine: 'RENEW.REFRESH.TOKEN' */
							S131 ();
							if (returnInSub) return;
						}
						if ( AV11CacheRepository.gxTpr_Enabletracing > 0 )
						{
							context.StatusMessage( "GAMTrace-ValidToken Token OK:"+MaskSecret( StringUtil.Trim( AV9Token)));
						}
						// Renews the session in place through cursor 4. The four null flags are
						// cleared so that every nullable column gets the value passed instead of
						// NULL.
						AV41Sessions_1_repositoryid = AV11CacheRepository.gxTpr_Id;
						AV42Sessions_2_token = AV9Token;
						n1084SesOauthTokenExpires = false;
						n1083SesOauthTokenMaxRenew = false;
						n1030SesRefreshToken = false;
						n892SesAppTokenExp = false;
						/* Using cursor P00ME6 */
						pr_default.execute(4, new Object[] {n1084SesOauthTokenExpires, AV24SesOauthTokenExpires, n1083SesOauthTokenMaxRenew, AV25SecurityPolicy.gxTpr_Oauthtokenmaximumrenovations, AV27RefreshToken, n892SesAppTokenExp, AV19SesAppTokenExp, AV15Now, AV41Sessions_1_repositoryid, AV42Sessions_2_token});
						pr_default.close(4);
						pr_default.SmartCacheProvider.SetUpdated("Session");
						// A non-blank SSO REST token in the session JSON selects the server-side
						// generator, which also gets the session and parent tokens. Otherwise the
						// client-side generator builds one from the composed external token.
						if ( ! String.IsNullOrEmpty(StringUtil.RTrim( AV31GAMSessionJSON_SDT.gxTpr_Tokenssorest)) )
						{
							new gamgenerateexternaltokenssorestserver(context ).execute(  AV11CacheRepository,  AV9Token,  AV33ParentToken,  AV31GAMSessionJSON_SDT.gxTpr_Tokenssorest, out  AV32SSORestToken) ;
						}
						else
						{
							new gamgenerateexternaltokenssorestclient(context ).execute(  AV11CacheRepository,  AV34ExternalToken, out  AV32SSORestToken) ;
						}
						if ( AV11CacheRepository.gxTpr_Enabletracing > 0 )
						{
							context.StatusMessage( "GAMTrace-ValidToken &SSORestToken:"+MaskSecret( StringUtil.Trim( AV32SSORestToken)));
						}
						// The SSO REST token replaces the plain session token only when the
						// application has SSO REST enabled and a non-blank token was produced.
						// Otherwise the session token itself is returned.
						if ( AV10Application.gxTpr_Ssorestenable && !String.IsNullOrEmpty(StringUtil.RTrim( AV32SSORestToken)) )
						{
							AV14GAMOauth20AccessTokenSDT.gxTpr_Access_token = StringUtil.Trim( AV32SSORestToken);
						}
						else
						{
							AV14GAMOauth20AccessTokenSDT.gxTpr_Access_token = StringUtil.Trim( AV9Token);
						}
						AV14GAMOauth20AccessTokenSDT.gxTpr_Token_type = "Bearer";
						// expires_in is in seconds while the policy is in minutes. For example, 30
						// gives 1800, and a zero policy gives 0.
						AV14GAMOauth20AccessTokenSDT.gxTpr_Expires_in = AV24SesOauthTokenExpires*60;
						AV14GAMOauth20AccessTokenSDT.gxTpr_Refresh_token = StringUtil.Trim( AV27RefreshToken);
						AV14GAMOauth20AccessTokenSDT.gxTpr_Scope = StringUtil.Trim( AV30SesOauthScope);
						AV14GAMOauth20AccessTokenSDT.gxTpr_User_guid = StringUtil.Trim( AV22SesUserGUID);
						return;
					}
				}
				else
				{
					// Error 121 is added only on the user mismatch path, after the policy lookup
					// succeeded.
					AV12Error = new SdtErrorSDT(context);
					AV12Error.gxTpr_Code = 121;
					AV12Error.gxTpr_Message = GeneXus.Programs.genexussecuritycommon.gxdomaingamerrormessages.getDescription(context,AV12Error.gxTpr_Code);
					AV13Errors.Add(AV12Error, 0);
				}
			}
		}

		/// <summary>
		/// Chooses the refresh token that cursor 4 will store. Auto-registered users and policies
		/// that allow no renewals get "" here. In every other case gamgeneraterefreshtoken is
		/// called with 1.
		/// </summary>
		protected void S131( )
		{
			/* 'RENEW.REFRESH.TOKEN' Routine */
			returnInSub = false;
			// This reads AV29User, which gamgetuserdata fills, so S131 must run after that call,
			// as it does in S121.
			if ( AV29User.gxTpr_Isautoregistereduser )
			{
				AV27RefreshToken = "";
				return;
			}
			if ( AV25SecurityPolicy.gxTpr_Oauthtokenmaximumrenovations > 0 )
			{
				new gamgeneraterefreshtoken(context ).execute(  AV11CacheRepository,  1, out  AV27RefreshToken) ;
			}
			else
			{
				AV27RefreshToken = "";
			}
		}

		/// <summary>
		/// Commits all changes from both routines in one step, including the grant update when
		/// later checks failed. Connections are closed only when this instance owns its context.
		/// </summary>
		public override void cleanup( )
		{
			context.CommitDataStores( "gamoauth20validaccesscodeandactivetoken",pr_default);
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
		/// Resets every field and sets up pr_default. The result buffers are length-one arrays that
		/// getResults writes into, and the procedure reads slot 0 after each row is fetched.
		/// </summary>
		public override void initialize( )
		{
			AV14GAMOauth20AccessTokenSDT = new SdtOauth20AccessTokenSDT(context);
			AV13Errors = new GXBaseCollection<SdtErrorSDT>( context, "ErrorSDT", "genexus.security");
			AV15Now = DateTime.MinValue;
			scmdbuf = "";
			// Buffer arrays are created before pr_default below, because the provider is given
			// these same array instances. Replacing one later would cut it off from the cursor.
			P00ME2_A1033OGUserAppStatus = new string[] {""} ;
			P00ME2_A131AppId = new long[1] ;
			P00ME2_A901OGUserAppCode = new string[] {""} ;
			P00ME2_A1RepId = new int[1] ;
			P00ME2_A906OGUserAppRevokedDate = new DateTime[] {DateTime.MinValue} ;
			P00ME2_n906OGUserAppRevokedDate = new bool[] {false} ;
			P00ME2_A1032OGUserAppExpire = new DateTime[] {DateTime.MinValue} ;
			P00ME2_n1032OGUserAppExpire = new bool[] {false} ;
			P00ME2_A907OGUserAppSesToken = new string[] {""} ;
			P00ME2_n907OGUserAppSesToken = new bool[] {false} ;
			P00ME2_A286UserGUID = new string[] {""} ;
			P00ME2_n286UserGUID = new bool[] {false} ;
			A1033OGUserAppStatus = "";
			A901OGUserAppCode = "";
			A906OGUserAppRevokedDate = DateTime.MinValue;
			A1032OGUserAppExpire = DateTime.MinValue;
			A907OGUserAppSesToken = "";
			A286UserGUID = "";
			AV17OGUserAppRevokedDate = DateTime.MinValue;
			AV16OGUserAppExpire = DateTime.MinValue;
			AV9Token = "";
			AV23UserGUID = "";
			AV12Error = new SdtErrorSDT(context);
			// "A" is only the starting status. Each S111 path that reaches the grant update first
			// assigns "F", "C" or the stored status.
			AV18OGUserAppStatus = "A";
			AV42Sessions_2_token = "";
			P00ME4_A82SesSts = new string[] {""} ;
			P00ME4_A276SesToken = new string[] {""} ;
			P00ME4_A1RepId = new int[1] ;
			P00ME4_A286UserGUID = new string[] {""} ;
			P00ME4_n286UserGUID = new bool[] {false} ;
			P00ME4_A892SesAppTokenExp = new DateTime[] {DateTime.MinValue} ;
			P00ME4_n892SesAppTokenExp = new bool[] {false} ;
			P00ME4_A1085SesOauthScope = new string[] {""} ;
			P00ME4_n1085SesOauthScope = new bool[] {false} ;
			P00ME4_A534SesExtToken = new string[] {""} ;
			P00ME4_A1067SesExtToken2 = new string[] {""} ;
			P00ME4_n1067SesExtToken2 = new bool[] {false} ;
			P00ME4_A1127SesExtToken3 = new string[] {""} ;
			P00ME4_n1127SesExtToken3 = new bool[] {false} ;
			P00ME4_A1138SesJson = new string[] {""} ;
			P00ME4_n1138SesJson = new bool[] {false} ;
			A82SesSts = "";
			A276SesToken = "";
			A892SesAppTokenExp = DateTime.MinValue;
			A1085SesOauthScope = "";
			A534SesExtToken = "";
			A1067SesExtToken2 = "";
			A1127SesExtToken3 = "";
			A1138SesJson = "";
			AV22SesUserGUID = "";
			AV19SesAppTokenExp = DateTime.MinValue;
			AV30SesOauthScope = "";
			AV33ParentToken = "";
			AV34ExternalToken = "";
			AV31GAMSessionJSON_SDT = new SdtGAMSessionJSON_SDT(context);
			AV25SecurityPolicy = new SdtSecurityPolicySDT(context);
			AV26Errors2 = new GXBaseCollection<SdtErrorSDT>( context, "ErrorSDT", "genexus.security");
			A94SesEndDate = DateTime.MinValue;
			AV28GAMGetUserDataValid_SDT = new SdtGAMGetUserDataValid_SDT(context);
			AV29User = new SdtUserSDT(context);
			AV27RefreshToken = "";
			A87SesLastAcc = DateTime.MinValue;
			AV32SSORestToken = "";
			// The outer array has one entry per cursor, in getCursors order. Cursors 0 and 2 get
			// result buffers in the column order of getResults, and the three UPDATE cursors get
			// empty sets.
			pr_default = new DataStoreProvider(context, new gamoauth20validaccesscodeandactivetoken__default(),
				new Object[][] {
					new Object[] {
					P00ME2_A1033OGUserAppStatus, P00ME2_A131AppId, P00ME2_A901OGUserAppCode, P00ME2_A1RepId, P00ME2_A906OGUserAppRevokedDate, P00ME2_n906OGUserAppRevokedDate, P00ME2_A1032OGUserAppExpire, P00ME2_n1032OGUserAppExpire, P00ME2_A907OGUserAppSesToken, P00ME2_n907OGUserAppSesToken,
					P00ME2_A286UserGUID
					}
					, new Object[] {
					}
					, new Object[] {
					P00ME4_A82SesSts, P00ME4_A276SesToken, P00ME4_A1RepId, P00ME4_A286UserGUID, P00ME4_n286UserGUID, P00ME4_A892SesAppTokenExp, P00ME4_n892SesAppTokenExp, P00ME4_A1085SesOauthScope, P00ME4_n1085SesOauthScope, P00ME4_A534SesExtToken,
					P00ME4_A1067SesExtToken2, P00ME4_n1067SesExtToken2, P00ME4_A1127SesExtToken3, P00ME4_n1127SesExtToken3, P00ME4_A1138SesJson, P00ME4_n1138SesJson
					}
					, new Object[] {
					}
					, new Object[] {
					}
				}
			);
			// Clears the context error code so that no leftover value from an earlier call is
			// seen.
			context.Gx_err = 0;
		}

		/// <summary>
		/// Both flags are 0 or 1 and record whether the TOP 1 loop copied a row. The routines test
		/// them after the loop to choose errors 291 and 16.
		/// </summary>
		private short AV38GrantFound ;
		private short AV40SessionFound ;
		private short A1083SesOauthTokenMaxRenew ;
		private int A1RepId ;
		private int AV41Sessions_1_repositoryid ;
		private int AV24SesOauthTokenExpires ;
		private int A1084SesOauthTokenExpires ;
		private long A131AppId ;
		private string AV8AccessCode ;
		private string scmdbuf ;
		private string A1033OGUserAppStatus ;
		private string A901OGUserAppCode ;
		private string A907OGUserAppSesToken ;
		private string A286UserGUID ;
		private string AV9Token ;
		private string AV23UserGUID ;
		private string AV18OGUserAppStatus ;
		private string AV42Sessions_2_token ;
		private string A82SesSts ;
		private string A276SesToken ;
		private string A534SesExtToken ;
		private string AV22SesUserGUID ;
		private string AV33ParentToken ;
		private string AV27RefreshToken ;
		private DateTime AV15Now ;
		private DateTime A906OGUserAppRevokedDate ;
		private DateTime A1032OGUserAppExpire ;
		private DateTime AV17OGUserAppRevokedDate ;
		private DateTime AV16OGUserAppExpire ;
		private DateTime A892SesAppTokenExp ;
		private DateTime AV19SesAppTokenExp ;
		private DateTime A94SesEndDate ;
		private DateTime A87SesLastAcc ;
		/// <summary>
		/// Set by a routine to tell executePrivate to run cleanup and stop early. Each routine
		/// clears it when it starts.
		/// </summary>
		private bool returnInSub ;
		private bool n906OGUserAppRevokedDate ;
		private bool n1032OGUserAppExpire ;
		private bool n907OGUserAppSesToken ;
		private bool n286UserGUID ;
		private bool n892SesAppTokenExp ;
		private bool n1085SesOauthScope ;
		private bool n1067SesExtToken2 ;
		private bool n1127SesExtToken3 ;
		private bool n1138SesJson ;
		private bool n1084SesOauthTokenExpires ;
		private bool n1083SesOauthTokenMaxRenew ;
		private bool n1030SesRefreshToken ;
		private string A1127SesExtToken3 ;
		private string A1138SesJson ;
		private string AV34ExternalToken ;
		private string A1085SesOauthScope ;
		private string A1067SesExtToken2 ;
		private string AV30SesOauthScope ;
		private string AV32SSORestToken ;
		private GeneXus.Data.IGxDataStore dsGAM ;
		private GeneXus.Data.IGxDataStore dsDefault ;
		/// <summary>
		/// Runs the cursors defined by the helper class below, selected by index 0 to 4.
		/// </summary>
		private IDataStoreProvider pr_default ;
		private string[] P00ME2_A1033OGUserAppStatus ;
		private long[] P00ME2_A131AppId ;
		private string[] P00ME2_A901OGUserAppCode ;
		private int[] P00ME2_A1RepId ;
		private DateTime[] P00ME2_A906OGUserAppRevokedDate ;
		private bool[] P00ME2_n906OGUserAppRevokedDate ;
		private DateTime[] P00ME2_A1032OGUserAppExpire ;
		private bool[] P00ME2_n1032OGUserAppExpire ;
		private string[] P00ME2_A907OGUserAppSesToken ;
		private bool[] P00ME2_n907OGUserAppSesToken ;
		private string[] P00ME2_A286UserGUID ;
		private bool[] P00ME2_n286UserGUID ;
		private string[] P00ME4_A82SesSts ;
		private string[] P00ME4_A276SesToken ;
		private int[] P00ME4_A1RepId ;
		private string[] P00ME4_A286UserGUID ;
		private bool[] P00ME4_n286UserGUID ;
		private DateTime[] P00ME4_A892SesAppTokenExp ;
		private bool[] P00ME4_n892SesAppTokenExp ;
		private string[] P00ME4_A1085SesOauthScope ;
		private bool[] P00ME4_n1085SesOauthScope ;
		private string[] P00ME4_A534SesExtToken ;
		private string[] P00ME4_A1067SesExtToken2 ;
		private bool[] P00ME4_n1067SesExtToken2 ;
		private string[] P00ME4_A1127SesExtToken3 ;
		private bool[] P00ME4_n1127SesExtToken3 ;
		private string[] P00ME4_A1138SesJson ;
		private bool[] P00ME4_n1138SesJson ;
		private SdtOauth20AccessTokenSDT aP3_GAMOauth20AccessTokenSDT ;
		private GXBaseCollection<SdtErrorSDT> aP4_Errors ;
		private GXBaseCollection<SdtErrorSDT> AV13Errors ;
		private GXBaseCollection<SdtErrorSDT> AV26Errors2 ;
		private SdtApplicationSDT AV10Application ;
		private SdtCacheRepository AV11CacheRepository ;
		private SdtErrorSDT AV12Error ;
		private SdtOauth20AccessTokenSDT AV14GAMOauth20AccessTokenSDT ;
		private SdtSecurityPolicySDT AV25SecurityPolicy ;
		private SdtGAMGetUserDataValid_SDT AV28GAMGetUserDataValid_SDT ;
		private SdtUserSDT AV29User ;
		private SdtGAMSessionJSON_SDT AV31GAMSessionJSON_SDT ;
	}

	/// <summary>
	/// Describes the SQL for the five cursors, and how rows from the two SELECTs are copied into
	/// the buffers that initialize registered.
	/// </summary>
	public class gamoauth20validaccesscodeandactivetoken__default : DataStoreHelperBase, IDataStoreHelper
	{
		/// <summary>
		/// Array position is the cursor index used by pr_default.execute: 0 grant select, 1 grant
		/// update, 2 session select, 3 session end, 4 session renew.
		/// </summary>
		public ICursor[] getCursors( )
		{
			cursorDefinitions();
			return new Cursor[] {
				new ForEachCursor(def[0])
				,new UpdateCursor(def[1])
				,new ForEachCursor(def[2])
				,new UpdateCursor(def[3])
				,new UpdateCursor(def[4])
			};
		}

		/// <summary>
		/// Static, so the definitions are built once and then shared by every instance of the
		/// helper.
		/// </summary>
		private static CursorDef[] def;
		private void cursorDefinitions( )
		{
			// Lazy one-time setup. Once def is set, later calls reuse it unchanged.
			if ( def == null )
			{
				Object[] prmP00ME2;
				// Parameter order must match the Object[] passed to execute for the same cursor.
				// The 120-character code length also limits which access codes can match.
				prmP00ME2 = new Object[] {
				new ParDef("@AV11CacheRepository__Id",GXType.Int32,9,0) ,
				new ParDef("@AV8AccessCode",GXType.NVarChar,120,0) ,
				new ParDef("@AV10Application__Id",GXType.Int64,12,0)
				};
				Object[] prmP00ME3;
				// Parameters marked Nullable each take a bool null flag just before their value in
				// the execute arguments, which is why cursor 1 receives five values for four
				// parameters.
				prmP00ME3 = new Object[] {
				new ParDef("@OGUserAppRevokedDate",GXType.DateTime2,10,5){Nullable=true} ,
				new ParDef("@OGUserAppStatus",GXType.NVarChar,1,0) ,
				new ParDef("@AV11CacheRepository__Id",GXType.Int32,9,0) ,
				new ParDef("@AV8AccessCode",GXType.NVarChar,120,0)
				};
				Object[] prmP00ME4;
				prmP00ME4 = new Object[] {
				new ParDef("@AV41Sessions_1_repositoryid",GXType.Int32,9,0) ,
				new ParDef("@AV42Sessions_2_token",GXType.NVarChar,120,0)
				};
				Object[] prmP00ME5;
				prmP00ME5 = new Object[] {
				new ParDef("@SesEndDate",GXType.DateTime2,10,5) ,
				new ParDef("@AV41Sessions_1_repositoryid",GXType.Int32,9,0) ,
				new ParDef("@AV42Sessions_2_token",GXType.NVarChar,120,0)
				};
				Object[] prmP00ME6;
				prmP00ME6 = new Object[] {
				new ParDef("@SesOauthTokenExpires",GXType.Int32,9,0){Nullable=true} ,
				new ParDef("@SesOauthTokenMaxRenew",GXType.Int16,4,0){Nullable=true} ,
				new ParDef("@SesRefreshToken",GXType.NVarChar,40,0) ,
				new ParDef("@SesAppTokenExp",GXType.DateTime2,10,5){Nullable=true} ,
				new ParDef("@SesLastAcc",GXType.DateTime2,10,5) ,
				new ParDef("@AV41Sessions_1_repositoryid",GXType.Int32,9,0) ,
				new ParDef("@AV42Sessions_2_token",GXType.NVarChar,120,0)
				};
				// Both SELECTs use TOP 1 with an ORDER BY on their key columns, so each query
				// yields at most one row and the loops never see a second one.
				def= new CursorDef[] {
					new CursorDef("P00ME2", "SELECT TOP 1 [OGUserAppStatus], [AppId], [OGUserAppCode], [RepId], [OGUserAppRevokedDate], [OGUserAppExpire], [OGUserAppSesToken], [UserGUID] FROM gam.[OauthGrantUserApp] WHERE ([RepId] = @AV11CacheRepository__Id) AND ([OGUserAppCode] = @AV8AccessCode) AND ([AppId] = @AV10Application__Id) ORDER BY [RepId], [OGUserAppCode] ",false, GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKWARNING, false, this,prmP00ME2,1, GxCacheFrequency.OFF ,false,true )
					,new CursorDef("P00ME3", "UPDATE gam.[OauthGrantUserApp] SET [OGUserAppRevokedDate]=@OGUserAppRevokedDate, [OGUserAppStatus]=@OGUserAppStatus  WHERE [RepId] = @AV11CacheRepository__Id and [OGUserAppCode] = @AV8AccessCode", GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKWARNING,prmP00ME3)
					,new CursorDef("P00ME4", "SELECT TOP 1 [SesSts], [SesToken], [RepId], [UserGUID], [SesAppTokenExp], [SesOauthScope], [SesExtToken], [SesExtToken2], [SesExtToken3], [SesJson] FROM gam.[Session] WHERE ([RepId] = @AV41Sessions_1_repositoryid) AND ([SesToken] = @AV42Sessions_2_token) ORDER BY [RepId], [SesToken] ",false, GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKWARNING, false, this,prmP00ME4,1, GxCacheFrequency.OFF ,false,true )
					,new CursorDef("P00ME5", "UPDATE gam.[Session] SET [SesEndDate]=@SesEndDate  WHERE [RepId] = @AV41Sessions_1_repositoryid and [SesToken] = @AV42Sessions_2_token", GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKWARNING,prmP00ME5)
					,new CursorDef("P00ME6", "UPDATE gam.[Session] SET [SesOauthTokenExpires]=@SesOauthTokenExpires, [SesOauthTokenMaxRenew]=@SesOauthTokenMaxRenew, [SesRefreshToken]=@SesRefreshToken, [SesAppTokenExp]=@SesAppTokenExp, [SesLastAcc]=@SesLastAcc  WHERE [RepId] = @AV41Sessions_1_repositoryid and [SesToken] = @AV42Sessions_2_token", GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKWARNING,prmP00ME6)
				};
			}
		}

		/// <summary>
		/// Copies the current row into the registered buffers. Column numbers are 1-based and
		/// follow the SELECT list. Each nullable column is followed by a wasNull flag, in the same
		/// order as the arrays given to the provider.
		/// </summary>
		public void getResults( int cursor ,
								IFieldGetter rslt ,
								Object[] buf )
		{
			switch ( cursor )
			{
				// Grant row: 11 buffers for 8 columns. The user id is column 8, read at up to 40
				// characters, and no null flag is read for it.
				case 0 :
					((string[]) buf[0])[0] = rslt.getString(1, 1);
					((long[]) buf[1])[0] = rslt.getLong(2);
					((string[]) buf[2])[0] = rslt.getString(3, 120);
					((int[]) buf[3])[0] = rslt.getInt(4);
					((DateTime[]) buf[4])[0] = rslt.getGXDateTime(5);
					((bool[]) buf[5])[0] = rslt.wasNull(5);
					((DateTime[]) buf[6])[0] = rslt.getGXDateTime(6);
					((bool[]) buf[7])[0] = rslt.wasNull(6);
					((string[]) buf[8])[0] = rslt.getString(7, 120);
					((bool[]) buf[9])[0] = rslt.wasNull(7);
					((string[]) buf[10])[0] = rslt.getString(8, 40);
					return;
				// Session row: 16 buffers for 10 columns. The status, token, repository and
				// parent-token columns are read without null flags.
				case 2 :
					((string[]) buf[0])[0] = rslt.getString(1, 1);
					((string[]) buf[1])[0] = rslt.getString(2, 120);
					((int[]) buf[2])[0] = rslt.getInt(3);
					((string[]) buf[3])[0] = rslt.getString(4, 40);
					((bool[]) buf[4])[0] = rslt.wasNull(4);
					((DateTime[]) buf[5])[0] = rslt.getGXDateTime(5);
					((bool[]) buf[6])[0] = rslt.wasNull(5);
					((string[]) buf[7])[0] = rslt.getString(6, 400);
					((bool[]) buf[8])[0] = rslt.wasNull(6);
					((string[]) buf[9])[0] = rslt.getString(7, 120);
					((string[]) buf[10])[0] = rslt.getString(8, 2000);
					((bool[]) buf[11])[0] = rslt.wasNull(8);
					((string[]) buf[12])[0] = rslt.getString(9, 2000);
					((bool[]) buf[13])[0] = rslt.wasNull(9);
					((string[]) buf[14])[0] = rslt.getString(10, 4000);
					((bool[]) buf[15])[0] = rslt.wasNull(10);
					return;
			}
		}

		/// <summary>
		/// Names the data store whose connection runs these cursors.
		/// </summary>
		public override string getDataStoreName( )
		{
			return "GAM";
		}

	}

}
