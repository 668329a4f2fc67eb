using System;

// PUT ANY GLOBAL GAME METADATA HERE, YOU CAN ALSO PUT THIS INTO APPLICATIONSTART AND ADD IT TO YOUR ACCOUNTDATA IF YOU LIKE

[Serializable]
public class ExampleGameMetadata : Norvelia.Core.Client.Object
{
	/// <summary>
	/// Game-wide limits, shared by all players rather than kept per account.
	/// </summary>
	public int MaxLevel { get; set;}
	public int MaxTrophies { get; set;}
}
