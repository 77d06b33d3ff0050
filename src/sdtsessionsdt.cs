/*
 * Session holder with token strings and nested policy and user objects.
 */
using GeneXus.Application;
using GeneXus.Utils;
namespace GeneXus.Security.API
{
	public class SdtSessionSDT : GxUserType
	{
		public SdtSessionSDT( IGxContext context )
		{
			// The nested objects are created here, so a new session starts with a non-null policy
			// and user.
			gxTpr_Securitypolicy = new SdtSecurityPolicySDT(context);
			gxTpr_User = new SdtUserSDT(context);
		}

		public string gxTpr_Token { get; set; } = "";
		public string gxTpr_Refreshtoken { get; set; } = "";
		public string gxTpr_Ssoresttoken { get; set; } = "";
		public string gxTpr_Scope { get; set; } = "";
		public SdtSecurityPolicySDT gxTpr_Securitypolicy { get; set; }
		public SdtUserSDT gxTpr_User { get; set; }
	}

}
