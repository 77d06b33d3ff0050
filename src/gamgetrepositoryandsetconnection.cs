/*
 * Resolves which repository to work with and returns its settings. execute keeps the GUID,
 * initialize builds an empty repository, an empty error list and the cursor buffers, and
 * executePrivate runs a one-row query and either copies the row into the repository or records the
 * error. The repository it returns is what the other procedures here take as their first argument,
 * for its id, namespace and security policy id.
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
	/// Loads the repository with the given GUID; a blank GUID takes the repository with the lowest
	/// id and passes its GUID back. No such repository gives error 4.
	/// </summary>
	public class gamgetrepositoryandsetconnection : GXProcedure
	{
		public gamgetrepositoryandsetconnection( IGxContext context )
		{
			this.context = context;
			IsMain = false;
		}

		/// <summary>
		/// On failure the GUID goes back exactly as passed, untrimmed, and the repository output is
		/// the empty object from initialize.
		/// </summary>
		public void execute( bool aP0_SetConnection ,
							 ref string aP1_GUID ,
							 out SdtCacheRepository aP2_CacheRepository ,
							 out GXBaseCollection<SdtErrorSDT> aP3_Errors )
		{
			this.AV8GUID = aP1_GUID;
			initialize();
			executePrivate();
			aP1_GUID=this.AV8GUID;
			aP2_CacheRepository=this.AV9CacheRepository;
			aP3_Errors=this.AV10Errors;
		}

		/// <summary>
		/// The GUID is trimmed before the query, so "   " becomes an empty string and selects the
		/// first repository by id, while " ab " is matched as "ab".
		/// </summary>
		void executePrivate( )
		{
			/* Using cursor P00RP2 */
			pr_default.execute(0, new Object[] {StringUtil.Trim( AV8GUID)});
			// Status 101 leads to the error branch; any other status means a row was read into the
			// P00RP2 buffers.
			if ( pr_default.getStatus(0) != 101 )
			{
				// Copies nine columns into the repository, including the namespace that
				// gamgetuserdata compares users against and the security policy id that
				// gamgetsecuritypolicy falls back on.
				AV9CacheRepository.gxTpr_Id = P00RP2_RepId[0];
				AV9CacheRepository.gxTpr_Guid = P00RP2_RepGUID[0];
				AV9CacheRepository.gxTpr_Namespace = P00RP2_RepNameSpace[0];
				AV9CacheRepository.gxTpr_Enabletracing = P00RP2_RepEnableTracing[0];
				AV9CacheRepository.gxTpr_Enableoauth = P00RP2_RepEnableOAuth[0];
				AV9CacheRepository.gxTpr_Integratedsecuritybydomainenable = P00RP2_RepIntSecByDomainEnable[0];
				AV9CacheRepository.gxTpr_Integratedsecuritybydomainmode = P00RP2_RepIntSecByDomainMode[0];
				AV9CacheRepository.gxTpr_Integratedsecuritybydomainname = P00RP2_RepIntSecByDomainName[0];
				AV9CacheRepository.gxTpr_Securitypolicyid = P00RP2_SecPolId[0];
				// The stored GUID replaces the input even when one was given, so blanks around the
				// input do not come back.
				AV8GUID = P00RP2_RepGUID[0];
			}
			else
			{
				AV11Error = new SdtErrorSDT(context);
				AV11Error.gxTpr_Code = 4;
				AV11Error.gxTpr_Message = gxdomaingamerrormessages.getDescription(context,AV11Error.gxTpr_Code);
				AV10Errors.Add(AV11Error, 0);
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
			AV9CacheRepository = new SdtCacheRepository(context);
			AV10Errors = new GXBaseCollection<SdtErrorSDT>( context, "ErrorSDT", "genexus.security");
			P00RP2_RepId = new int[1] ;
			P00RP2_RepGUID = new string[] {""} ;
			P00RP2_RepNameSpace = new string[] {""} ;
			P00RP2_RepEnableTracing = new short[1] ;
			P00RP2_RepEnableOAuth = new bool[1] ;
			P00RP2_RepIntSecByDomainEnable = new bool[1] ;
			P00RP2_RepIntSecByDomainMode = new string[] {""} ;
			P00RP2_RepIntSecByDomainName = new string[] {""} ;
			P00RP2_SecPolId = new int[1] ;
			// Buffer order here matches the column order in getResults; adding a column needs both
			// changed together.
			pr_default = new DataStoreProvider(context, new gamgetrepositoryandsetconnection__default(),
				new Object[][] {
					new Object[] {
					P00RP2_RepId, P00RP2_RepGUID, P00RP2_RepNameSpace, P00RP2_RepEnableTracing, P00RP2_RepEnableOAuth, P00RP2_RepIntSecByDomainEnable, P00RP2_RepIntSecByDomainMode, P00RP2_RepIntSecByDomainName, P00RP2_SecPolId
					}
				}
			);
			context.Gx_err = 0;
		}

		private string AV8GUID ;
		private IDataStoreProvider pr_default ;
		private int[] P00RP2_RepId ;
		private string[] P00RP2_RepGUID ;
		private string[] P00RP2_RepNameSpace ;
		private short[] P00RP2_RepEnableTracing ;
		private bool[] P00RP2_RepEnableOAuth ;
		private bool[] P00RP2_RepIntSecByDomainEnable ;
		private string[] P00RP2_RepIntSecByDomainMode ;
		private string[] P00RP2_RepIntSecByDomainName ;
		private int[] P00RP2_SecPolId ;
		private GXBaseCollection<SdtErrorSDT> AV10Errors ;
		private SdtCacheRepository AV9CacheRepository ;
		private SdtErrorSDT AV11Error ;
	}

	public class gamgetrepositoryandsetconnection__default : DataStoreHelperBase, IDataStoreHelper
	{
		public ICursor[] getCursors( )
		{
			cursorDefinitions();
			return new Cursor[] {
				new ForEachCursor(def[0])
			};
		}

		/// <summary>
		/// Static and built only while null, so one definition serves every helper instance.
		/// </summary>
		private static CursorDef[] def;
		private void cursorDefinitions( )
		{
			if ( def == null )
			{
				// The single parameter is used twice in the query, once for the blank test and
				// once for the match.
				Object[] prmP00RP2;
				prmP00RP2 = new Object[] {
				new ParDef("@AV8GUID",GXType.NVarChar,40,0)
				};
				// A blank GUID matches every repository, so the first by id is taken.
				def= new CursorDef[] {
					new CursorDef("P00RP2", "SELECT TOP 1 [RepId], [RepGUID], [RepNameSpace], [RepEnableTracing], [RepEnableOAuth], [RepIntSecByDomainEnable], [RepIntSecByDomainMode], [RepIntSecByDomainName], [SecPolId] FROM gam.[Repository] WITH (NOLOCK) WHERE (@AV8GUID = '' OR [RepGUID] = @AV8GUID) ORDER BY [RepId] ",false, GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKWARNING, false, this,prmP00RP2,1, GxCacheFrequency.OFF ,false,true )
				};
			}
		}

		public void getResults( int cursor ,
								IFieldGetter rslt ,
								Object[] buf )
		{
			// Strings are read with fixed lengths: 40 for the GUID, 60 for the namespace, 20 for
			// the domain mode and 254 for the domain name.
			switch ( cursor )
			{
				case 0 :
					((int[]) buf[0])[0] = rslt.getInt(1);
					((string[]) buf[1])[0] = rslt.getString(2, 40);
					((string[]) buf[2])[0] = rslt.getString(3, 60);
					((short[]) buf[3])[0] = rslt.getShort(4);
					((bool[]) buf[4])[0] = rslt.getBool(5);
					((bool[]) buf[5])[0] = rslt.getBool(6);
					((string[]) buf[6])[0] = rslt.getString(7, 20);
					((string[]) buf[7])[0] = rslt.getString(8, 254);
					((int[]) buf[8])[0] = rslt.getInt(9);
					return;
			}
		}

		public override string getDataStoreName( )
		{
			return "GAM";
		}

	}

}
