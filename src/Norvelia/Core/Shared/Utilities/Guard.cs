using System.Security.Cryptography;
using System.Text;

namespace Norvelia.Core.Shared.Utilities
{
	/// <summary>
	/// One-way encodings for local file names and the local data key: the same input always gives
	/// the same output, and the input cannot be read back from it.
	/// </summary>
	public static class Guard
	{
		private const string HexChars      = "0123456789abcdef";
		private const string AlphaChars    = "abcdefghijklmnopqrstuvwxyz";

		/// <summary>
		/// length hex digits derived from value.
		/// </summary>
		public static string ObfuscateString( string value, int length )
		{
			return Encode( value, length, HexChars );
		}

		/// <summary>
		/// length lowercase letters derived from value, safe in a file name on any file system.
		/// </summary>
		public static string ObfuscateStringAlpha( string value, int length )
		{
			return Encode( value, length, AlphaChars );
		}

		/// <summary>
		/// Each SHA-256 hash of "block:value" gives one character per byte, so any length can be
		/// filled by hashing further blocks.
		/// </summary>
		private static string Encode( string value, int length, string chars )
		{
			var result = new StringBuilder();

			using ( var sha = SHA256.Create() )
			{
				for ( var block = 0; result.Length < length; block++ )
				{
					foreach ( var b in sha.ComputeHash( Encoding.UTF8.GetBytes( block + ":" + value ) ) )
					{
						if ( result.Length < length )
						{
							result.Append( chars[ b % chars.Length ] );
						}
					}
				}
			}

			return result.ToString();
		}
	}
}
