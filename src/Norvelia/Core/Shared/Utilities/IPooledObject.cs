namespace Norvelia.Core.Shared.Utilities
{
	/// <summary>
	/// An object that ObjectPool hands out and takes back.
	/// </summary>
	public interface IPooledObject
	{
		/// <summary>
		/// True while the object sits in its pool.
		/// </summary>
		bool isPooled { get; set; }

		void OnPoppedFromPool();

		/// <summary>
		/// Resets the object for its next use.
		/// </summary>
		void OnPushedToPool();
	}
}
