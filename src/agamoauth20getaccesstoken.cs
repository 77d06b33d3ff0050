/*
 * Implements an OAuth 2.0 token endpoint. It reads a form-encoded POST, resolves the repository
 * and the client application, and checks the client secret and, for authorization_code, the
 * callback URL. It then exchanges the authorization code or refresh token for an access token,
 * which is written back as JSON. executePrivate runs S111, S131 and S141 in that order, and each
 * runs only while AV31Errors is still empty; S121 then writes the status code and body. All
 * routines share the AV fields, and returnInSub tells executePrivate that a routine has already
 * finished the response, so it must stop.
 */
using GeneXus.Application;
using GeneXus.Utils;
using GeneXus.Data;
using GeneXus.Data.NTier;
using GeneXus.Procedure;
using GeneXus.Resources;
using GeneXus.Services;
using System;
using System.Data;
using System.Xml.Serialization;
namespace GeneXus.Security.API
{
 /// <summary>
 /// Runs either as its own web entry point (webExecute, IsMain true) or inside a caller's context
 /// (execute or executeSubmit, IsMain false); initialize must run first in every case because the
 /// routines dereference fields it creates.
 /// </summary>
 public class agamoauth20getaccesstoken : GXWebProcedure
 {
  private short gxcookieaux;
  private short nGotPars;
  private short GxWebError;
  private short AV53StatusCode;
  private string GXKey ;
  private string gxfirstwebparm ;
  private string AV87StringResponse ;
  private string AV8AccessCode ;
  private string AV15ApplicationCliId ;
  private string AV16ApplicationCliSecret ;
  private string AV84RefreshToken ;
  private string AV74GUIDRepository ;
  private string AV77ContentType ;
  private string AV96Pgmname ;
  private string AV91KeyParameters ;
  private string AV90UserPassword ;
  private string AV88UserAutTypeName ;
  private string AV81InitialProperties ;
  private string AV85RequestTokenType ;
  private string AV75AdditionalParameters ;
  private string AV58UserGUID ;
  private bool entryPointCalled ;
  private bool toggleJsOutput ;
  private bool returnInSub ;
  private string AV83RedirectURL ;
  private string AV80GrantType ;
  private string AV86Scope ;
  private string AV89UserName ;
  private SdtOauth20AccessTokenSDT AV92Oauth20AccessTokenSDT ;
  private GeneXus.Http.Server.GxHttpRequest AV39HttpRequest ;
  private GeneXus.Http.Server.GxHttpResponse AV40HttpResponse ;
  private GXBaseCollection<SdtErrorSDT> AV31Errors ;
  private SdtApplicationSDT AV76Application ;
  private SdtCacheRepository AV28CacheRepository ;
  private SdtErrorSDT AV30Error ;
  private SdtSessionSDT AV93Session ;
  public override void webExecute( )
  {
   context.SetDefaultTheme("Modern", false);
   initialize();
   // Creates the session cookie when it is missing, holding the encryption key encrypted with the
   // server key, so that GXKey can always be decrypted from it on the next line.
   if (string.IsNullOrEmpty(StringUtil.RTrim( context.GetCookie( "GX_SESSION_ID"))))
   {
    gxcookieaux = context.SetCookie( "GX_SESSION_ID", Encrypt64( GeneXus.Encryption.Crypto.GetEncryptionKey( ), GeneXus.Encryption.Crypto.GetServerKey( )), "", DateTime.MinValue, "", context.GetHttpSecure( ));
   }
   GXKey = Decrypt64( context.GetCookie( "GX_SESSION_ID"), GeneXus.Encryption.Crypto.GetServerKey( )) ;
   // Reads the first web parameter only if none were read yet; this endpoint takes its real input
   // from the request body in S111, not from these parameters.
   if ( nGotPars == 0 )
   {
    entryPointCalled = false;
    gxfirstwebparm = GetNextPar( );
    toggleJsOutput = isJsOutputEnabled( );
   }
   if ( GxWebError == 0 )
   {
    executePrivate();
   }
   cleanup();
  }

  /// <summary>
  /// Owns a fresh context and loads its data stores; IsMain true makes cleanup close the
  /// connections of that context.
  /// </summary>
  public agamoauth20getaccesstoken( )
  {
   context = new GxContext( );
   DataStoreUtil.LoadDataStores( context);
   IsMain = true;
   context.SetDefaultTheme("Modern", false);
  }

  /// <summary>
  /// Borrows the caller's context; IsMain false leaves the caller's connections open in cleanup.
  /// </summary>
  public agamoauth20getaccesstoken( IGxContext context )
  {
   this.context = context;
   IsMain = false;
  }

  public void execute( )
  {
   initialize();
   executePrivate();
  }

  public void executeSubmit( )
  {
   // Runs on a separate instance whose context copies the submit configuration, so the
   // asynchronous run does not share fields with this instance.
   agamoauth20getaccesstoken objagamoauth20getaccesstoken = new agamoauth20getaccesstoken();
   objagamoauth20getaccesstoken.context.SetSubmitInitialConfig(context);
   objagamoauth20getaccesstoken.initialize();
   Submit( executePrivateCatch,objagamoauth20getaccesstoken);
  }

  void executePrivateCatch( object stateInfo )
  {
   try
   {
    ((agamoauth20getaccesstoken)stateInfo).executePrivate();
   }
   catch ( Exception e )
   {
    // Logs the exception and rethrows it, so a failing background run is both recorded and still
    // reported as a failure.
    GXUtil.SaveToEventLog("GeneXus 18 U2 - Trunk", e);
    throw;
   }
  }

  void executePrivate( )
  {
   // Each routine can set returnInSub after it has already ended the request, for example on
   // OPTIONS or on the 401 path, and the remaining steps are then skipped.
   S111 ();
   if (returnInSub)
   {
    cleanup();
    return;
   }
   if ( AV31Errors.Count == 0 )
   {
    S131 ();
    if (returnInSub)
    {
     cleanup();
     return;
    }
    if ( AV31Errors.Count == 0 )
    {
     S141 ();
     if (returnInSub)
     {
      cleanup();
      return;
     }
     if ( AV31Errors.Count == 0 )
     {
      // The token is serialized only when every check has passed; if an application has a client
      // encryption key, the whole JSON is encrypted with it, so the client receives ciphertext
      // instead of JSON.
      AV87StringResponse = AV92Oauth20AccessTokenSDT.ToJSonString(false, true);
      if ( ! String.IsNullOrEmpty(StringUtil.RTrim( AV76Application.gxTpr_Clientencryptionkey)) )
      {
       AV87StringResponse = Encrypt64( StringUtil.Trim( AV87StringResponse), AV76Application.gxTpr_Clientencryptionkey);
      }
     }
    }
   }
   // A status code already set is kept. The 417 default covers errors from S131 and S141, and also
   // a Content-Type mismatch, because S111 returns for that case before its 401 block runs.
   if ( AV31Errors.Count > 0 )
   {
    if ( AV53StatusCode == 0 )
    {
     AV53StatusCode = 417;
     AV87StringResponse = AV31Errors.Item(1).ToJSonString(false, true);
    }
   }
   // S121 runs on both success and failure, so every normal completion writes exactly one status
   // code and body.
   S121 ();
   if (returnInSub)
   {
    cleanup();
    return;
   }
   if (context.WillRedirect( ))
   {
    context.Redirect( context.wjLoc );
    context.wjLoc = "" ;
   }
   cleanup();
  }

  protected void S111( )
  {
   /* 'GETREQUESTPARAMETERS' Routine */
   returnInSub = false;
   AV8AccessCode = "";
   // Only POST reads form values. The grant type is lowercased and trimmed, so "Refresh_Token "
   // still matches "refresh_token" in S131 and S141.
   if ( StringUtil.StrCmp(AV39HttpRequest.Method, "POST") == 0 )
   {
    AV8AccessCode = AV39HttpRequest.GetValue("code");
    AV15ApplicationCliId = AV39HttpRequest.GetValue("client_id");
    AV16ApplicationCliSecret = AV39HttpRequest.GetValue("client_secret");
    AV83RedirectURL = AV39HttpRequest.GetValue("redirect_uri");
    AV80GrantType = AV39HttpRequest.GetValue("grant_type");
    AV84RefreshToken = AV39HttpRequest.GetValue("refresh_token");
    AV74GUIDRepository = AV39HttpRequest.GetValue("repository");
    AV80GrantType = StringUtil.Trim( StringUtil.Lower( AV80GrantType));
   }
   else if ( StringUtil.StrCmp(AV39HttpRequest.Method, "OPTIONS") == 0 )
   {
    // Answers a preflight OPTIONS request by ending the request with no body; returnInSub makes
    // executePrivate skip S121 as well.
    context.nUserReturn = 1;
    if (context.WillRedirect( ))
    {
     context.Redirect( context.wjLoc );
     context.wjLoc = "" ;
    }
    returnInSub = true;
    return;
   }
   else
   {
    // Any other method records error 48 but does not return, so the Content-Type check below still
    // runs.
    AV30Error = new SdtErrorSDT(context);
    AV30Error.gxTpr_Code = 48;
    AV30Error.gxTpr_Message = GeneXus.Programs.genexussecuritycommon.gxdomaingamerrormessages.getDescription(context,AV30Error.gxTpr_Code);
    AV31Errors.Add(AV30Error, 0);
   }
   AV77ContentType = AV39HttpRequest.GetHeader("Content-Type");
   // The comparison is against the exact value, so a header that carries extra parameters, such as
   // a charset suffix, does not match and is rejected.
   if ( StringUtil.StrCmp(AV77ContentType, "application/x-www-form-urlencoded") != 0 )
   {
    AV30Error = new SdtErrorSDT(context);
    AV30Error.gxTpr_Code = 60;
    AV30Error.gxTpr_Message = StringUtil.Format( GeneXus.Programs.genexussecuritycommon.gxdomaingamerrormessages.getDescription(context,AV30Error.gxTpr_Code), "ContentType", "", "", "", "", "", "", "", "");
    AV31Errors.Add(AV30Error, 0);
    return;
   }
   // This call overwrites AV31Errors through its out parameter, so it runs only when no error
   // was collected above; a method error is then answered below.
   if ( AV31Errors.Count == 0 )
   {
    new gamgetrepositoryandsetconnection(context ).execute(  false, ref  AV74GUIDRepository, out  AV28CacheRepository, out  AV31Errors) ;
   }
   // Tracing uses the repository settings loaded just above; with tracing on, later lines write
   // the response body, the access code and the refresh-token details to the trace.
   if ( AV28CacheRepository.gxTpr_Enabletracing > 0 )
   {
    context.StatusMessage( "GAMTrace-==+++GAMOauth20GetAccessToken ====== START ---" );
    context.StatusMessage( "GAMTrace-&Repository:" + AV74GUIDRepository);
    context.StatusMessage( "GAMTrace-&CacheRepository:" + AV28CacheRepository.ToJSonString(false, true));
    context.StatusMessage( "GAMTrace-&GrantType:" + AV80GrantType);
    context.StatusMessage( "GAMTrace-&ApplicationCliId:" + AV15ApplicationCliId);
   }
   if ( AV31Errors.Count == 0 )
   {
    new gamvalidrepositoryoauthprotocolenable(context ).execute(  AV28CacheRepository,  3, out  AV31Errors) ;
   }
   // Method, repository or protocol failures are answered here with 401 and returnInSub set.
   // executePrivate then stops before any other routine runs and before the 417 default can apply.
   if ( AV31Errors.Count > 0 )
   {
    AV53StatusCode = 401;
    AV87StringResponse = AV31Errors.Item(1).ToJSonString(false, true);
    S121 ();
    if (returnInSub) return;
    // Marks the request as finished after S121 has written the 401 response.
    context.nUserReturn = 1;
    if (context.WillRedirect( ))
    {
     context.Redirect( context.wjLoc );
     context.wjLoc = "" ;
    }
    returnInSub = true;
    return;
   }
   else
   {
    // An empty client_id is only logged; the lookup below still runs and reports its own errors.
    if ( String.IsNullOrEmpty(StringUtil.RTrim( AV15ApplicationCliId)) )
    {
     new gamgenerategenerallog(context ).execute(  AV96Pgmname,  context.GetMessage( " access_token service read client_id empty.", "")) ;
    }
    // Replaces AV31Errors with the result of this lookup, so an error here stops the chain in
    // executePrivate before S131.
    new gamgetapplicationbyclientid(context ).execute(  AV28CacheRepository,  AV15ApplicationCliId, out  AV76Application, out  AV31Errors) ;
    // When the body carries no grant type, code or refresh token, all parameters may come packed
    // in a single "key" value instead.
    if ( ( AV31Errors.Count == 0 ) && String.IsNullOrEmpty(StringUtil.RTrim( AV80GrantType)) && String.IsNullOrEmpty(StringUtil.RTrim( AV8AccessCode)) && String.IsNullOrEmpty(StringUtil.RTrim( AV84RefreshToken)) )
    {
     AV91KeyParameters = AV39HttpRequest.GetValue("key");
     if ( AV28CacheRepository.gxTpr_Enabletracing > 0 )
     {
      context.StatusMessage( "GAMTrace-&KeyParameters:" + AV91KeyParameters);
     }
     if ( ! String.IsNullOrEmpty(StringUtil.RTrim( AV91KeyParameters)) )
     {
      // Overwrites the grant type, secret, code, redirect URL and refresh token with the unpacked
      // values. The grant type set here skips the lowercasing done for POST fields.
      new gamgetaccesstokenkeyparameters(context ).execute(  AV28CacheRepository,  AV76Application,  AV91KeyParameters, out  AV80GrantType, out  AV16ApplicationCliSecret, out  AV86Scope, out  AV89UserName, out  AV90UserPassword, out  AV88UserAutTypeName, out  AV81InitialProperties, out  AV85RequestTokenType, out  AV75AdditionalParameters, out  AV8AccessCode, out  AV83RedirectURL, out  AV84RefreshToken, out  AV31Errors) ;
     }
    }
   }
   if ( AV28CacheRepository.gxTpr_Enabletracing > 0 )
   {
    // The secret is traced only as a mask, which shows whether it was present without writing its
    // value.
    context.StatusMessage( "GAMTrace-&ApplicationCliSecret:" + (String.IsNullOrEmpty(StringUtil.RTrim( AV16ApplicationCliSecret)) ? "" : "********"));
    context.StatusMessage( "GAMTrace-&RedirectURL:" + AV83RedirectURL);
    context.StatusMessage( "GAMTrace-&AccessCode:" + AV8AccessCode);
   }
  }

  protected void S121( )
  {
   /* 'SENDRESPONSE' Routine */
   returnInSub = false;
   if ( AV53StatusCode == 0 )
   {
    // A status code of zero means no earlier step set one, so the request counts as a success.
    AV53StatusCode = 200;
   }
   AV40HttpResponse.Response.StatusCode = AV53StatusCode;
   if ( ! context.isAjaxRequest( ) )
   {
    // The JSON Content-Type header is added only for non-Ajax requests.
    AV40HttpResponse.AppendHeader( context.GetMessage( "Content-Type", ""), context.GetMessage( "application/json", ""));
   }
   AV40HttpResponse.AddString(AV87StringResponse);
   if ( AV28CacheRepository.gxTpr_Enabletracing > 0 )
   {
    context.StatusMessage( "GAMTrace-&Response:" + AV87StringResponse);
    context.StatusMessage( "GAMTrace-&Errors..:" + AV31Errors.ToJSonString(false));
    context.StatusMessage( "GAMTrace-==-GAMOauth20GetAccessToken ====== END ---" );
   }
  }

  protected void S131( )
  {
   /* 'VALIDAPPCLIENTE' Routine */
   returnInSub = false;
   if ( AV28CacheRepository.gxTpr_Enabletracing > 0 )
   {
    context.StatusMessage( "GAMTrace-==ValidAppCliente ++++++" );
    context.StatusMessage( "GAMTrace-&Application:" + AV76Application.ToJSonString(false, true));
   }
   // The client secret is compared only for these two grant types; any other grant type passes
   // here and is rejected in S141 with error 292.
   if ( ( StringUtil.StrCmp(AV80GrantType, "authorization_code") == 0 ) || ( StringUtil.StrCmp(AV80GrantType, "refresh_token") == 0 ) )
   {
    if ( StringUtil.StrCmp(AV76Application.gxTpr_Clientsecret, AV16ApplicationCliSecret) == 0 )
    {
     if ( StringUtil.StrCmp(AV80GrantType, "authorization_code") == 0 )
     {
      // The redirect URI is checked against the registered callback only for authorization_code,
      // because refresh_token requests send no redirect.
      new gamvalidappclientcallbackurl(context ).execute(  AV28CacheRepository,  AV76Application,  AV83RedirectURL, out  AV31Errors) ;
     }
    }
    else
    {
     // A secret mismatch records error 116, which executePrivate answers with 417.
     AV30Error = new SdtErrorSDT(context);
     AV30Error.gxTpr_Code = 116;
     AV30Error.gxTpr_Message = GeneXus.Programs.genexussecuritycommon.gxdomaingamerrormessages.getDescription(context,AV30Error.gxTpr_Code);
     AV31Errors.Add(AV30Error, 0);
    }
   }
  }

  protected void S141( )
  {
   /* 'VALIDGRANTTYPE' Routine */
   returnInSub = false;
   if ( AV28CacheRepository.gxTpr_Enabletracing > 0 )
   {
    context.StatusMessage( "GAMTrace-==ValidGrantType ++++++" );
    context.StatusMessage( "GAMTrace-&GrantType:" + AV80GrantType);
   }
   if ( StringUtil.StrCmp(AV80GrantType, "authorization_code") == 0 )
   {
    // Exchanges the authorization code for the token that executePrivate serializes.
    new gamoauth20validaccesscodeandactivetoken(context ).execute(  AV28CacheRepository,  AV76Application,  AV8AccessCode, out  AV92Oauth20AccessTokenSDT, out  AV31Errors) ;
   }
   else if ( StringUtil.StrCmp(AV80GrantType, "refresh_token") == 0 )
   {
    // Validates the refresh token and issues a new token; the returned session is filled but not
    // read again in this class.
    new gamvalidrefreshtokenandgetnewtoken(context ).execute(  AV28CacheRepository,  AV76Application,  AV84RefreshToken, out  AV93Session, out  AV92Oauth20AccessTokenSDT, out  AV31Errors) ;
   }
   else
   {
    AV30Error = new SdtErrorSDT(context);
    AV30Error.gxTpr_Code = 292;
    AV30Error.gxTpr_Message = GeneXus.Programs.genexussecuritycommon.gxdomaingamerrormessages.getDescription(context,AV30Error.gxTpr_Code);
    AV31Errors.Add(AV30Error, 0);
   }
   if ( AV28CacheRepository.gxTpr_Enabletracing > 0 )
   {
    context.StatusMessage( "GAMTrace-UserGUID:" + AV58UserGUID);
   }
  }

  public override void cleanup( )
  {
   // Connections are closed only when this instance owns its context; ExitApp then ends processing
   // of the request.
   CloseOpenCursors();
   base.cleanup( );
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
   GXKey = "";
   gxfirstwebparm = "";
   // Every object field gets a fresh instance, so the routines can read properties such as
   // gxTpr_Enabletracing without null checks even when an earlier step did not fill them.
   AV31Errors = new GXBaseCollection<SdtErrorSDT>( context, "ErrorSDT", "genexus.security");
   AV87StringResponse = "";
   AV92Oauth20AccessTokenSDT = new SdtOauth20AccessTokenSDT(context);
   AV76Application = new SdtApplicationSDT(context);
   AV8AccessCode = "";
   AV39HttpRequest = new GeneXus.Http.Server.GxHttpRequest( context);
   AV15ApplicationCliId = "";
   AV16ApplicationCliSecret = "";
   AV83RedirectURL = "";
   AV80GrantType = "";
   AV84RefreshToken = "";
   AV74GUIDRepository = "";
   AV30Error = new SdtErrorSDT(context);
   AV77ContentType = "";
   AV28CacheRepository = new SdtCacheRepository(context);
   AV96Pgmname = "";
   AV91KeyParameters = "";
   AV86Scope = "";
   AV89UserName = "";
   AV90UserPassword = "";
   AV88UserAutTypeName = "";
   AV81InitialProperties = "";
   AV85RequestTokenType = "";
   AV75AdditionalParameters = "";
   AV40HttpResponse = new GeneXus.Http.Server.GxHttpResponse( context);
   AV93Session = new SdtSessionSDT(context);
   AV58UserGUID = "";
   /* GeneXus formulas. */
   AV96Pgmname = "AGAMOauth20GetAccessToken";
   context.Gx_err = 0;
  }

 }

}
