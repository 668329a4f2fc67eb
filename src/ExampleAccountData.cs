using System;

// PUT YOUR USERS DATA IN HERE
[Serializable]
public class ExampleAccountData : Norvelia.Core.Client.Object
{
	/// <summary>
	/// Per-player values, marked Serializable so they can be serialized with the object.
	/// </summary>
	public string Name { get; set;}
	public int Level { get; set;}
	public float EXP { get; set;}
	public int Trophies { get; set;}
}
