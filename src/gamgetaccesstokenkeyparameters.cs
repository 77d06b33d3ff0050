/*
 * Decrypts an application's key-parameter string and splits it into the separate token-request
 * values: grant type, client secret, scope, user credentials, access code, redirect URL, refresh
 * token and others. execute resets every output, runs initialize and executePrivate, then copies
 * the fields into the out parameters. executeUdp returns the error list, and executeSubmit runs on
 * a separate instance. With no client encryption key, nothing is decrypted and one error is added.
 * With a key but a blank encrypted string, every output stays empty and no error is added.
 */
using System;
using System.Data;
using GeneXus.Data;
using GeneXus.Data.NTier;
using GeneXus.Procedure;
using GeneXus.Utils;
using GeneXus.Programs.genexussecuritycommon;
using System.Xml.Serialization;
using GeneXus.Application;
using GeneXus.Metadata;
namespace GeneXus.Security.API
{
	public class gamgetaccesstokenkeyparameters : GXProcedure
	{
		public gamgetaccesstokenkeyparameters( )
		{
			context = new GxContext( );
			DataStoreUtil.LoadDataStores( context);
			IsMain = true;
			context.SetDefaultTheme("Modern", false);
		}

		public gamgetaccesstokenkeyparameters( IGxContext context )
		{
			this.context = context;
			IsMain = false;
		}

		public void execute( SdtCacheRepository aP0_CacheRepository ,
							 SdtApplicationSDT aP1_Application ,
							 string aP2_KeyParametersToDecrypt ,
							 out string aP3_GrantType ,
							 out string aP4_ApplicationCliSecret ,
							 out string aP5_Scope ,
							 out string aP6_UserName ,
							 out string aP7_UserPassword ,
							 out string aP8_UserAutTypeName ,
							 out string aP9_InitialProperties ,
							 out string aP10_RequestTokenType ,
							 out string aP11_AdditionalParameters ,
							 out string aP12_AccessCode ,
							 out string aP13_RedirectURL ,
							 out string aP14_RefreshToken ,
							 out GXBaseCollection<SdtErrorSDT> aP15_Errors )
		{
			this.AV8CacheRepository = aP0_CacheRepository;
			this.AV10Application = aP1_Application;
			this.AV18KeyParametersToDecrypt = aP2_KeyParametersToDecrypt;
			this.AV12GrantType = "";
			this.AV11ApplicationCliSecret = "";
			this.AV21Scope = "";
			this.AV22UserName = "";
			this.AV27UserPassword = "";
			this.AV23UserAutTypeName = "";
			this.AV24InitialProperties = "";
			this.AV26RequestTokenType = "";
			this.AV25AdditionalParameters = "";
			this.AV9AccessCode = "";
			this.AV14RedirectURL = "";
			this.AV28RefreshToken = "";
			this.AV19Errors = new GXBaseCollection<SdtErrorSDT>( context, "ErrorSDT", "genexus.security");
			// initialize resets the same outputs and creates a new error list again. Only the
			// three inputs set above are carried unchanged into executePrivate.
			initialize();
			executePrivate();
			aP3_GrantType=this.AV12GrantType;
			aP4_ApplicationCliSecret=this.AV11ApplicationCliSecret;
			aP5_Scope=this.AV21Scope;
			aP6_UserName=this.AV22UserName;
			aP7_UserPassword=this.AV27UserPassword;
			aP8_UserAutTypeName=this.AV23UserAutTypeName;
			aP9_InitialProperties=this.AV24InitialProperties;
			aP10_RequestTokenType=this.AV26RequestTokenType;
			aP11_AdditionalParameters=this.AV25AdditionalParameters;
			aP12_AccessCode=this.AV9AccessCode;
			aP13_RedirectURL=this.AV14RedirectURL;
			aP14_RefreshToken=this.AV28RefreshToken;
			aP15_Errors=this.AV19Errors;
		}

		public GXBaseCollection<SdtErrorSDT> executeUdp( SdtCacheRepository aP0_CacheRepository ,
														 SdtApplicationSDT aP1_Application ,
														 string aP2_KeyParametersToDecrypt ,
														 out string aP3_GrantType ,
														 out string aP4_ApplicationCliSecret ,
														 out string aP5_Scope ,
														 out string aP6_UserName ,
														 out string aP7_UserPassword ,
														 out string aP8_UserAutTypeName ,
														 out string aP9_InitialProperties ,
														 out string aP10_RequestTokenType ,
														 out string aP11_AdditionalParameters ,
														 out string aP12_AccessCode ,
														 out string aP13_RedirectURL ,
														 out string aP14_RefreshToken )
		{
			execute(aP0_CacheRepository, aP1_Application, aP2_KeyParametersToDecrypt, out aP3_GrantType, out aP4_ApplicationCliSecret, out aP5_Scope, out aP6_UserName, out aP7_UserPassword, out aP8_UserAutTypeName, out aP9_InitialProperties, out aP10_RequestTokenType, out aP11_AdditionalParameters, out aP12_AccessCode, out aP13_RedirectURL, out aP14_RefreshToken, out aP15_Errors);
			// Only the error list is returned; the decoded values still arrive through the out
			// parameters.
			return AV19Errors ;
		}

		public void executeSubmit( SdtCacheRepository aP0_CacheRepository ,
								   SdtApplicationSDT aP1_Application ,
								   string aP2_KeyParametersToDecrypt ,
								   out string aP3_GrantType ,
								   out string aP4_ApplicationCliSecret ,
								   out string aP5_Scope ,
								   out string aP6_UserName ,
								   out string aP7_UserPassword ,
								   out string aP8_UserAutTypeName ,
								   out string aP9_InitialProperties ,
								   out string aP10_RequestTokenType ,
								   out string aP11_AdditionalParameters ,
								   out string aP12_AccessCode ,
								   out string aP13_RedirectURL ,
								   out string aP14_RefreshToken ,
								   out GXBaseCollection<SdtErrorSDT> aP15_Errors )
		{
			// executeSubmit fills a new instance with the same inputs and empty outputs and hands
			// it to Submit with this context's configuration. The out parameters are then assigned
			// from this instance's fields.
			gamgetaccesstokenkeyparameters objgamgetaccesstokenkeyparameters;
			objgamgetaccesstokenkeyparameters = new gamgetaccesstokenkeyparameters();
			objgamgetaccesstokenkeyparameters.AV8CacheRepository = aP0_CacheRepository;
			objgamgetaccesstokenkeyparameters.AV10Application = aP1_Application;
			objgamgetaccesstokenkeyparameters.AV18KeyParametersToDecrypt = aP2_KeyParametersToDecrypt;
			objgamgetaccesstokenkeyparameters.AV12GrantType = "";
			objgamgetaccesstokenkeyparameters.AV11ApplicationCliSecret = "";
			objgamgetaccesstokenkeyparameters.AV21Scope = "";
			objgamgetaccesstokenkeyparameters.AV22UserName = "";
			objgamgetaccesstokenkeyparameters.AV27UserPassword = "";
			objgamgetaccesstokenkeyparameters.AV23UserAutTypeName = "";
			objgamgetaccesstokenkeyparameters.AV24InitialProperties = "";
			objgamgetaccesstokenkeyparameters.AV26RequestTokenType = "";
			objgamgetaccesstokenkeyparameters.AV25AdditionalParameters = "";
			objgamgetaccesstokenkeyparameters.AV9AccessCode = "";
			objgamgetaccesstokenkeyparameters.AV14RedirectURL = "";
			objgamgetaccesstokenkeyparameters.AV28RefreshToken = "";
			objgamgetaccesstokenkeyparameters.AV19Errors = new GXBaseCollection<SdtErrorSDT>( context, "ErrorSDT", "genexus.security");
			objgamgetaccesstokenkeyparameters.context.SetSubmitInitialConfig(context);
			objgamgetaccesstokenkeyparameters.initialize();
			Submit( executePrivateCatch,objgamgetaccesstokenkeyparameters);
			aP3_GrantType=this.AV12GrantType;
			aP4_ApplicationCliSecret=this.AV11ApplicationCliSecret;
			aP5_Scope=this.AV21Scope;
			aP6_UserName=this.AV22UserName;
			aP7_UserPassword=this.AV27UserPassword;
			aP8_UserAutTypeName=this.AV23UserAutTypeName;
			aP9_InitialProperties=this.AV24InitialProperties;
			aP10_RequestTokenType=this.AV26RequestTokenType;
			aP11_AdditionalParameters=this.AV25AdditionalParameters;
			aP12_AccessCode=this.AV9AccessCode;
			aP13_RedirectURL=this.AV14RedirectURL;
			aP14_RefreshToken=this.AV28RefreshToken;
			aP15_Errors=this.AV19Errors;
		}

		/// <summary>
		/// Runs on the submitted instance; any exception is written to the event log and rethrown.
		/// </summary>
		private void executePrivateCatch( Object stateInfo )
		{
			try
			{
				((gamgetaccesstokenkeyparameters)stateInfo).executePrivate();
			}
			catch ( Exception e )
			{
				GXUtil.SaveToEventLog("GeneXus 18 U2 - Trunk", e);
				throw;
			}
		}

		void executePrivate( )
		{
			// RTrim before the emptiness test makes a key made only of spaces count as missing,
			// which leads to the error branch below.
			if ( ! String.IsNullOrEmpty(StringUtil.RTrim( AV10Application.gxTpr_Clientencryptionkey)) )
			{
				if ( ! String.IsNullOrEmpty(StringUtil.RTrim( AV18KeyParametersToDecrypt)) )
				{
					// Decrypt64 uses the application's client encryption key. The result is read
					// as "name=value" pairs joined by "&", in the manner of a URL query string.
					AV13KeyParameters = Decrypt64( AV18KeyParametersToDecrypt, AV10Application.gxTpr_Clientencryptionkey);
					// Any Enabletracing value above zero turns on the trace line. Only the
					// decrypted length is written, not the text, which can hold a password and a
					// client secret.
					if ( AV8CacheRepository.gxTpr_Enabletracing > 0 )
					{
						context.StatusMessage( "GAMTrace-&KeyParameters: decrypted, length "+StringUtil.Len( AV13KeyParameters).ToString());
					}
					// Example: "grant_type=Password&username=user1&scope=gam_user_data" splits
					// into three items. GxSimpleCollection is indexed from 1, so AV16i runs from 1
					// to Count inclusive.
					AV15aParms = GxRegex.Split(AV13KeyParameters,"&");
					AV16i = 1;
					while ( AV16i <= AV15aParms.Count )
					{
						// Item 1 of the split is the name and item 2 the value, so only the text
						// between the first and second "=" is kept. For "grant_type=Password" the
						// name is "grant_type" and the value becomes "password" after lowering and
						// trimming.
						AV17VarReg = GxRegex.Split(AV15aParms.GetString(AV16i),"=");
						// Names are compared after trimming. Unknown names are skipped, and when a
						// name repeats, its last value wins.
						if ( StringUtil.StrCmp(StringUtil.Trim( AV17VarReg.GetString(1)), "grant_type") == 0 )
						{
							// Grant type and authentication type name are lowercased and trimmed;
							// the other trimmed values keep their case.
							AV12GrantType = StringUtil.Trim( StringUtil.Lower( AV17VarReg.GetString(2)));
						}
						else if ( StringUtil.StrCmp(StringUtil.Trim( AV17VarReg.GetString(1)), "client_secret") == 0 )
						{
							AV11ApplicationCliSecret = StringUtil.Trim( AV17VarReg.GetString(2));
						}
						else if ( StringUtil.StrCmp(StringUtil.Trim( AV17VarReg.GetString(1)), "scope") == 0 )
						{
							AV21Scope = StringUtil.Trim( AV17VarReg.GetString(2));
						}
						else if ( StringUtil.StrCmp(StringUtil.Trim( AV17VarReg.GetString(1)), "username") == 0 )
						{
							// User name and password are stored untrimmed, so leading or trailing
							// spaces stay exactly as decrypted.
							AV22UserName = AV17VarReg.GetString(2);
						}
						else if ( StringUtil.StrCmp(StringUtil.Trim( AV17VarReg.GetString(1)), "password") == 0 )
						{
							AV27UserPassword = AV17VarReg.GetString(2);
						}
						else if ( StringUtil.StrCmp(StringUtil.Trim( AV17VarReg.GetString(1)), "authentication_type_name") == 0 )
						{
							AV23UserAutTypeName = StringUtil.Trim( StringUtil.Lower( AV17VarReg.GetString(2)));
						}
						else if ( StringUtil.StrCmp(StringUtil.Trim( AV17VarReg.GetString(1)), "initial_properties") == 0 )
						{
							// Initial properties, request token type and additional parameters are
							// kept as trimmed raw strings and not parsed further. Because of the
							// split on "=", any such value is cut at its first "=".
							AV24InitialProperties = StringUtil.Trim( AV17VarReg.GetString(2));
						}
						else if ( StringUtil.StrCmp(StringUtil.Trim( AV17VarReg.GetString(1)), "request_token_type") == 0 )
						{
							AV26RequestTokenType = StringUtil.Trim( AV17VarReg.GetString(2));
						}
						else if ( StringUtil.StrCmp(StringUtil.Trim( AV17VarReg.GetString(1)), "additional_parameters") == 0 )
						{
							AV25AdditionalParameters = StringUtil.Trim( AV17VarReg.GetString(2));
						}
						else if ( StringUtil.StrCmp(StringUtil.Trim( AV17VarReg.GetString(1)), "code") == 0 )
						{
							AV9AccessCode = StringUtil.Trim( AV17VarReg.GetString(2));
						}
						else if ( StringUtil.StrCmp(StringUtil.Trim( AV17VarReg.GetString(1)), "redirect_uri") == 0 )
						{
							AV14RedirectURL = StringUtil.Trim( AV17VarReg.GetString(2));
						}
						else if ( StringUtil.StrCmp(StringUtil.Trim( AV17VarReg.GetString(1)), "refresh_token") == 0 )
						{
							AV28RefreshToken = StringUtil.Trim( AV17VarReg.GetString(2));
						}
						AV16i = (short)(AV16i+1);
					}
				}
			}
			else
			{
				// With the encryption key missing, one error with code 231 is added. Its message
				// comes from the GAM error-message domain with all nine placeholders empty, and
				// every value output stays empty.
				AV20Error = new SdtErrorSDT(context);
				AV20Error.gxTpr_Code = 231;
				AV20Error.gxTpr_Message = StringUtil.Format( gxdomaingamerrormessages.getDescription(context,AV20Error.gxTpr_Code), "", "", "", "", "", "", "", "", "");
				AV19Errors.Add(AV20Error, 0);
			}
			// cleanup runs after either branch. It closes connections only for an instance made by
			// the parameterless constructor, then calls ExitApp.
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
			AV12GrantType = "";
			AV11ApplicationCliSecret = "";
			AV21Scope = "";
			AV22UserName = "";
			AV27UserPassword = "";
			AV23UserAutTypeName = "";
			AV24InitialProperties = "";
			AV26RequestTokenType = "";
			AV25AdditionalParameters = "";
			AV9AccessCode = "";
			AV14RedirectURL = "";
			AV28RefreshToken = "";
			AV19Errors = new GXBaseCollection<SdtErrorSDT>( context, "ErrorSDT", "genexus.security");
			AV13KeyParameters = "";
			AV15aParms = new GxSimpleCollection<string>();
			AV17VarReg = new GxSimpleCollection<string>();
			AV20Error = new SdtErrorSDT(context);
			context.Gx_err = 0;
		}

		private short AV16i ;
		private string AV18KeyParametersToDecrypt ;
		private string AV12GrantType ;
		private string AV11ApplicationCliSecret ;
		private string AV27UserPassword ;
		private string AV23UserAutTypeName ;
		private string AV24InitialProperties ;
		private string AV26RequestTokenType ;
		private string AV25AdditionalParameters ;
		private string AV9AccessCode ;
		private string AV28RefreshToken ;
		private string AV13KeyParameters ;
		private string AV21Scope ;
		private string AV22UserName ;
		private string AV14RedirectURL ;
		private string aP3_GrantType ;
		private string aP4_ApplicationCliSecret ;
		private string aP5_Scope ;
		private string aP6_UserName ;
		private string aP7_UserPassword ;
		private string aP8_UserAutTypeName ;
		private string aP9_InitialProperties ;
		private string aP10_RequestTokenType ;
		private string aP11_AdditionalParameters ;
		private string aP12_AccessCode ;
		private string aP13_RedirectURL ;
		private string aP14_RefreshToken ;
		private GXBaseCollection<SdtErrorSDT> aP15_Errors ;
		private GxSimpleCollection<string> AV15aParms ;
		private GxSimpleCollection<string> AV17VarReg ;
		private GXBaseCollection<SdtErrorSDT> AV19Errors ;
		private SdtCacheRepository AV8CacheRepository ;
		private SdtApplicationSDT AV10Application ;
		private SdtErrorSDT AV20Error ;
	}

}
