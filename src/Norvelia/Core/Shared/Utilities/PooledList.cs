using System;
using System.Collections.Generic;

namespace Norvelia.Core.Shared.Utilities
{
	/// <summary>
	/// A List that is taken from and given back to a shared pool instead of being allocated anew.
	/// </summary>
	public class PooledList< T > : List< T >
	{
		private static readonly Stack< PooledList< T > > pool = new Stack< PooledList< T > >();

		/// <summary>
		/// An empty list with room for at least capacity items.
		/// </summary>
		public static PooledList< T > Get( int capacity )
		{
			PooledList< T > list;

			lock ( pool )
			{
				list = pool.Count > 0 ? pool.Pop() : new PooledList< T >();
			}

			if ( list.Capacity < capacity )
			{
				list.Capacity = capacity;
			}

			return list;
		}

		/// <summary>
		/// Empties the list and pools it; with disposeItems the disposable items are disposed first.
		/// The list must not be used afterwards.
		/// </summary>
		public void ReturnToPool( bool disposeItems )
		{
			if ( disposeItems )
			{
				foreach ( T item in this )
				{
					( item as IDisposable )?.Dispose();
				}
			}

			Clear();

			lock ( pool )
			{
				pool.Push( this );
			}
		}
	}
}
