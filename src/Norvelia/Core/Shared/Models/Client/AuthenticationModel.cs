namespace Norvelia.Core.Shared.Models.Client
{
	/// <summary>
	/// Credentials of one sign-in method: Id is the email, device id, custom or Facebook id, Token
	/// the password or access token.
	/// </summary>
	public class AuthenticationModel
	{
		public string Id { get; set; }

		public string Token { get; set; }

		/// <summary>
		/// An AuthenticationMethods value.
		/// </summary>
		public int Method { get; set; }

		/// <summary>
		/// A UserPlatform value.
		/// </summary>
		public int Platform { get; set; }

		public double Latitude { get; set; }

		public double Longitude { get; set; }
	}
}
