// Stand-in for the runtime's utilities: only the members that src/ calls.
// Strings read null as "", positions and collection indexes are 1-based.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.RegularExpressions;
using GeneXus.Application;
using GeneXus.Data.NTier;
namespace GeneXus.Utils
{
	public static class StringUtil
	{
		public static string Trim( string s ) { return (s ?? "").Trim(); }
		public static string RTrim( string s ) { return (s ?? "").TrimEnd(); }
		public static int Len( string s ) { return (s ?? "").Length; }
		public static string Lower( string s ) { return (s ?? "").ToLowerInvariant(); }

		/// <summary>Ordinal comparison in which trailing blanks do not count.</summary>
		public static int StrCmp( string a, string b )
		{
			return string.CompareOrdinal(RTrim(a), RTrim(b));
		}

		/// <summary>Up to length characters from the 1-based position; "" outside the string.</summary>
		public static string Substring( string s, int from, int length )
		{
			s ??= "";
			int start = Math.Max(from, 1) - 1;
			int end = Math.Min(from - 1 + length, s.Length);
			return start < end ? s.Substring(start, end - start) : "";
		}

		public static string StringReplace( string s, string oldValue, string newValue )
		{
			return string.IsNullOrEmpty(oldValue) ? (s ?? "") : (s ?? "").Replace(oldValue, newValue ?? "");
		}

		/// <summary>Fills the placeholders %1 to %9 with the parameters.</summary>
		public static string Format( string s, params string[] p )
		{
			return Regex.Replace(s ?? "", "%([1-9])", m => p.ElementAtOrDefault(m.Groups[1].Value[0] - '1') ?? "");
		}

		/// <summary>The number with the given decimals, right-aligned in length characters.</summary>
		public static string Str( decimal value, int length, int decimals )
		{
			return value.ToString("F" + decimals, CultureInfo.InvariantCulture).PadLeft(length);
		}
	}

	public static class DateTimeUtil
	{
		public static DateTime Now( IGxContext context ) { return DateTime.Now; }
		public static DateTime ServerNow( IGxContext context, IDataStoreProvider provider ) { return DateTime.Now; }
		public static DateTime TAdd( DateTime value, int seconds ) { return value.AddSeconds(seconds); }
	}

	public static class GXUtil
	{
		public static void SaveToEventLog( string source, Exception e )
		{
			Console.Error.WriteLine(source + ": " + e);
		}
	}

	public static class GxRegex
	{
		public static GxSimpleCollection<string> Split( string text, string pattern )
		{
			GxSimpleCollection<string> parts = new GxSimpleCollection<string>();
			parts.AddRange(Regex.Split(text ?? "", pattern));
			return parts;
		}
	}

	public class GxSimpleCollection<T> : List<T>
	{
		/// <summary>The item at the 1-based index as text; "" out of range.</summary>
		public string GetString( int index )
		{
			return index >= 1 && index <= Count ? Convert.ToString(this[index - 1], CultureInfo.InvariantCulture) : "";
		}
	}

	public class GXBaseCollection<T> : List<T> where T : GxUserType
	{
		public GXBaseCollection( IGxContext context, string type, string nameSpace ) { }

		public T Item( int index )
		{
			return this[index - 1];
		}

		/// <summary>Appends the item; the stand-in only appends, whatever the position.</summary>
		public void Add( T item, int index )
		{
			Add(item);
		}

		public string ToJSonString( bool includeState )
		{
			return JsonSerializer.Serialize(this.Select(item => item.ToJson()));
		}
	}

	/// <summary>Base of the data types. Their JSON names are the gxTpr_ property names, lower-cased and without the prefix.</summary>
	public abstract class GxUserType
	{
		private const string Prefix = "gxTpr_";

		private IEnumerable<PropertyInfo> Properties( )
		{
			return GetType().GetProperties().Where(p => p.Name.StartsWith(Prefix));
		}

		internal Dictionary<string, object> ToJson( )
		{
			return Properties().ToDictionary(p => p.Name.Substring(Prefix.Length).ToLowerInvariant(), p => p.GetValue(this) is GxUserType inner ? inner.ToJson() : p.GetValue(this));
		}

		public string ToJSonString( bool includeState, bool includeNonInitialized )
		{
			return JsonSerializer.Serialize(ToJson());
		}

		/// <summary>Sets the properties named in the JSON object; false when the text is not one.</summary>
		public bool FromJSonString( string json, object messages )
		{
			try
			{
				using JsonDocument document = JsonDocument.Parse(json ?? "");
				foreach ( PropertyInfo p in Properties() )
				{
					if ( document.RootElement.TryGetProperty(p.Name.Substring(Prefix.Length).ToLowerInvariant(), out JsonElement value) )
					{
						p.SetValue(this, value.Deserialize(p.PropertyType));
					}
				}
				return true;
			}
			catch ( Exception e ) when ( e is JsonException || e is InvalidOperationException )
			{
				return false;
			}
		}
	}

	public class GxFile
	{
		public GxFile( string basePath ) { }

		public string Separator { get { return Path.DirectorySeparatorChar.ToString(); } }
	}
}
