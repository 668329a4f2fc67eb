using UnityEngine;

/// <summary>
/// The class is named Level99 though its messages say Level117; anything finding it by type must
/// use Level99.
/// </summary>
public class Level99 : MonoBehaviour
{
    public void OnLevelLoad()
    {
        print("Level117 Loaded");
    }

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
