using System.Collections.Generic;

namespace Norvelia.Core.Shared.Utilities
{
	/// <summary>
	/// One pool per type. Meant for the main thread only.
	/// </summary>
	public static class ObjectPool< T > where T : class, IPooledObject, new()
	{
		private static readonly Stack< T > pool = new Stack< T >();

		/// <summary>
		/// Fills the pool up to size objects.
		/// </summary>
		public static void InitPool( int size )
		{
			while ( pool.Count < size )
			{
				Return( new T() );
			}
		}

		/// <summary>
		/// Takes an object from the pool; when it is empty, a new one if create is set, else null.
		/// </summary>
		public static T Get( bool create )
		{
			if ( pool.Count == 0 )
			{
				return create ? new T() : null;
			}

			T item = pool.Pop();
			item.isPooled = false;
			item.OnPoppedFromPool();

			return item;
		}

		/// <summary>
		/// An object already in the pool is not added twice.
		/// </summary>
		public static void Return( T item )
		{
			if ( item == null || item.isPooled )
			{
				return;
			}

			item.OnPushedToPool();
			item.isPooled = true;
			pool.Push( item );
		}
	}
}
