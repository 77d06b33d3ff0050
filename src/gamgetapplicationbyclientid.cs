/*
 * Fetches one application of a repository by its client id through a single-row database cursor.
 * execute stores the repository and client id, initialize builds empty outputs and binds the
 * cursor's result arrays, and executePrivate runs the query and either copies the row into the
 * application or records the error. The helper class below holds the SQL and maps each result
 * column into the bound arrays by position.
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
	/// Loads the repository's application with the given client id; none gives error 7.
	/// </summary>
	public class gamgetapplicationbyclientid : GXProcedure
	{
		public gamgetapplicationbyclientid( IGxContext context )
		{
			this.context = context;
			IsMain = false;
		}

		/// <summary>
		/// Both outputs are new objects made by initialize on every call; when the error is raised
		/// the application stays empty, so callers should test the error count first.
		/// </summary>
		public void execute( SdtCacheRepository aP0_CacheRepository ,
							 string aP1_ClientId ,
							 out SdtApplicationSDT aP2_Application ,
							 out GXBaseCollection<SdtErrorSDT> aP3_Errors )
		{
			this.AV8CacheRepository = aP0_CacheRepository;
			this.AV9ClientId = aP1_ClientId;
			initialize();
			executePrivate();
			aP2_Application=this.AV10Application;
			aP3_Errors=this.AV11Errors;
		}

		void executePrivate( )
		{
			/* Using cursor P00AP2 */
			pr_default.execute(0, new Object[] {AV8CacheRepository.gxTpr_Id, AV9ClientId});
			// A status of 101 takes the error branch; any other status is treated as having read a
			// row.
			if ( pr_default.getStatus(0) != 101 )
			{
				// The row's values sit in the P00AP2 arrays, filled by getResults through the
				// buffers bound in initialize.
				AV10Application.gxTpr_Id = P00AP2_AppId[0];
				AV10Application.gxTpr_Clientid = P00AP2_AppClientId[0];
				AV10Application.gxTpr_Clientsecret = P00AP2_AppClientSecret[0];
				AV10Application.gxTpr_Clientencryptionkey = P00AP2_AppClientEncryptionKey[0];
				AV10Application.gxTpr_Clientcallbackurl = P00AP2_AppClientCallbackURL[0];
				AV10Application.gxTpr_Ssorestenable = P00AP2_AppSSORestEnable[0];
				AV10Application.gxTpr_Clientaccessuniquebyuser = P00AP2_AppClientAccessUniqueByUser[0];
			}
			else
			{
				AV12Error = new SdtErrorSDT(context);
				AV12Error.gxTpr_Code = 7;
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
			AV10Application = new SdtApplicationSDT(context);
			AV11Errors = new GXBaseCollection<SdtErrorSDT>( context, "ErrorSDT", "genexus.security");
			P00AP2_AppId = new long[1] ;
			P00AP2_AppClientId = new string[] {""} ;
			P00AP2_AppClientSecret = new string[] {""} ;
			P00AP2_AppClientEncryptionKey = new string[] {""} ;
			P00AP2_AppClientCallbackURL = new string[] {""} ;
			P00AP2_AppSSORestEnable = new bool[1] ;
			P00AP2_AppClientAccessUniqueByUser = new bool[1] ;
			// The inner array lists the buffers in column order; getResults writes buffer n from
			// column n+1, so the two must stay aligned.
			pr_default = new DataStoreProvider(context, new gamgetapplicationbyclientid__default(),
				new Object[][] {
					new Object[] {
					P00AP2_AppId, P00AP2_AppClientId, P00AP2_AppClientSecret, P00AP2_AppClientEncryptionKey, P00AP2_AppClientCallbackURL, P00AP2_AppSSORestEnable, P00AP2_AppClientAccessUniqueByUser
					}
				}
			);
			context.Gx_err = 0;
		}

		private string AV9ClientId ;
		private IDataStoreProvider pr_default ;
		private long[] P00AP2_AppId ;
		private string[] P00AP2_AppClientId ;
		private string[] P00AP2_AppClientSecret ;
		private string[] P00AP2_AppClientEncryptionKey ;
		private string[] P00AP2_AppClientCallbackURL ;
		private bool[] P00AP2_AppSSORestEnable ;
		private bool[] P00AP2_AppClientAccessUniqueByUser ;
		private GXBaseCollection<SdtErrorSDT> AV11Errors ;
		private SdtCacheRepository AV8CacheRepository ;
		private SdtApplicationSDT AV10Application ;
		private SdtErrorSDT AV12Error ;
	}

	public class gamgetapplicationbyclientid__default : DataStoreHelperBase, IDataStoreHelper
	{
		public ICursor[] getCursors( )
		{
			cursorDefinitions();
			return new Cursor[] {
				new ForEachCursor(def[0])
			};
		}

		/// <summary>
		/// Static, so the cursor definition is built once and shared by every instance of this
		/// helper.
		/// </summary>
		private static CursorDef[] def;
		private void cursorDefinitions( )
		{
			if ( def == null )
			{
				Object[] prmP00AP2;
				prmP00AP2 = new Object[] {
				new ParDef("@AV8CacheRepository__Id",GXType.Int32,9,0) ,
				new ParDef("@AV9ClientId",GXType.NVarChar,40,0)
				};
				// TOP 1 with ORDER BY RepId, AppId means that if two applications of one
				// repository share a client id, the one with the lower AppId is returned; the
				// client id is matched through a 40-character parameter.
				def= new CursorDef[] {
					new CursorDef("P00AP2", "SELECT TOP 1 [AppId], [AppClientId], [AppClientSecret], [AppClientEncryptionKey], [AppClientCallbackURL], [AppSSORestEnable], [AppClientAccessUniqueByUser] FROM gam.[Application] WITH (NOLOCK) WHERE ([RepId] = @AV8CacheRepository__Id) AND ([AppClientId] = @AV9ClientId) ORDER BY [RepId], [AppId] ",false, GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKWARNING, false, this,prmP00AP2,1, GxCacheFrequency.OFF ,false,true )
				};
			}
		}

		public void getResults( int cursor ,
								IFieldGetter rslt ,
								Object[] buf )
		{
			// Column indexes are 1-based and buffers 0-based; the number after each string column
			// is the length read, such as 2048 for the callback URL.
			switch ( cursor )
			{
				case 0 :
					((long[]) buf[0])[0] = rslt.getLong(1);
					((string[]) buf[1])[0] = rslt.getString(2, 40);
					((string[]) buf[2])[0] = rslt.getString(3, 40);
					((string[]) buf[3])[0] = rslt.getString(4, 32);
					((string[]) buf[4])[0] = rslt.getString(5, 2048);
					((bool[]) buf[5])[0] = rslt.getBool(6);
					((bool[]) buf[6])[0] = rslt.getBool(7);
					return;
			}
		}

		public override string getDataStoreName( )
		{
			return "GAM";
		}

	}

}
