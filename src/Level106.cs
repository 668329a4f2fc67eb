using UnityEngine;

/// <summary>
/// Each hook only prints a console message; none of them changes game state.
/// </summary>
public class Level106 : MonoBehaviour
{
	public void OnLevelLoad()
	{

        print("Level107 Loaded");
	}

	/// <summary>
	/// Called after fade in, transition into level is complete
	/// </summary>
	public void OnLevelStart()
	{

        print("Level107 Started");
	}

	public void OnLevelFailed()
	{

        print("Level107 Failed");
	}

	public void OnLevelComplete()
	{
        print("Level107 Completed");
	}
}
