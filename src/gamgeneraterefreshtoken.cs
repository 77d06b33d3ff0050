/*
 * Returns a token taken from the GeneXus encryption-key generator; execute stores its inputs,
 * initialize resets the result to empty, and executePrivate fills it.
 */
using GeneXus.Application;
using GeneXus.Procedure;
namespace GeneXus.Security.API
{
	/// <summary>
	/// A new random token of 32 hex digits.
	/// </summary>
	public class gamgeneraterefreshtoken : GXProcedure
	{
		public gamgeneraterefreshtoken( IGxContext context )
		{
			this.context = context;
			IsMain = false;
		}

		public void execute( SdtCacheRepository aP0_CacheRepository ,
							 short aP1_Type ,
							 out string aP2_Token )
		{
			this.AV8CacheRepository = aP0_CacheRepository;
			this.AV9Type = aP1_Type;
			initialize();
			executePrivate();
			aP2_Token=this.AV10Token;
		}

		void executePrivate( )
		{
			// The session API calls this twice per refresh, once for the access token and once for
			// the refresh token.
			AV10Token = GeneXus.Encryption.Crypto.GetEncryptionKey( );
			cleanup();
		}

		public override void cleanup( )
		{
			ExitApp();
		}

		public override void initialize( )
		{
			AV10Token = "";
			context.Gx_err = 0;
		}

		private short AV9Type ;
		private string AV10Token ;
		private SdtCacheRepository AV8CacheRepository ;
	}

}
