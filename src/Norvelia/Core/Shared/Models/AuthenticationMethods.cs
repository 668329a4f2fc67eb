namespace Norvelia.Core.Shared.Models
{
	/// <summary>
	/// Sent and stored as int (AuthenticationModel.Method, SessionModel.Bindings). Default is the
	/// device method under a second name, so a Default call reaches the device module.
	/// </summary>
	public enum AuthenticationMethods
	{
		Device      = 1,
		Custom      = 2,
		Email       = 3,
		Facebook    = 4,
		GameCenter  = 5,
		Default     = Device,
	}
}
