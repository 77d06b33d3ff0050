/*
 * Checks a session token with one query that reads the session's end date and token expiry by
 * repository id and token. The helper class defines that query and copies its first row into two
 * single-element arrays, which the procedure then reads. The outcome is an error list holding at
 * most one entry.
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
	/// Checks that the session with the given token is alive: it must exist and not be ended (16),
	/// and its application token must not have expired (13).
	/// </summary>
	public class gamvalidalivetoken : GXProcedure
	{
		public gamvalidalivetoken( IGxContext context )
		{
			this.context = context;
			IsMain = false;
		}

		/// <summary>
		/// The fields must be set before initialize, which builds the provider; executePrivate then
		/// fills the list that is handed back.
		/// </summary>
		public void execute( SdtCacheRepository aP0_CacheRepository ,
							 string aP1_Token ,
							 out GXBaseCollection<SdtErrorSDT> aP2_Errors )
		{
			this.AV8CacheRepository = aP0_CacheRepository;
			this.AV9Token = aP1_Token;
			initialize();
			executePrivate();
			aP2_Errors=this.AV10Errors;
		}

		void executePrivate( )
		{
			/* Using cursor P00AT2 */
			pr_default.execute(0, new Object[] {AV8CacheRepository.gxTpr_Id, AV9Token});
			// Status 101 means no row was found, and the || stops there, so the buffer is not
			// read. Any end date other than MinValue marks the session as ended.
			if ( ( pr_default.getStatus(0) == 101 ) || ! (DateTime.MinValue==P00AT2_SesEndDate[0]) )
			{
				AV11Error = new SdtErrorSDT(context);
				AV11Error.gxTpr_Code = 16;
			}
			else if ( ! (DateTime.MinValue==P00AT2_SesAppTokenExp[0]) && ( DateTimeUtil.Now( context) > P00AT2_SesAppTokenExp[0] ) )
			{
				// Reached only for a session that exists and is not ended, and a MinValue expiry
				// never expires. For example, an expiry of 10:00 with the current time at 10:01
				// gives code 13.
				AV11Error = new SdtErrorSDT(context);
				AV11Error.gxTpr_Code = 13;
			}
			pr_default.close(0);
			// initialize made an error with code 0, so when neither branch is taken nothing is
			// added.
			if ( AV11Error.gxTpr_Code != 0 )
			{
				AV11Error.gxTpr_Message = gxdomaingamerrormessages.getDescription(context,AV11Error.gxTpr_Code);
				AV10Errors.Add(AV11Error, 0);
			}
			cleanup();
		}

		public override void cleanup( )
		{
			ExitApp();
		}

		public override void initialize( )
		{
			AV10Errors = new GXBaseCollection<SdtErrorSDT>( context, "ErrorSDT", "genexus.security");
			AV11Error = new SdtErrorSDT(context);
			// These one-element arrays are handed to the provider below, which writes the row into
			// element 0.
			P00AT2_SesEndDate = new DateTime[] {DateTime.MinValue} ;
			P00AT2_SesAppTokenExp = new DateTime[] {DateTime.MinValue} ;
			pr_default = new DataStoreProvider(context, new gamvalidalivetoken__default(),
				new Object[][] {
					new Object[] {
					P00AT2_SesEndDate, P00AT2_SesAppTokenExp
					}
				}
			);
			context.Gx_err = 0;
		}

		private string AV9Token ;
		private IDataStoreProvider pr_default ;
		private DateTime[] P00AT2_SesEndDate ;
		private DateTime[] P00AT2_SesAppTokenExp ;
		private GXBaseCollection<SdtErrorSDT> AV10Errors ;
		private SdtCacheRepository AV8CacheRepository ;
		private SdtErrorSDT AV11Error ;
	}

	public class gamvalidalivetoken__default : DataStoreHelperBase, IDataStoreHelper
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
				Object[] prmP00AT2;
				// The order must match the object array passed to execute: the repository id, then
				// the token.
				prmP00AT2 = new Object[] {
				new ParDef("@AV8CacheRepository__Id",GXType.Int32,9,0) ,
				new ParDef("@AV9Token",GXType.NVarChar,120,0)
				};
				def= new CursorDef[] {
					new CursorDef("P00AT2", "SELECT [SesEndDate], [SesAppTokenExp] FROM gam.[Session] WITH (NOLOCK) WHERE ([RepId] = @AV8CacheRepository__Id) AND ([SesToken] = @AV9Token) ",false, GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKWARNING, false, this,prmP00AT2,1, GxCacheFrequency.OFF ,false,true )
				};
			}
		}

		public void getResults( int cursor ,
								IFieldGetter rslt ,
								Object[] buf )
		{
			switch ( cursor )
			{
				// Column 1 is SesEndDate and column 2 is SesAppTokenExp, following the SELECT
				// list. The buf order follows the arrays given in initialize.
				case 0 :
					((DateTime[]) buf[0])[0] = rslt.getGXDateTime(1);
					((DateTime[]) buf[1])[0] = rslt.getGXDateTime(2);
					return;
			}
		}

		public override string getDataStoreName( )
		{
			return "GAM";
		}

	}

}
