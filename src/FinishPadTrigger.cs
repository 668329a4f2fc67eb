/*
 * Ends the level on the player's first contact: it moves the player forward, raises
 * OnFinishPadReached, then calls CritterEscape.LevelCompleted.
 */
using System;
using UnityEngine;

public class FinishPadTrigger : MonoBehaviour 
{
    public static event Action OnFinishPadReached;

    /// <summary>
    /// Guards against repeat entries completing the level twice.
    /// </summary>
    private bool HasEnteredTrigger;

    private void OnTriggerEnter( Collider obj )
    {
        if( !HasEnteredTrigger )
        {
            if( obj.gameObject.GetComponent<CEPlayer>() != null ) 
            {
                HasEnteredTrigger = true;

                Player.Object.gameObject.AddComponent<MoveObjectForward>();

                if( OnFinishPadReached != null )
                {
                    OnFinishPadReached();
                }

                CritterEscape.LevelCompleted();
            }
        }
    }
}
