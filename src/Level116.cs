using UnityEngine;

/// <summary>
/// Each hook only prints a console message; none of them changes game state.
/// </summary>
public class Level116 : MonoBehaviour
{
	public void OnLevelLoad()
	{

        print("Level115 Loaded");
	}

	/// <summary>
	/// Called after fade in, transition into level is complete
	/// </summary>
	public void OnLevelStart()
	{

        print("Level115 Started");
	}

	public void OnLevelFailed()
	{

        print("Level115 Failed");
	}

	public void OnLevelComplete()
	{
        print("Level115 Completed");
	}
}
