/*
 * Unity asset holding application and organization ids, a numeric version, and the server choice.
 */
using UnityEngine;

namespace Norvelia.Core.Client
{
	public class AppSettings : ScriptableObject
	{
		public string ApplicationId;
		
		public string OrganizationId;
		
		public int ApplicationVersion;

		public Manager.ServerHosts Server;
	}
}
