/*
 * Maps numeric error codes to English message texts through a static dictionary. The validation
 * procedures look up the description for the code they set and store it on the error.
 */
using System.Collections.Generic;
using GeneXus.Application;
namespace GeneXus.Programs.genexussecuritycommon
{
	/// <summary>
	/// The error codes and their descriptions; %1 marks where a caller fills in a value.
	/// </summary>
	public class gxdomaingamerrormessages
	{
		/// <summary>
		/// Built once per process and only read; the short codes that callers pass widen to long
		/// keys.
		/// </summary>
		private static readonly Dictionary<long, string> domain = new Dictionary<long, string> {
			{4, "The repository was not found."},
			{5, "The %1 protocol is not enabled in the repository."},
			{7, "The application was not found."},
			{8, "The redirect URI does not match the application's callback URL."},
			{13, "The token has expired."},
			{16, "The session was not found."},
			{18, "The user was not found."},
			{19, "The user is not active."},
			{20, "The user has been deleted."},
			{21, "The user belongs to another namespace."},
			{22, "The security policy was not found."},
			{26, "The file %1 could not be saved."},
			{48, "Only the POST method is accepted."},
			{60, "%1 is not valid."},
			{106, "The refresh token is not valid."},
			{107, "The refresh token has been revoked."},
			{108, "The session has no renewals left."},
			{116, "The client secret is wrong."},
			{121, "The session belongs to another user."},
			{134, "The code has expired."},
			{231, "The application has no client encryption key."},
			{291, "The access code was not found."},
			{292, "The grant type is not supported."}
		};

		public static string getDescription( IGxContext context, long key )
		{
			// A code with no entry, such as 0 or 3, yields an empty string rather than an
			// exception.
			return domain.TryGetValue(key, out string description) ? description : "";
		}
	}

}
