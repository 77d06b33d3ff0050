/*
 * Cached repository settings passed to the validation procedures. Strings start empty, numbers at
 * zero and flags false.
 */
using GeneXus.Application;
using GeneXus.Utils;
namespace GeneXus.Security.API
{
	public class SdtCacheRepository : GxUserType
	{
		public SdtCacheRepository( IGxContext context )
		{
		}

		/// <summary>
		/// Bound as RepId in gamvalidalivetoken's session query.
		/// </summary>
		public int gxTpr_Id { get; set; }
		public string gxTpr_Guid { get; set; } = "";
		public string gxTpr_Namespace { get; set; } = "";
		public short gxTpr_Enabletracing { get; set; }
		/// <summary>
		/// When false, gamvalidrepositoryoauthprotocolenable reports code 5.
		/// </summary>
		public bool gxTpr_Enableoauth { get; set; }
		public bool gxTpr_Integratedsecuritybydomainenable { get; set; }
		public string gxTpr_Integratedsecuritybydomainmode { get; set; } = "";
		public string gxTpr_Integratedsecuritybydomainname { get; set; } = "";
		public int gxTpr_Securitypolicyid { get; set; }
	}

}
