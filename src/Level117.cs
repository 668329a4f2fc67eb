using UnityEngine;

/// <summary>
/// Each hook only prints a console message; none of them changes game state.
/// </summary>
public class Level117 : MonoBehaviour
{
	public void OnLevelLoad()
	{

        print("Level117 Loaded");
	}

	/// <summary>
	/// Called after fade in, transition into level is complete
	/// </summary>
	public void OnLevelStart()
	{

        print("Level117 Started");
	}

	public void OnLevelFailed()
	{

        print("Level117 Failed");
	}

	public void OnLevelComplete()
	{
        print("Level117 Completed");
	}
}
