namespace Norvelia.Core.Shared.Models
{
	/// <summary>
	/// Sent as int in the Platform and UserPlatform fields.
	/// </summary>
	public enum UserPlatform
	{
		Unity = 1,
	}
}
