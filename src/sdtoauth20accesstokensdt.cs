/*
 * Token response holder whose property names follow the OAuth 2.0 token response fields, plus a
 * user guid. Its strings start empty.
 */
using GeneXus.Application;
using GeneXus.Utils;
namespace GeneXus.Security.API
{
	public class SdtOauth20AccessTokenSDT : GxUserType
	{
		public SdtOauth20AccessTokenSDT( IGxContext context )
		{
		}

		public string gxTpr_Access_token { get; set; } = "";
		public string gxTpr_Token_type { get; set; } = "";
		public long gxTpr_Expires_in { get; set; }
		public string gxTpr_Refresh_token { get; set; } = "";
		public string gxTpr_Scope { get; set; } = "";
		public string gxTpr_User_guid { get; set; } = "";
	}

}
