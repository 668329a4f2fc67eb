using System.Collections.Generic;

namespace Norvelia.Core.Shared.Models
{
	/// <summary>
	/// The server's answer to a create or login; Id and SessionToken go into every later op.
	/// </summary>
	public class SessionModel
	{
		public string Id { get; set; }

		public string SessionToken { get; set; }

		/// <summary>
		/// The AuthenticationMethods bound to the account, as ints.
		/// </summary>
		public List< int > Bindings { get; set; } = new List< int >();

		/// <summary>
		/// The AuthenticationMethods value this session was opened with.
		/// </summary>
		public int AuthenticationMethod { get; set; }

		public bool IsNewAccount { get; set; }
	}
}
