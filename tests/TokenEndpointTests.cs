/*
 * Drives the OAuth 2.0 token endpoint, agamoauth20getaccesstoken, end to end against a SQLite
 * database that is seeded for each test. Form bodies go in through ProcessRequest, as the host
 * would send them. The tests then read the status, the JSON reply and the rows the endpoint
 * changed. The constructor seeds one repository, policy, application, user, session and
 * authorization-code grant, and each test alters rows through Sql to reach one branch. A success
 * is a 200 JSON token, and a refusal is a 417 or 401 JSON object carrying a numeric code.
 */
using System;
using System.IO;
using System.Text;
using System.Text.Json.Nodes;
using GeneXus.Application;
using GeneXus.Data;
using GeneXus.Encryption;
using GeneXus.Security.API;
using Microsoft.AspNetCore.Http;
using Microsoft.Data.Sqlite;
using Xunit;

// GAM_DATABASE is set per test, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class TokenEndpointTests
{
	/// <summary>
	/// Matches the seeded grant code1, the client credentials and the application's callback URL
	/// exactly, so an unchanged database accepts it.
	/// </summary>
	private const string Exchange = "grant_type=authorization_code&code=code1&client_id=client1&client_secret=secret1&redirect_uri=https://app/cb";
	/// <summary>
	/// Ends at "refresh_token=" so that each test appends the token it wants to use.
	/// </summary>
	private const string Refresh = "grant_type=refresh_token&client_id=client1&client_secret=secret1&refresh_token=";

	/// <summary>
	/// Runs before each test, so every test gets a new database file and the same seed rows.
	/// </summary>
	public TokenEndpointTests( )
	{
		Environment.SetEnvironmentVariable("GAM_DATABASE", Path.Combine(Directory.CreateTempSubdirectory().FullName, "gam.db"));
		// The assertions below tie this policy row to an expires_in of 1800 seconds and to 2
		// renewals stored on the session.
		Sql(@"INSERT INTO gam.[Repository] ([RepId], [RepGUID], [RepNameSpace], [RepEnableOAuth], [SecPolId]) VALUES (1, 'rep1', 'ns', 1, 1);
			INSERT INTO gam.[SecurityPolicy] VALUES (1, 1, 30, 2);
			INSERT INTO gam.[Application] ([RepId], [AppId], [AppClientId], [AppClientSecret], [AppClientCallbackURL]) VALUES (1, 10, 'client1', 'secret1', 'https://app/cb');
			INSERT INTO gam.[User] ([RepId], [UserGUID], [UserNameSpace]) VALUES (1, 'user1', 'ns');
			INSERT INTO gam.[Session] ([RepId], [SesToken], [UserGUID], [AppId], [SesOauthScope]) VALUES (1, 'token1', 'user1', 10, 'openid');
			INSERT INTO gam.[OauthGrantUserApp] ([RepId], [OGUserAppCode], [AppId], [UserGUID], [OGUserAppSesToken]) VALUES (1, 'code1', 10, 'user1', 'token1');");
	}

	/// <summary>Runs the SQL on the database the endpoint uses; the first value it selects, as text.</summary>
	private static string Sql( string sql )
	{
		// Uses a context of its own and closes its connections after the statement, so no
		// connection stays open between the test's statements and the endpoint's requests.
		GxContext context = new GxContext();
		using SqliteCommand command = ((GxDataStore)context.GetDataStore("GAM")).Connection.CreateCommand();
		command.CommandText = sql;
		// Convert.ToString turns the null scalar of an INSERT or UPDATE into "", so statements and
		// queries can share this helper.
		string value = Convert.ToString(command.ExecuteScalar());
		context.CloseConnections();
		return value;
	}

	/// <summary>One request, as the host hands it to the web procedure.</summary>
	private static (int Status, string Body) Request( string form, string method = "POST", string contentType = "application/x-www-form-urlencoded" )
	{
		// Builds the request the way the host would: the form goes in as a UTF-8 body stream, and
		// the response body is captured in memory.
		DefaultHttpContext http = new DefaultHttpContext();
		http.Request.Method = method;
		http.Request.ContentType = contentType;
		http.Request.Body = new MemoryStream(Encoding.UTF8.GetBytes(form));
		MemoryStream body = new MemoryStream();
		http.Response.Body = body;
		// Uses a new procedure instance for each request, so no parameter state carries over
		// between calls.
		new agamoauth20getaccesstoken().ProcessRequest(http);
		// Returns an empty string when the procedure wrote no body, as for the OPTIONS row in
		// Refusals.
		return (http.Response.StatusCode, Encoding.UTF8.GetString(body.ToArray()));
	}

	private static JsonNode Json( (int Status, string Body) reply, int status )
	{
		// Checks the status before parsing, so a wrong status fails on the status rather than on a
		// JSON parse error.
		Assert.Equal(status, reply.Status);
		return JsonNode.Parse(reply.Body);
	}

	[Fact]
	public void AuthorizationCodeGivesTheSessionTokenOnce( )
	{
		// The first exchange returns the session's own token1 with the session scope, the user
		// GUID and a lifetime of 1800 seconds.
		JsonNode token = Json(Request(Exchange), 200);
		Assert.Equal(("token1", "Bearer", 1800, "openid", "user1"), ((string)token["access_token"], (string)token["token_type"], (int)token["expires_in"], (string)token["scope"], (string)token["user_guid"]));
		Assert.Equal(32, ((string)token["refresh_token"]).Length);
		// Using the grant marks its status "C".
		Assert.Equal("C", Sql("SELECT [OGUserAppStatus] FROM gam.[OauthGrantUserApp]"));
		// A single concatenated value checks the stored refresh token, the renew count of 2, and
		// that the expiry lies more than 29 minutes ahead. SQLite prints the comparison as 1.
		Assert.Equal((string)token["refresh_token"] + "|2|1", Sql("SELECT [SesRefreshToken] || '|' || [SesOauthTokenMaxRenew] || '|' || ([SesAppTokenExp] > datetime('now', 'localtime', '+29 minutes')) FROM gam.[Session]"));
		// The same code cannot be exchanged twice: the consumed grant is refused with code 16.
		Assert.Equal(16, (int)Json(Request(Exchange), 417)["code"]);
	}

	[Theory]
	[InlineData("UPDATE gam.[OauthGrantUserApp] SET [OGUserAppExpire] = '2000-01-01'", 134, "SELECT [OGUserAppStatus] FROM gam.[OauthGrantUserApp]", "F")]
	[InlineData("UPDATE gam.[Session] SET [SesAppTokenExp] = '2000-01-01'", 13, "SELECT [SesEndDate] IS NOT NULL FROM gam.[Session]", "1")]
	[InlineData("UPDATE gam.[Session] SET [UserGUID] = 'user2'", 121, "SELECT [SesRefreshToken] IS NULL FROM gam.[Session]", "1")]
	[InlineData("UPDATE gam.[User] SET [UserIsDeleted] = 1", 20, "SELECT [OGUserAppStatus] || ([SesRefreshToken] IS NULL) FROM gam.[OauthGrantUserApp], gam.[Session]", "C1")]
	[InlineData("UPDATE gam.[User] SET [UserIsActive] = 0", 19, "SELECT [OGUserAppStatus] || ([SesRefreshToken] IS NULL) FROM gam.[OauthGrantUserApp], gam.[Session]", "C1")]
	[InlineData("UPDATE gam.[User] SET [UserNameSpace] = 'other'", 21, "SELECT [OGUserAppStatus] || ([SesRefreshToken] IS NULL) FROM gam.[OauthGrantUserApp], gam.[Session]", "C1")]
	[InlineData("UPDATE gam.[Repository] SET [SecPolId] = 9", 22, "SELECT [SesRefreshToken] IS NULL FROM gam.[Session]", "1")]
	[InlineData("UPDATE gam.[Session] SET [SesExtToken] = 'parent'", 16, "SELECT [SesRefreshToken] IS NULL FROM gam.[Session]", "1")]
	public void AuthorizationCodeRefusals( string change, int code, string query, string expected )
	{
		// Each row breaks one seeded row and then checks both the refusal code and the state it
		// leaves behind. An expired grant (134) is marked "F". An expired session token (13) gets
		// an end date. A deleted, inactive or other-namespace user (20, 19, 21) still consumes the
		// grant but stores no refresh token.
		Sql(change);
		Assert.Equal(code, (int)Json(Request(Exchange), 417)["code"]);
		Assert.Equal(expected, Sql(query));
	}

	[Theory]
	[InlineData("", "token1", 1800, true)]
	[InlineData("INSERT INTO gam.[SecurityPolicy] VALUES (1, 2, 5, 0); UPDATE gam.[User] SET [SecPolId] = 2", "token1", 300, false)]
	[InlineData("UPDATE gam.[User] SET [UserIsAutoRegistered] = 1", "token1", 1800, false)]
	[InlineData("UPDATE gam.[Application] SET [AppSSORestEnable] = 1; UPDATE gam.[Session] SET [SesExtToken2] = 'ab ', [SesExtToken3] = 'cd'", "abcd", 1800, true)]
	[InlineData("UPDATE gam.[Application] SET [AppSSORestEnable] = 1; UPDATE gam.[Session] SET [SesJson] = '{\"tokenssorest\":\"srv\"}'", "token1@srv", 1800, true)]
	public void AuthorizationCodeTokenFollowsPolicyUserAndApplication( string change, string accessToken, int expiresIn, bool refreshToken )
	{
		// The rows cover several cases. A policy of its own for the user gives 300 seconds and no
		// refresh token. An auto-registered user gets no refresh token. SSO REST joins the trimmed
		// external token parts "ab " and "cd" into "abcd", or appends the server token from
		// SesJson as token1@srv.
		Sql(change);
		JsonNode token = Json(Request(Exchange), 200);
		// Only whether refresh_token is non-empty is compared, because its value is generated.
		Assert.Equal((accessToken, expiresIn, refreshToken), ((string)token["access_token"], (int)token["expires_in"], ((string)token["refresh_token"]).Length > 0));
	}

	[Fact]
	public void RefreshTokenRenewsTheSessionOnce( )
	{
		// Obtains a real refresh token through an exchange first, so the session holds it with 2
		// renewals left.
		string refresh = Refresh + (string)Json(Request(Exchange), 200)["refresh_token"];
		JsonNode token = Json(Request(refresh), 200);
		// Refreshing replaces SesToken on the same session row with a new access token and lowers
		// the renew count from 2 to 1.
		Assert.NotEqual("token1", (string)token["access_token"]);
		Assert.Equal((string)token["access_token"] + "|" + (string)token["refresh_token"] + "|1", Sql("SELECT [SesToken] || '|' || [SesRefreshToken] || '|' || [SesOauthTokenMaxRenew] FROM gam.[Session]"));
		Assert.Equal((1800, "openid", "user1"), ((int)token["expires_in"], (string)token["scope"], (string)token["user_guid"]));
		// Replaying a refresh token that has already been used is refused with code 106.
		Assert.Equal(106, (int)Json(Request(refresh), 417)["code"]);
		// With no renewals left, even the newly issued refresh token is refused, with code 108.
		Sql("UPDATE gam.[Session] SET [SesOauthTokenMaxRenew] = 0");
		Assert.Equal(108, (int)Json(Request(Refresh + (string)token["refresh_token"]), 417)["code"]);
	}

	[Theory]
	[InlineData("", 200, 1)]
	[InlineData("UPDATE gam.[OauthGrantUserApp] SET [OGUserAppRevokedDate] = '2000-01-01'", 107, 0)]
	[InlineData("UPDATE gam.[OauthGrantUserApp] SET [OGUserAppExpire] = '2000-01-01'", 134, 0)]
	[InlineData("UPDATE gam.[OauthGrantUserApp] SET [OGUserAppStatus] = 'C'", 106, 1)]
	public void RefreshTokenUniqueByUserGoesThroughTheGrant( string change, int result, int grants )
	{
		// With AppClientAccessUniqueByUser set, the refresh goes through the grant row. Both rows
		// are seeded with refresh token r1 and 2 renewals before the row's change is applied.
		Sql("UPDATE gam.[Application] SET [AppClientAccessUniqueByUser] = 1; UPDATE gam.[Session] SET [SesRefreshToken] = 'r1', [SesOauthTokenMaxRenew] = 2; UPDATE gam.[OauthGrantUserApp] SET [OGUserAppRefreshToken] = 'r1';" + change);
		(int Status, string Body) reply = Request(Refresh + "r1");
		// On success the grant row carries the new access and refresh tokens, not only the
		// session.
		if ( result == 200 )
		{
			JsonNode token = Json(reply, 200);
			Assert.Equal((string)token["access_token"] + "|" + (string)token["refresh_token"], Sql("SELECT [OGUserAppSesToken] || '|' || [OGUserAppRefreshToken] FROM gam.[OauthGrantUserApp]"));
		}
		else
		{
			Assert.Equal(result, (int)Json(reply, 417)["code"]);
		}
		// A revoked (107) or expired (134) grant is deleted, so the count is 0. A grant already
		// marked "C" is refused with 106 but kept.
		Assert.Equal(grants.ToString(), Sql("SELECT count(*) FROM gam.[OauthGrantUserApp]"));
	}

	[Fact]
	public void KeyParameterCarriesTheFieldsAndEncryptsTheReply( )
	{
		// A freshly generated key is stored as the application's client encryption key.
		string key = Crypto.GetEncryptionKey();
		Sql("UPDATE gam.[Application] SET [AppClientEncryptionKey] = '" + key + "'");
		string fields = Crypto.Encrypt64("grant_type=authorization_code&code=code1&client_secret=secret1&redirect_uri=https://app/cb", key);
		(int Status, string Body) reply = Request("client_id=client1&key=" + Uri.EscapeDataString(fields));
		Assert.Equal(200, reply.Status);
		// The reply body is encrypted with the same key, so it is decrypted before being parsed.
		Assert.Equal("token1", (string)JsonNode.Parse(Crypto.Decrypt64(reply.Body, key))["access_token"]);
	}

	[Theory]
	[InlineData("OPTIONS", "", "", 200, 0)]
	[InlineData("POST", "application/json", Exchange, 417, 60)]
	[InlineData("POST", "application/x-www-form-urlencoded; charset=utf-8", Exchange, 417, 60)]
	[InlineData("GET", "", "", 417, 48)]
	[InlineData("POST", "application/x-www-form-urlencoded", Exchange + "&repository=unknown", 401, 4)]
	[InlineData("POST", "application/x-www-form-urlencoded", "client_id=other", 417, 7)]
	[InlineData("POST", "application/x-www-form-urlencoded", "grant_type=authorization_code&code=code1&client_id=client1&client_secret=wrong", 417, 116)]
	[InlineData("POST", "application/x-www-form-urlencoded", "grant_type=authorization_code&code=code1&client_id=client1&client_secret=secret1&redirect_uri=https://other", 417, 8)]
	[InlineData("POST", "application/x-www-form-urlencoded", "grant_type=authorization_code&code=code2&client_id=client1&client_secret=secret1&redirect_uri=https://app/cb", 417, 291)]
	[InlineData("POST", "application/x-www-form-urlencoded", "grant_type=Password&client_id=client1&client_secret=secret1", 417, 292)]
	public void Refusals( string method, string contentType, string form, int status, int code )
	{
		(int Status, string Body) reply = Request(form, method, contentType);
		// Code 0 marks the OPTIONS row, which expects 200 with an empty body rather than a JSON
		// error.
		if ( code == 0 )
		{
			// Comparing the whole tuple checks the status and the empty body together.
			Assert.Equal((status, ""), reply);
		}
		else
		{
			// The other rows refuse with these codes: 60 for a content type other than exactly
			// form-urlencoded, 48 for GET, 4 (with 401) for an unknown repository, 7 for an
			// unknown client, 116 for a wrong secret, 8 for another redirect URI, 291 for an
			// unknown code, and 292 for the password grant row.
			Assert.Equal(code, (int)Json(reply, status)["code"]);
		}
	}

	[Fact]
	public void RepositoryWithoutOAuthRefusesWith401( )
	{
		// Turning OAuth off for the repository makes the endpoint refuse with 401 instead of 417.
		Sql("UPDATE gam.[Repository] SET [RepEnableOAuth] = 0");
		JsonNode error = Json(Request(Exchange), 401);
		// The message text is checked exactly as the endpoint writes it.
		Assert.Equal((5, "The 3 protocol is not enabled in the repository."), ((int)error["code"], (string)error["message"]));
	}
}
