/*
 * Base module settings asset: a hidden type name, an enabled flag, and a logo cache that is never
 * serialized.
 */
using UnityEngine;

namespace Norvelia.Core.Client.Modules
{
	public class ModuleSettings : ScriptableObject
	{
		[HideInInspector]
		public string Type;
		public bool Enabled;
		
		[System.NonSerialized]
		public GUIContent cachedLogo; 
	}
}
