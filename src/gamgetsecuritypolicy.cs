/*
 * Finds the OAuth token settings that apply to a user in a repository. execute stores the
 * repository and user GUID, initialize builds an empty policy, an empty error list and the cursor
 * buffers, and executePrivate runs one query that settles the user-or-repository choice inside
 * SQL, then copies two values or adds an error.
 */
using System;
using GeneXus.Application;
using GeneXus.Data.NTier;
using GeneXus.Procedure;
using GeneXus.Programs.genexussecuritycommon;
using GeneXus.Utils;
namespace GeneXus.Security.API
{
	/// <summary>
	/// Loads the user's security policy, or the repository's when the user has none (SecPolId 0 or
	/// no user row). No such policy gives error 22.
	/// </summary>
	public class gamgetsecuritypolicy : GXProcedure
	{
		public gamgetsecuritypolicy( IGxContext context )
		{
			this.context = context;
			IsMain = false;
		}

		/// <summary>
		/// Only the token lifetime and the maximum renewals are filled; every other field of the
		/// policy keeps the value of a newly built object.
		/// </summary>
		public void execute( SdtCacheRepository aP0_CacheRepository ,
							 string aP1_UserGUID ,
							 out SdtSecurityPolicySDT aP2_SecurityPolicy ,
							 out GXBaseCollection<SdtErrorSDT> aP3_Errors )
		{
			this.AV8CacheRepository = aP0_CacheRepository;
			this.AV9UserGUID = aP1_UserGUID;
			initialize();
			executePrivate();
			aP2_SecurityPolicy=this.AV10SecurityPolicy;
			aP3_Errors=this.AV11Errors;
		}

		void executePrivate( )
		{
			/* Using cursor P00SP2 */
			pr_default.execute(0, new Object[] {AV8CacheRepository.gxTpr_Id, AV9UserGUID, AV8CacheRepository.gxTpr_Securitypolicyid});
			// A status of 101 takes the error branch; otherwise the first row's values are copied.
			if ( pr_default.getStatus(0) != 101 )
			{
				// The session API multiplies this lifetime by 60 before passing it to TAdd, and
				// stores the maximum renewals less one on each refresh.
				AV10SecurityPolicy.gxTpr_Oauthtokenexpire = P00SP2_SecPolOauthTokenExpire[0];
				AV10SecurityPolicy.gxTpr_Oauthtokenmaximumrenovations = P00SP2_SecPolOauthTokenMaxRenew[0];
			}
			else
			{
				AV12Error = new SdtErrorSDT(context);
				AV12Error.gxTpr_Code = 22;
				AV12Error.gxTpr_Message = gxdomaingamerrormessages.getDescription(context,AV12Error.gxTpr_Code);
				AV11Errors.Add(AV12Error, 0);
			}
			pr_default.close(0);
			cleanup();
		}

		public override void cleanup( )
		{
			ExitApp();
		}

		public override void initialize( )
		{
			AV10SecurityPolicy = new SdtSecurityPolicySDT(context);
			AV11Errors = new GXBaseCollection<SdtErrorSDT>( context, "ErrorSDT", "genexus.security");
			P00SP2_SecPolOauthTokenExpire = new int[1] ;
			P00SP2_SecPolOauthTokenMaxRenew = new short[1] ;
			pr_default = new DataStoreProvider(context, new gamgetsecuritypolicy__default(),
				new Object[][] {
					new Object[] {
					P00SP2_SecPolOauthTokenExpire, P00SP2_SecPolOauthTokenMaxRenew
					}
				}
			);
			context.Gx_err = 0;
		}

		private string AV9UserGUID ;
		private IDataStoreProvider pr_default ;
		private int[] P00SP2_SecPolOauthTokenExpire ;
		private short[] P00SP2_SecPolOauthTokenMaxRenew ;
		private GXBaseCollection<SdtErrorSDT> AV11Errors ;
		private SdtCacheRepository AV8CacheRepository ;
		private SdtSecurityPolicySDT AV10SecurityPolicy ;
		private SdtErrorSDT AV12Error ;
	}

	public class gamgetsecuritypolicy__default : DataStoreHelperBase, IDataStoreHelper
	{
		public ICursor[] getCursors( )
		{
			cursorDefinitions();
			return new Cursor[] {
				new ForEachCursor(def[0])
			};
		}

		private static CursorDef[] def;
		private void cursorDefinitions( )
		{
			if ( def == null )
			{
				Object[] prmP00SP2;
				// The repository id parameter appears in both the outer query and the subquery, so
				// user and policy are looked up in the same repository.
				prmP00SP2 = new Object[] {
				new ParDef("@AV8CacheRepository__Id",GXType.Int32,9,0) ,
				new ParDef("@AV9UserGUID",GXType.NVarChar,40,0) ,
				new ParDef("@AV8CacheRepository__Securitypolicyid",GXType.Int32,9,0)
				};
				// Worked cases for the policy id: user SecPolId 3 gives 3; user SecPolId 0 turns
				// NULL under NULLIF, so COALESCE takes the repository's id, say 5; no user row
				// makes the subquery NULL and also gives 5.
				def= new CursorDef[] {
					new CursorDef("P00SP2", "SELECT [SecPolOauthTokenExpire], [SecPolOauthTokenMaxRenew] FROM gam.[SecurityPolicy] WITH (NOLOCK) WHERE ([RepId] = @AV8CacheRepository__Id) AND ([SecPolId] = COALESCE((SELECT NULLIF([SecPolId], 0) FROM gam.[User] WHERE ([RepId] = @AV8CacheRepository__Id) AND ([UserGUID] = @AV9UserGUID)), @AV8CacheRepository__Securitypolicyid)) ",false, GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKWARNING, false, this,prmP00SP2,1, GxCacheFrequency.OFF ,false,true )
				};
			}
		}

		public void getResults( int cursor ,
								IFieldGetter rslt ,
								Object[] buf )
		{
			switch ( cursor )
			{
				case 0 :
					((int[]) buf[0])[0] = rslt.getInt(1);
					((short[]) buf[1])[0] = rslt.getShort(2);
					return;
			}
		}

		public override string getDataStoreName( )
		{
			return "GAM";
		}

	}

}
