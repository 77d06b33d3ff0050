// Stand-in for the runtime's data layer and for the SQL Server database: the store opens
// SQLite through Microsoft.Data.Sqlite and runs the cursors' SQL there, rewriting only what SQLite
// lacks (SELECT TOP n and WITH (NOLOCK)).
using System;
using System.IO;
using System.Text.RegularExpressions;
using GeneXus.Application;
using Microsoft.Data.Sqlite;
namespace GeneXus.Data
{
	public interface IGxDataStore
	{
		SqliteCommand CreateCommand( bool write );
		void Commit( );
		void Close( );
	}

	public class GxDataStore : IGxDataStore
	{
		private SqliteConnection connection;
		private SqliteTransaction transaction;

		/// <summary>
		/// Opened on first use: an in-memory database with the file that GAM_DATABASE names (default
		/// gam.db) attached as gam. A file that holds no tables yet gets the schema in gam.sql.
		/// </summary>
		public SqliteConnection Connection
		{
			get
			{
				if ( connection == null )
				{
					connection = new SqliteConnection("Data Source=:memory:;Pooling=False");
					connection.Open();
					using SqliteCommand command = connection.CreateCommand();
					command.CommandText = "ATTACH DATABASE @file AS gam";
					command.Parameters.AddWithValue("@file", Environment.GetEnvironmentVariable("GAM_DATABASE") ?? "gam.db");
					command.ExecuteNonQuery();
					command.CommandText = "SELECT count(*) FROM gam.sqlite_master WHERE type = 'table'";
					if ( (long)command.ExecuteScalar() == 0 )
					{
						command.CommandText = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "gam.sql"));
						command.ExecuteNonQuery();
					}
				}
				return connection;
			}
		}

		/// <summary>A command on the connection; a write joins the transaction that Commit ends.</summary>
		public SqliteCommand CreateCommand( bool write )
		{
			SqliteCommand command = Connection.CreateCommand();
			if ( write && transaction == null )
			{
				transaction = connection.BeginTransaction();
			}
			command.Transaction = transaction;
			return command;
		}

		public void Commit( )
		{
			transaction?.Commit();
			transaction = null;
		}

		public void Close( )
		{
			transaction?.Dispose();
			transaction = null;
			connection?.Dispose();
			connection = null;
		}
	}
}

namespace GeneXus.Data.NTier
{
	public static class DataStoreUtil
	{
		// Stores open on first use, so there is nothing to load ahead.
		public static void LoadDataStores( IGxContext context ) { }
	}

	public interface IDataStoreProvider
	{
		SmartCacheProvider SmartCacheProvider { get; }
		void execute( int cursor, object[] parms );
		int getStatus( int cursor );
		void close( int cursor );
	}

	// The stand-in caches no query, so a changed table leaves nothing stale.
	public class SmartCacheProvider
	{
		public void SetUpdated( string table ) { }
	}

	public class DataStoreProvider : IDataStoreProvider
	{
		private readonly IDataStoreHelper helper;
		private readonly IGxDataStore store;
		private readonly ICursor[] cursors;
		private readonly object[][] buffers;
		private readonly int[] status;

		public DataStoreProvider( IGxContext context, IDataStoreHelper helper, object[][] buffers )
		{
			this.helper = helper;
			this.buffers = buffers;
			store = context.GetDataStore(helper.getDataStoreName());
			cursors = helper.getCursors();
			status = new int[cursors.Length];
		}

		public SmartCacheProvider SmartCacheProvider { get; } = new SmartCacheProvider();

		/// <summary>
		/// Runs the cursor with the parameters bound in order to its ParDefs: a nullable one takes a
		/// flag (true = NULL), then the value. DateTime.MinValue is NULL. A select reads its first row
		/// into the buffers; status 101 means no row was found or none was changed.
		/// </summary>
		public void execute( int cursor, object[] parms )
		{
			CursorDef def = ((Cursor)cursors[cursor]).Def;
			bool select = cursors[cursor] is ForEachCursor;
			using SqliteCommand command = store.CreateCommand(!select);
			command.CommandText = Regex.Replace(def.Statement.Replace(" WITH (NOLOCK)", ""), @"^SELECT TOP (\d+) (.*)$", "SELECT $2 LIMIT $1", RegexOptions.Singleline);
			int k = 0;
			foreach ( ParDef p in def.Parameters )
			{
				bool isNull = p.Nullable && (bool)parms[k++];
				object value = parms[k++];
				command.Parameters.AddWithValue(p.Name, isNull || value == null || (value is DateTime date && date == DateTime.MinValue) ? DBNull.Value : value);
			}
			if ( select )
			{
				using SqliteDataReader reader = command.ExecuteReader();
				status[cursor] = reader.Read() ? 0 : 101;
				if ( status[cursor] == 0 )
				{
					helper.getResults(cursor, new FieldGetter(reader), buffers[cursor]);
				}
			}
			else
			{
				status[cursor] = command.ExecuteNonQuery() == 0 ? 101 : 0;
			}
		}

		public int getStatus( int cursor )
		{
			return status[cursor];
		}

		// execute has read all it needs and freed the reader already.
		public void close( int cursor ) { }
	}

	public interface IDataStoreHelper
	{
		ICursor[] getCursors( );
		void getResults( int cursor, IFieldGetter rslt, object[] buf );
		string getDataStoreName( );
	}

	public abstract class DataStoreHelperBase
	{
		public abstract string getDataStoreName( );
	}

	public interface ICursor { }

	public class Cursor : ICursor
	{
		public Cursor( CursorDef def )
		{
			Def = def;
		}

		public CursorDef Def { get; }
	}

	public class ForEachCursor : Cursor
	{
		public ForEachCursor( CursorDef def ) : base(def) { }
	}

	public class UpdateCursor : Cursor
	{
		public UpdateCursor( CursorDef def ) : base(def) { }
	}

	public class CursorDef
	{
		/// <summary>A select; the stand-in reads only its statement and parameters.</summary>
		public CursorDef( string name, string statement, bool flag1, GxErrorMask errorMask, bool flag2, IDataStoreHelper parent, object[] parameters, int blockSize, GxCacheFrequency cacheFrequency, bool flag3, bool flag4 ) : this(name, statement, errorMask, parameters) { }

		public CursorDef( string name, string statement, GxErrorMask errorMask, object[] parameters )
		{
			Statement = statement;
			Parameters = parameters;
		}

		public string Statement { get; }
		public object[] Parameters { get; }
	}

	public class ParDef
	{
		public ParDef( string name, GXType type, int length, int decimals )
		{
			Name = name;
		}

		public string Name { get; }
		public bool Nullable { get; set; }
	}

	public enum GXType { Int16, Int32, Int64, Boolean, NVarChar, VarChar, DateTime, DateTime2 }

	[Flags]
	public enum GxErrorMask { GX_NOMASK = 0, GX_MASKWARNING = 1 }

	public enum GxCacheFrequency { OFF }

	public interface IFieldGetter
	{
		string getString( int id, int size );
		bool wasNull( int id );
		long getLong( int id );
		int getInt( int id );
		short getShort( int id );
		bool getBool( int id );
		DateTime getGXDateTime( int id );
	}

	/// <summary>Reads the current row by 1-based column; NULL reads as "", 0, false or DateTime.MinValue.</summary>
	internal class FieldGetter : IFieldGetter
	{
		private readonly SqliteDataReader reader;

		public FieldGetter( SqliteDataReader reader )
		{
			this.reader = reader;
		}

		public bool wasNull( int id ) { return reader.IsDBNull(id - 1); }
		public string getString( int id, int size ) { return wasNull(id) ? "" : reader.GetString(id - 1); }
		public long getLong( int id ) { return wasNull(id) ? 0 : reader.GetInt64(id - 1); }
		public int getInt( int id ) { return (int)getLong(id); }
		public short getShort( int id ) { return (short)getLong(id); }
		public bool getBool( int id ) { return getLong(id) != 0; }
		public DateTime getGXDateTime( int id ) { return wasNull(id) ? DateTime.MinValue : reader.GetDateTime(id - 1); }
	}
}
