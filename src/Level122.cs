/*
 * Spawns one prologue prefab on level load, chosen from twelve assignable slots by
 * CritterEscape.CurrentPrologueLevel; the start, fail and complete hooks only print.
 */
using UnityEngine;

public class Level122 : MonoBehaviour
{
    #region Member Variables

    public GameObject PRO1;
    public GameObject PRO2;
    public GameObject PRO3;
    public GameObject PRO4;
    public GameObject PRO5;
    public GameObject PRO6;
    public GameObject PRO7;
    public GameObject PRO8;
    public GameObject PRO9;
    public GameObject PRO10;
    public GameObject PRO11;
    public GameObject PRO12;

    #endregion


    #region Methods

    public void OnLevelLoad()
    {
        GameObject result;

        // Values 1 to 12 map to PRO1 through PRO12; any other value, such as 0 or 15, falls back
        // to PRO1.
        switch (CritterEscape.CurrentPrologueLevel)
        {
            case 1:
                result = PRO1;
                break;
            case 2:
                result = PRO2;
                break;
            case 3:
                result = PRO3;
                break;
            case 4:
                result = PRO4;
                break;
            case 5:
                result = PRO5;
                break;
            case 6:
                result = PRO6;
                break;
            case 7:
                result = PRO7;
                break;
            case 8:
                result = PRO8;
                break;
            case 9:
                result = PRO9;
                break;
            case 10:
                result = PRO10;
                break;
            case 11:
                result = PRO11;
                break;
            case 12:
                result = PRO12;
                break;
            default:
                result = PRO1;
                break;
        }

        // An unassigned slot spawns nothing and logs. In the fallback case the log shows the
        // out-of-range number even though PRO1 was the slot checked.
        if (result != null)
        {
            // Uses the prefab's own stored position and rotation, not this object's.
            Instantiate(result);
        }
        else
        {
            Debug.Log("Desired Prologue Level (" + CritterEscape.CurrentPrologueLevel + ") doesn't exist.");
        }
    }

    /// <summary>
    /// Called after fade in, transition into level is complete
    /// </summary>
    public void OnLevelStart()
    {
        print("Prologue Started");
    }

    public void OnLevelFailed()
    {
        print("Prologue Failed");
    }

    public void OnLevelComplete()
    {
        print("Prologue Level Completed");
    }

    #endregion
}
