namespace Norvelia.Core.Shared.Models.Client
{
	/// <summary>
	/// Data of a User_Create op.
	/// </summary>
	public class CreateUserModel
	{
		public AuthenticationModel AuthenticationInfo { get; set; }
	}
}
