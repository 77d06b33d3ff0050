/*
 * Runs single GAM library procedures directly through their execute or executeUdp entry points and
 * checks what each one returns or leaves behind: a rewritten path, a Set-Cookie header, a joined
 * token, a file on disk, or decrypted key fields. All tests share one GxContext field. Some tests
 * attach a DefaultHttpContext to it before the call, because the procedures read the request or
 * write the response through it.
 */
using System.IO;
using GeneXus.Application;
using GeneXus.Encryption;
using GeneXus.Security.API;
using GeneXus.Utils;
using Microsoft.AspNetCore.Http;
using Xunit;

public class LibraryTests
{
	/// <summary>
	/// xUnit creates a new instance for each test case, so every theory row starts with its own
	/// context.
	/// </summary>
	private readonly GxContext context = new GxContext();

	[Theory]
	[InlineData("/app/oauth/gam/", "/app")]
	[InlineData("/app/servlet/", "/app")]
	[InlineData("/", "/")]
	public void CleanScriptPathStripsServiceFolders( string path, string expected )
	{
		// execute takes the path by ref and rewrites it in place. A trailing "oauth/gam/" or
		// "servlet/" folder is removed together with the slash before it, and "/" alone stays as
		// it is.
		new cleanscriptpath(context).execute(ref path);
		Assert.Equal(expected, path);
	}

	[Theory]
	[InlineData(true, "client", false, true, "GAMIntSecByDomain=; domain=example.com; path=/; secure")]
	[InlineData(true, "server", true, false, "GAMIntSecByDomain=; domain=example.com; path=/")]
	[InlineData(true, "client", true, false, "")]
	[InlineData(false, "server", false, false, "")]
	public void DeleteCookieClearsTheByDomainCookie( bool enabled, string mode, bool onlyIfServer, bool https, string expected )
	{
		// A fresh DefaultHttpContext for each row keeps Set-Cookie headers from an earlier call
		// out of this row's assertion.
		context.HttpContext = new DefaultHttpContext();
		context.HttpContext.Request.IsHttps = https;
		// Across the rows, the cookie is cleared only when the feature is enabled. When
		// onlyIfServer is true, the mode must also be "server". The "secure" flag is added only
		// for HTTPS requests.
		SdtCacheRepository repository = new SdtCacheRepository(context) { gxTpr_Integratedsecuritybydomainenable = enabled, gxTpr_Integratedsecuritybydomainmode = mode, gxTpr_Integratedsecuritybydomainname = "example.com" };
		new gamdeletecookieintegratedsecuritybydomain(context).execute(repository, onlyIfServer);
		// SetCookie.ToString() joins every header that was written, so "" means no cookie was
		// touched.
		Assert.Equal(expected, context.HttpContext.Response.Headers.SetCookie.ToString());
	}

	[Theory]
	[InlineData("abc", "", "srv", "abc@srv")]
	[InlineData("abc", "p", "srv", "p@srv")]
	[InlineData("abc", "", " ", "")]
	public void SsoRestServerTokenJoinsTokenAndServerToken( string token, string parent, string server, string expected )
	{
		// With no parent token the result is token@server. A non-empty parent takes the token's
		// place. A server token made only of blanks gives "".
		new gamgenerateexternaltokenssorestserver(context).execute(new SdtCacheRepository(context), token, parent, server, out string result);
		Assert.Equal(expected, result);
	}

	[Fact]
	public void SaveConnectionWritesConnectionGamInTheFolder( )
	{
		// A unique temporary folder lets each run start without a stale connection.gam.
		string dir = Directory.CreateTempSubdirectory().FullName;
		// A plain folder, the same folder with a trailing separator, and the relative "." must all
		// end in folder/connection.gam. The file is deleted before and after, so ReadAllText sees
		// only this write.
		foreach ( string path in new[] { dir, dir + "/", "." } )
		{
			string file = Path.Combine(path, "connection.gam");
			File.Delete(file);
			new gamsaveconnectiongamtodir(context).execute(path, "<xml/>", out GXBaseCollection<SdtErrorSDT> errors);
			Assert.Empty(errors);
			Assert.Equal("<xml/>", File.ReadAllText(file));
			File.Delete(file);
		}
		// When the context has an HttpContext, "." resolves to WEB-INF under the physical path
		// instead of the working directory. The folder is created first so the write can succeed.
		string webInf = Directory.CreateDirectory(Path.Combine(context.GetPhysicalPath(), "WEB-INF")).FullName;
		File.Delete(Path.Combine(webInf, "connection.gam"));
		new gamsaveconnectiongamtodir(new GxContext { HttpContext = new DefaultHttpContext() }).execute(".", "<xml/>", out GXBaseCollection<SdtErrorSDT> web);
		Assert.Equal("<xml/>", File.ReadAllText(Path.Combine(webInf, "connection.gam")));
		// A folder that does not exist is not created. The call returns one error with code 26,
		// and its message contains the full target path.
		new gamsaveconnectiongamtodir(context).execute(dir + "/missing", "<xml/>", out GXBaseCollection<SdtErrorSDT> failed);
		Assert.Equal(26, failed.Item(1).gxTpr_Code);
		Assert.Contains(dir + "/missing/connection.gam", failed.Item(1).gxTpr_Message);
	}

	[Fact]
	public void KeyParametersAreDecryptedWithTheClientEncryptionKey( )
	{
		// The same generated key serves as the application's client key and encrypts the key
		// parameter.
		SdtApplicationSDT application = new SdtApplicationSDT(context) { gxTpr_Clientencryptionkey = Crypto.GetEncryptionKey() };
		// The fields are packed like a query string: the grant type has mixed case, the user name
		// has blanks, and "junk" is an unknown field.
		string key = Crypto.Encrypt64("grant_type=Password&username= ann &scope=x&junk=1", application.gxTpr_Clientencryptionkey);
		GXBaseCollection<SdtErrorSDT> errors = new gamgetaccesstokenkeyparameters(context).executeUdp(new SdtCacheRepository(context), application, key, out string grantType, out _, out string scope, out string userName, out _, out _, out _, out _, out _, out string code, out _, out _);
		Assert.Empty(errors);
		// The grant type comes back lower-cased, the user name keeps its blanks, the unknown field
		// is ignored, and the absent code gives "".
		Assert.Equal(("password", " ann ", "x", ""), (grantType, userName, scope, code));

		// With an empty client key the parameter cannot be decrypted. The call reports code 231
		// and leaves every output empty.
		application.gxTpr_Clientencryptionkey = "";
		errors = new gamgetaccesstokenkeyparameters(context).executeUdp(new SdtCacheRepository(context), application, key, out grantType, out _, out scope, out userName, out _, out _, out _, out _, out _, out code, out _, out _);
		Assert.Equal(231, errors.Item(1).gxTpr_Code);
		Assert.Equal(("", "", "", ""), (grantType, userName, scope, code));
	}
}
