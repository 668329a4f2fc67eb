using UnityEngine;

/// <summary>
/// Every level hook here is empty, so this level adds no behaviour at any stage.
/// </summary>
public class Level111 : MonoBehaviour
{
	public void OnLevelLoad()
	{

	}

	/// <summary>
	/// Called after fade in, transition into level is complete
	/// </summary>
	public void OnLevelStart()
	{

	}

	public void OnLevelFailed()
	{

	}

	public void OnLevelComplete()
	{

	}
}
