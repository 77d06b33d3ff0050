using GeneXus.Application;
using GeneXus.Utils;
namespace GeneXus.Security.API
{
	public class SdtSecurityPolicySDT : GxUserType
	{
		public SdtSecurityPolicySDT( IGxContext context )
		{
		}

		/// <summary>Lifetime of an OAuth token, in minutes.</summary>
		public int gxTpr_Oauthtokenexpire { get; set; }
		public short gxTpr_Oauthtokenmaximumrenovations { get; set; }
	}

}
