// Stand-in for the Facebook Unity SDK sign-in (Facebook.Unity.FB): no Facebook here; the login always succeeds with an identity derived from SystemInfo.deviceUniqueIdentifier.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void FacebookDelegate< T >( T result ) where T : IResult;

	public interface IResult
	{
		/// <summary>
		/// Null when the call worked.
		/// </summary>
		string Error { get; }
	}

	public interface ILoginResult : IResult
	{
		AccessToken AccessToken { get; }
	}

	public class AccessToken
	{
		/// <summary>
		/// The app-scoped Facebook user id, a string of digits.
		/// </summary>
		public string UserId { get; internal set; }

		public string TokenString { get; internal set; }
	}

	public static class FB
	{
		private class LoginResult : ILoginResult
		{
			public string Error { get; set; }

			public AccessToken AccessToken { get; set; }
		}

		/// <summary>
		/// Answers at once. The same device always gets the same user id and token.
		/// </summary>
		public static void LogInWithReadPermissions( IEnumerable< string > permissions, FacebookDelegate< ILoginResult > callback )
		{
			byte[] hash;

			using ( var sha = SHA256.Create() )
			{
				hash = sha.ComputeHash( Encoding.UTF8.GetBytes( "facebook:" + SystemInfo.deviceUniqueIdentifier ) );
			}

			var token = new AccessToken
			{
				UserId      = ( BitConverter.ToUInt64( hash, 0 ) % 1000000000000000UL ).ToString(),
				TokenString = BitConverter.ToString( hash, 8 ).Replace( "-", string.Empty )
			};

			Debug.LogFormat( "Facebook (stand-in): logged in as [{0}]", token.UserId );

			if ( callback != null )
			{
				callback( new LoginResult { AccessToken = token } );
			}
		}
	}
}
