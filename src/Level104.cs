using UnityEngine;

/// <summary>
/// Each hook only prints to the console, so this level adds no behaviour at load, start, fail or
/// complete.
/// </summary>
public class Level104 : MonoBehaviour
{
	public void OnLevelLoad()
	{
		print("Level104 Loaded");
	}

	/// <summary>
	/// Called after fade in, transition into level is complete
	/// </summary>
	public void OnLevelStart()
	{
		print("Level104 Started");
	}

	public void OnLevelFailed()
	{
		print("Level104 Failed");
	}

	public void OnLevelComplete()
	{
		print ("Level104 Completed");
	}
}
