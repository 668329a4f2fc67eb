using UnityEngine;

/// <summary>
/// The class is named Level99 though its messages say Level117; anything finding it by type must
/// use Level99.
/// </summary>
public class Level99 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level99 Loaded");
    }

    public void OnLevelStart()
    {
        print("Level99 Started");
    }

    public void OnLevelFailed()
    {
        print("Level99 Failed");
    }

    public void OnLevelComplete()
    {
        print("Level99 Completed");
    }
}
