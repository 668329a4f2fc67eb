using System.Collections.Generic;

namespace Norvelia.Core.Shared.Utilities
{
	/// <summary>
	/// A queue that any thread may fill and drain; every call takes the same lock.
	/// </summary>
	public class ThreadSafeQueue< T >
	{
		private readonly Queue< T > queue = new Queue< T >();

		public int CountSafe
		{
			get { lock ( queue ) { return queue.Count; } }
		}

		public void EnqueueSafe( T item )
		{
			lock ( queue )
			{
				queue.Enqueue( item );
			}
		}

		/// <summary>
		/// Gives default( T ) when the queue is empty.
		/// </summary>
		public T DequeueSafe()
		{
			lock ( queue )
			{
				return queue.Count > 0 ? queue.Dequeue() : default( T );
			}
		}
	}
}
