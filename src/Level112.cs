using UnityEngine;

/// <summary>
/// Each hook only prints a console message; none of them changes game state.
/// </summary>
public class Level112 : MonoBehaviour
{
	public void OnLevelLoad()
	{
        print("Level112 Loaded");
	}

	/// <summary>
	/// Called after fade in, transition into level is complete
	/// </summary>
	public void OnLevelStart()
	{
        print("Level112 Started");
	}

	public void OnLevelFailed()
	{
        print("Level112 Failed");
	}

	public void OnLevelComplete()
	{
        print("Level112 Completed");
	}
}
