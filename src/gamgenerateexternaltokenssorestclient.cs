/*
 * Derives the client form of the SSO REST token from an external token; execute stores the inputs,
 * initialize empties the result, and executePrivate sets it before it is handed out.
 */
using GeneXus.Application;
using GeneXus.Procedure;
using GeneXus.Utils;
namespace GeneXus.Security.API
{
	/// <summary>
	/// Builds the client form of the SSO REST token: the external token, trimmed.
	/// </summary>
	public class gamgenerateexternaltokenssorestclient : GXProcedure
	{
		public gamgenerateexternaltokenssorestclient( IGxContext context )
		{
			this.context = context;
			IsMain = false;
		}

		public void execute( SdtCacheRepository aP0_CacheRepository ,
							 string aP1_ExternalToken ,
							 out string aP2_TokenSSORest )
		{
			this.AV8CacheRepository = aP0_CacheRepository;
			this.AV9ExternalToken = aP1_ExternalToken;
			initialize();
			executePrivate();
			aP2_TokenSSORest=this.AV10TokenSSORest;
		}

		void executePrivate( )
		{
			// Unlike the token composer, blanks are cut at both ends: " t1 " becomes "t1", and an
			// all-blank token gives an empty string.
			AV10TokenSSORest = StringUtil.Trim( AV9ExternalToken);
			cleanup();
		}

		public override void cleanup( )
		{
			ExitApp();
		}

		public override void initialize( )
		{
			AV10TokenSSORest = "";
			context.Gx_err = 0;
		}

		private string AV9ExternalToken ;
		private string AV10TokenSSORest ;
		private SdtCacheRepository AV8CacheRepository ;
	}

}
