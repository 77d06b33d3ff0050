/*
 * Loads a user's status flags for a repository and tests them against a caller-chosen set of
 * rules. execute takes the user by reference, executePrivate reads the one row keyed by repository
 * id and GUID, and every failed rule adds its own error through S111, so several errors can come
 * back from one call.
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
	/// Fills the user from its row (error 18 when there is none) and checks it against the filter:
	/// deleted (20), inactive (19) or of another namespace than the repository's (21).
	/// </summary>
	public class gamgetuserdata : GXProcedure
	{
		public gamgetuserdata( IGxContext context )
		{
			this.context = context;
			IsMain = false;
		}

		/// <summary>
		/// The user object is updated in place: only the GUID and the auto-registered flag are set,
		/// and every other field keeps what the caller put in.
		/// </summary>
		public void execute( SdtCacheRepository aP0_CacheRepository ,
							 string aP1_UserGUID ,
							 SdtGAMGetUserDataValid_SDT aP2_Valid ,
							 ref SdtUserSDT aP3_User ,
							 out GXBaseCollection<SdtErrorSDT> aP4_Errors )
		{
			this.AV8CacheRepository = aP0_CacheRepository;
			this.AV9UserGUID = aP1_UserGUID;
			this.AV10Valid = aP2_Valid;
			this.AV11User = aP3_User;
			initialize();
			executePrivate();
			aP3_User=this.AV11User;
			aP4_Errors=this.AV12Errors;
		}

		void executePrivate( )
		{
			/* Using cursor P00UD2 */
			pr_default.execute(0, new Object[] {AV8CacheRepository.gxTpr_Id, AV9UserGUID});
			// With no row only error 18 is added and the user is left as it came in.
			if ( pr_default.getStatus(0) == 101 )
			{
				S111( 18);
			}
			else
			{
				AV11User.gxTpr_Guid = P00UD2_UserGUID[0];
				AV11User.gxTpr_Isautoregistereduser = P00UD2_UserIsAutoRegistered[0];
				// Each rule runs only when its flag in the valid object is true; the checks do not
				// stop at the first failure, so a deleted, inactive user gets errors 20 then 19.
				if ( AV10Valid.gxTpr_Isdeleted && P00UD2_UserIsDeleted[0] )
				{
					S111( 20);
				}
				if ( AV10Valid.gxTpr_Isactive && ! P00UD2_UserIsActive[0] )
				{
					S111( 19);
				}
				// The namespaces are compared with StrCmp; any nonzero result counts as a mismatch
				// and adds error 21.
				if ( AV10Valid.gxTpr_Issamenamespace && ( StringUtil.StrCmp(P00UD2_UserNameSpace[0], AV8CacheRepository.gxTpr_Namespace) != 0 ) )
				{
					S111( 21);
				}
			}
			pr_default.close(0);
			cleanup();
		}

		/// <summary>
		/// Builds an error with the given code and the description from the GAM message domain, and
		/// appends it to the list returned by execute.
		/// </summary>
		protected void S111( short code )
		{
			/* 'ADDERROR' Routine */
			AV13Error = new SdtErrorSDT(context);
			AV13Error.gxTpr_Code = code;
			AV13Error.gxTpr_Message = gxdomaingamerrormessages.getDescription(context,AV13Error.gxTpr_Code);
			AV12Errors.Add(AV13Error, 0);
		}

		public override void cleanup( )
		{
			ExitApp();
		}

		public override void initialize( )
		{
			AV12Errors = new GXBaseCollection<SdtErrorSDT>( context, "ErrorSDT", "genexus.security");
			P00UD2_UserGUID = new string[] {""} ;
			P00UD2_UserNameSpace = new string[] {""} ;
			P00UD2_UserIsActive = new bool[1] ;
			P00UD2_UserIsDeleted = new bool[1] ;
			P00UD2_UserIsAutoRegistered = new bool[1] ;
			// The buffers are listed in the same order as the columns read in getResults.
			pr_default = new DataStoreProvider(context, new gamgetuserdata__default(),
				new Object[][] {
					new Object[] {
					P00UD2_UserGUID, P00UD2_UserNameSpace, P00UD2_UserIsActive, P00UD2_UserIsDeleted, P00UD2_UserIsAutoRegistered
					}
				}
			);
			context.Gx_err = 0;
		}

		private string AV9UserGUID ;
		private IDataStoreProvider pr_default ;
		private string[] P00UD2_UserGUID ;
		private string[] P00UD2_UserNameSpace ;
		private bool[] P00UD2_UserIsActive ;
		private bool[] P00UD2_UserIsDeleted ;
		private bool[] P00UD2_UserIsAutoRegistered ;
		private GXBaseCollection<SdtErrorSDT> AV12Errors ;
		private SdtCacheRepository AV8CacheRepository ;
		private SdtGAMGetUserDataValid_SDT AV10Valid ;
		private SdtUserSDT AV11User ;
		private SdtErrorSDT AV13Error ;
	}

	public class gamgetuserdata__default : DataStoreHelperBase, IDataStoreHelper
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
				Object[] prmP00UD2;
				prmP00UD2 = new Object[] {
				new ParDef("@AV8CacheRepository__Id",GXType.Int32,9,0) ,
				new ParDef("@AV9UserGUID",GXType.NVarChar,40,0)
				};
				def= new CursorDef[] {
					new CursorDef("P00UD2", "SELECT [UserGUID], [UserNameSpace], [UserIsActive], [UserIsDeleted], [UserIsAutoRegistered] FROM gam.[User] WITH (NOLOCK) WHERE ([RepId] = @AV8CacheRepository__Id) AND ([UserGUID] = @AV9UserGUID) ",false, GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKWARNING, false, this,prmP00UD2,1, GxCacheFrequency.OFF ,false,true )
				};
			}
		}

		public void getResults( int cursor ,
								IFieldGetter rslt ,
								Object[] buf )
		{
			// Lengths read: 40 for the GUID and 60 for the namespace, the same width the
			// repository's namespace is read with.
			switch ( cursor )
			{
				case 0 :
					((string[]) buf[0])[0] = rslt.getString(1, 40);
					((string[]) buf[1])[0] = rslt.getString(2, 60);
					((bool[]) buf[2])[0] = rslt.getBool(3);
					((bool[]) buf[3])[0] = rslt.getBool(4);
					((bool[]) buf[4])[0] = rslt.getBool(5);
					return;
			}
		}

		public override string getDataStoreName( )
		{
			return "GAM";
		}

	}

}
