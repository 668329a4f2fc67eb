using System;

namespace Norvelia.Core.Shared.Utilities
{
	public static class FlagsExtensions
	{
		/// <summary>
		/// True when every bit of flag is set in value, e.g. (Local | Cloud).Has( Cloud ).
		/// </summary>
		public static bool Has< T >( this Enum value, T flag )
		{
			long bits = Convert.ToInt64( flag );

			return ( Convert.ToInt64( value ) & bits ) == bits;
		}
	}
}
