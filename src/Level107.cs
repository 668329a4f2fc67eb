using UnityEngine;

/// <summary>
/// Each hook only prints a console message; none of them changes game state.
/// </summary>
public class Level107 : MonoBehaviour
{
	public void OnLevelLoad()
	{

        print("Level108 Loaded");
	}

	/// <summary>
	/// Called after fade in, transition into level is complete
	/// </summary>
	public void OnLevelStart()
	{

        print("Level108 Started");
	}

	public void OnLevelFailed()
	{

        print("Level108 Failed");
	}

	public void OnLevelComplete()
	{
        print("Level108 Completed");
	}
}
