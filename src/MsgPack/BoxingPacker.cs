/*
 * Converts boxed .NET values to MessagePack through MsgPackWriter and reads MessagePack back into
 * loosely typed objects through MsgPackReader. Packing chooses a branch from the runtime type
 * (null, the listed primitives, IDictionary, or an array) and calls itself on every key, value and
 * element, so nested containers are written depth first; any other type throws
 * NotSupportedException. Unpacking reads one token and recurses for containers, returning arrays
 * as object[], maps as Dictionary<object,object> and raw data as byte[], so the original .NET
 * types are not restored.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Linq;
using System.Linq.Expressions;

namespace MsgPack
{
	public class BoxingPacker
	{
		/// <summary>
		/// Holds the open KeyValuePair&lt;,&gt; definition, which is compared against array element
		/// types to decide whether an array is written as a map.
		/// </summary>
		private static Type KeyValuePairDefinitionType;
        public BoxingPacker (  )
		{

		}

		static BoxingPacker ()
		{
			KeyValuePairDefinitionType = typeof (KeyValuePair<,>).GetGenericTypeDefinition ();
		}

		public void Pack ( Stream strm, object o )
		{
			MsgPackWriter writer = new MsgPackWriter ( strm );
			Pack ( writer, o );
		}

		/// <summary>
		/// Packs into a fresh MemoryStream; ToArray returns only the bytes written, not the
		/// stream's spare capacity.
		/// </summary>
		public byte[] Pack ( object o )
		{
			using ( MemoryStream strm = new MemoryStream () ) 
			{
				Pack ( strm, o );
				return strm.ToArray ();
			} // using
		}

		private void Pack ( MsgPackWriter writer, object o )
		{
			if ( o == null ) 
			{
				writer.WriteNil ();
				return;
			} // if

			Type oType = o.GetType ();

			// Char, IntPtr and UIntPtr are primitive but not listed, so they reach the
			// NotSupportedException below; decimal is not primitive and falls through to the final
			// throw.
			if ( oType.IsPrimitive )
			{
				if ( oType.Equals ( typeof ( Int32 ) ) )
				{
					writer.Write ( (Int32) o );
				}
				else if ( oType.Equals ( typeof ( UInt32 ) ) )
				{
					writer.Write ( (UInt32) o );
				}
				else if ( oType.Equals ( typeof ( Single ) ) )
				{
					writer.Write ( (Single) o );
				}
				else if ( oType.Equals ( typeof ( Double ) ) )
				{
					writer.Write ( (Double) o );
				}
				else if ( oType.Equals ( typeof ( Int64 ) ) )
				{
					writer.Write ( (Int64) o );
				}
				else if ( oType.Equals ( typeof ( UInt64 ) ) )
				{
					writer.Write ( (UInt64) o );
				}
				else if ( oType.Equals ( typeof ( Boolean ) ) )
				{
					writer.Write ( (Boolean) o );
				}
				else if ( oType.Equals ( typeof ( Byte ) ) )
				{
					writer.Write ( (Byte) o );
				}
				else if ( oType.Equals ( typeof ( SByte ) ) )
				{
					writer.Write ( (SByte) o );
				}
				else if ( oType.Equals ( typeof ( Int16 ) ) )
				{
					writer.Write ( (Int16) o );
				}
				else if ( oType.Equals ( typeof ( UInt16 ) ) )
				{
					writer.Write ( (UInt16) o );
				}
				else
				{
					throw new NotSupportedException ();
				} // if
				return;
			}

			// pack IDictionary
			IDictionary dict = o as IDictionary;
			// A generic Dictionary also implements IDictionary and takes this path. The header
			// count comes from Count, and then each entry is written as key followed by value.
			if ( dict != null ) 
			{
				writer.WriteMapHeader ( dict.Count );
				foreach ( DictionaryEntry entry in dict ) 
				{
					Pack ( writer, entry.Key );
					Pack ( writer, entry.Value );
				}
				return;
			}

			if ( oType.IsArray ) 
			{
				Array a = (Array) o;
				Type elemType = oType.GetElementType ();
				// Arrays of KeyValuePair<K,V> become maps, and Key and Value are read by
				// reflection because K and V are only known at run time; for a two-element array
				// this writes map header 2, then k0, v0, k1, v1.
				if ( elemType.IsGenericType && elemType.GetGenericTypeDefinition ().Equals ( KeyValuePairDefinitionType ) ) 
				{
					PropertyInfo kPi = elemType.GetProperty ( "Key" );
					PropertyInfo vPi = elemType.GetProperty ( "Value" );
					writer.WriteMapHeader ( a.Length );
					for ( int n = 0; n < a.Length; n++ )
					{
						object curr = a.GetValue ( n );
						Pack ( writer, kPi.GetValue ( curr, null ) );
						Pack ( writer, vPi.GetValue ( curr, null ) );
					} 
					return;
				}
				// normal array
				writer.WriteArrayHeader ( a.Length );
				for ( int n = 0; n < a.Length; n++ ) 
				{
					Pack ( writer, a.GetValue ( n ) );
				}
				return;
			}
			throw new NotSupportedException ();
		}

		/// <summary>
		/// Passes the stream along so that raw lengths can be checked against the bytes remaining.
		/// </summary>
		public object Unpack ( Stream strm )
		{
			MsgPackReader reader = new MsgPackReader ( strm );
			return Unpack ( reader, strm );
		}

		/// <summary>
		/// The MemoryStream covers only the given slice, so its Length equals size and the length
		/// check in the core works within that slice.
		/// </summary>
		public object Unpack ( byte[] buf, int offset, int size )
		{
			using (  MemoryStream strm = new MemoryStream ( buf, offset, size ) ) 
			{
				return Unpack ( strm );
			} // using
		}

		public object Unpack ( byte[] buf )
		{
			return Unpack ( buf, 0, buf.Length );
		}
		
		/// <summary>
		/// Without a stream the raw-length check is skipped.
		/// </summary>
		private object Unpack ( MsgPackReader reader )
		{
			return Unpack ( reader, null );
		}

		private object Unpack ( MsgPackReader reader, Stream strm )
		{
			
			// A false Read means no token could be read, which is reported as malformed input.
			if ( !reader.Read () ) throw new FormatException ();
			switch ( reader.Type )
			{
			case TypePrefixes.Int8:
			case TypePrefixes.Int16:
			case TypePrefixes.Int32:
			case TypePrefixes.NegativeFixNum:
			case TypePrefixes.PositiveFixNum:
				return reader.ValueSigned;
			case TypePrefixes.Int64:
				return reader.ValueSigned64;
			case TypePrefixes.UInt8:
			case TypePrefixes.UInt16:
			case TypePrefixes.UInt32:
				return reader.ValueUnsigned;
			case TypePrefixes.UInt64:
				return reader.ValueUnsigned64;
			case TypePrefixes.True:
				return true;
			case TypePrefixes.False:
				return false;
			case TypePrefixes.Float:
				return reader.ValueFloat;
			case TypePrefixes.Double:
				return reader.ValueDouble;
			case TypePrefixes.Nil:
				return null;
			case TypePrefixes.Raw16:
			case TypePrefixes.Raw32:
			case TypePrefixes.FixRaw:
				// On a seekable stream, a declared raw length larger than the remaining bytes is
				// rejected before the buffer is allocated; for example, at position 10 of a
				// 20-byte stream a declared length of 50 throws.
				if ( strm != null && strm.CanSeek && reader.Length > strm.Length - strm.Position )
				{
					throw new FormatException ();
				}
				byte[] raw = new byte[reader.Length];
				reader.ReadValueRaw ( raw, 0, raw.Length );
				return raw;
			case TypePrefixes.Array16:
			case TypePrefixes.Array32:
			case TypePrefixes.FixArray:
				List<object> array = new List<object> ();
				// The element count is copied into cnt before the loop, because each recursive
				// Unpack advances the reader and overwrites reader.Length.
				for ( long n = 0, cnt = reader.Length; n < cnt; n++ )
				{
					array.Add ( Unpack ( reader, strm ) );
				} // for
				return array.ToArray ();
			case TypePrefixes.Map16:
			case TypePrefixes.Map32:
			case TypePrefixes.FixMap:
				System.Collections.Generic.IDictionary<object,object> table = new System.Collections.Generic.Dictionary<object,object> ();
				for ( long n = 0, cnt = reader.Length; n < cnt; n++ )
				{
					object key = Unpack ( reader, strm );
					object val = Unpack ( reader, strm );
					// Add throws on a duplicate key. Keys unpacked as byte[] compare by reference,
					// so two equal raw keys do not collide.
					table.Add ( key, val );
				} // for
				return table;
			default:
				throw new FormatException ();
			} // switch
		}

	}
}
