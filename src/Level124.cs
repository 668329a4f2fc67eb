/*
 * Sets up one of three prologue variants when the level starts, chosen by CurrentPrologueLevel:
 * exactly one of three doors is enabled, and the matching prefab, if assigned, is spawned. The
 * load, unload, fail and complete hooks do nothing.
 */
using UnityEngine;

public class Level124 : MonoBehaviour
{

    #region Member Variables

    public PRO_DoorScript ProDoor1;
    public PRO_DoorScript ProDoor2;
    public PRO_DoorScript ProDoor3;

    public GameObject ProPrefab1;
    public GameObject ProPrefab2;
    public GameObject ProPrefab3;

    #endregion
    
    #region Methods

    public void OnLevelLoad()
    {
    }

    public void OnLevelUnload()
    {

    }

    public void OnLevelStart()
    {
        switch (CritterEscape.CurrentPrologueLevel)
        {
            case 1:
                InitializePro1();
                break;
            case 2:
                InitializePro2();
                break;
            case 3:
                InitializePro3();
                break;
            default:
                // Any value other than 1, 2 or 3 is logged and then set up as the third variant.
                Debug.LogFormat("Prologue Level: [{0}] does not exist. Defaulting to 1", CritterEscape.CurrentPrologueLevel);
                InitializePro3();
                break;
        }
    }

    public void OnLevelFailed()
    {

    }

    public void OnLevelComplete()
    {

    }

    /// <summary>
    /// All three door references must be assigned, while the prefab may be left empty.
    /// </summary>
    private void InitializePro1()
    {
        ProDoor1.IsEnabled = true;
        ProDoor2.IsEnabled = false;
        ProDoor3.IsEnabled = false;

        if (ProPrefab1 != null)
            Instantiate(ProPrefab1);
    }

    private void InitializePro2()
    {
        ProDoor1.IsEnabled = false;
        ProDoor2.IsEnabled = true;
        ProDoor3.IsEnabled = false;

        if (ProPrefab2 != null)
            Instantiate(ProPrefab2);
    }

    private void InitializePro3()
    {
        ProDoor1.IsEnabled = false;
        ProDoor2.IsEnabled = false;
        ProDoor3.IsEnabled = true;

        if (ProPrefab3 != null)
            Instantiate(ProPrefab3);
    }

    #endregion
}
