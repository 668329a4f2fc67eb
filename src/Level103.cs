using UnityEngine;

/// <summary>
/// Each hook only prints to the console, so this level adds no behaviour at load, start, fail or
/// complete.
/// </summary>
public class Level103 : MonoBehaviour
{
	public void OnLevelLoad()
	{
		print("Level103 Loaded");
	}

	/// <summary>
	/// Called after fade in, transition into level is complete
	/// </summary>
	public void OnLevelStart()
	{
		print("Level103 Started");
	}

	public void OnLevelFailed()
	{
		print("Level103 Failed");
	}

	public void OnLevelComplete()
	{
		print ("Level103 Completed");
	}
}
