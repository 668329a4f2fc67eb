/*
 * A trap door that a non-disguised player sets off. It opens after a short delay, melts characters
 * on it or touching it while open, and closes about 4.5 seconds later. TurnOn sequences the
 * delays, while OpenPitTexture and ClosePitTexture slide the texture offset to animate the pit,
 * each cancelling the other. Melted characters go into Victims, and TractorLoop, started at
 * initialisation, keeps pulling them horizontally toward the trap's centre.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Trap_TrapDoor : CETrap
{
    public GameObject AnimatedAsset;
    public ParticleSystem Bubbles;
    public bool IsOpen;
    public bool IsOpening;
    public bool IsClosing;

    /// <summary>
    /// Transforms being pulled toward the centre. DrawIn adds each one at most once, and nothing
    /// here removes them.
    /// </summary>
    List<Transform> Victims;
    /// <summary>
    /// Set when a non-disguised player touches the closed door and cleared in TurnOff.
    /// </summary>
    bool IsTriggered;

    private IEnumerator TurnOn()
    {
        // Timing: 0.7 s before the pit starts opening, 0.5 s more before IsOpen allows melting,
        // then 4.5 s open, so about 5.7 s from trigger to close.
        yield return new WaitForSeconds(0.7f);

        Bubbles.gameObject.SetActive(true);
        StartCoroutine("OpenPitTexture");

        if (sActivate != null && CritterEscape.GameplayActive)
        {
            CritterEscape.PlaySound(sActivate, CachedTransform.position, 4);
        }

        yield return new WaitForSeconds(0.5F);

        IsOpen = true;

        yield return new WaitForSeconds(4.5F);
        
        TurnOff();
    }

    /// <summary>
    /// Colliders recorded while the door was closed are handled once it opens, so anyone already
    /// standing on it melts without touching it again. The list is then cleared.
    /// </summary>
    public override void OnEnterFrame()
    {
        if (IsOpen && ResidingColliders.Count > 0)
        {
            foreach (Collider resident in ResidingColliders)
            {
                OnTriggerCharacter(resident);
            }

            ResidingColliders.Clear();
        }
    }

    private void TurnOff()
    {
        Bubbles.gameObject.SetActive(false);
        StartCoroutine("ClosePitTexture");
        IsOpen = false;
        IsTriggered = false;
    }

    public override void OnTriggerCharacter(Collider obj)
    {
        base.OnTriggerCharacter(obj);

        if (obj == null)
        {
            return;
        }

        if (obj.gameObject == null)
        {
            return;
        }

        if (CritterEscape.GameplayActive)
        {
            if (IsOpen)
            {
                CEPlayer character = obj.gameObject.GetComponent<CEPlayer>();
                
                // Costume 5 or MightyMuckActive protects the player; HulkMode is ended before
                // melting.
                if (AffectsPlayer && character != null && !character.HasDied && !character.MightyMuckActive && Player.ActiveCostume != 5)
                {
                    if (character.HulkMode)
                    {
                        character.HulkStop();
                    }

                    character.SetMelted();
                    DrawIn(character.CachedTransform);
                    return;
                }
                else if (AffectsEnemies && character == null)
                {
                    CECharacter enemy = obj.GetComponent<CECharacter>();

                    if (enemy != null)
                    {
                        if (obj.GetComponent<NPC_RescuedCritter>() != null)
                        {
                            // Rescued critters melt only while the player could; NPC_TCB3
                            // characters and characters already dead are skipped.
                            if (Player.Object != null && !Player.Object.MightyMuckActive && Player.ActiveCostume != 5 && !enemy.HasDied)
                            {
                                enemy.Melt();
                                DrawIn(enemy.CachedTransform);
                            }
                        }
                        else if (obj.GetComponent<NPC_TCB3>() == null && !enemy.HasDied)
                        {
                            enemy.Melt();
                            DrawIn(enemy.CachedTransform);
                        }
                    }
                }
                    
            }
            else
            {
                // While closed, the door records who is standing on it so OnEnterFrame can melt
                // them once it opens.
                if (!ResidingColliders.Contains(obj))
                {
                    ResidingColliders.Add(obj);
                }

                CEPlayer tempChar = obj.gameObject.GetComponent<CEPlayer>();
                if (tempChar != null && !tempChar.DisguiseMode && !IsTriggered)
                {
                    // One sequence at a time: touches before it ends start no other.
                    IsTriggered = true;
                    StartCoroutine(TurnOn());
                }
            }
        }
    }

    public override void OnInitialized()
    {
        base.OnInitialized();
        // Offset 0 is the closed look; the pit animation moves between 0 and -0.5.
        AnimatedAsset.GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(0, 0));
        Bubbles.gameObject.SetActive(false);
        IsActive = true;

        Victims = new List<Transform>();

        // Runs for the life of the component once started.
        StartCoroutine("TractorLoop");
    }

    private IEnumerator TractorLoop()
    {
        while (true)
        {
            // With victims present it pulls on every physics step; otherwise it checks again every
            // 0.3 s.
            if (Victims.Count > 0)
            {
                TractorObjects();
                yield return new WaitForFixedUpdate();
            }
            else
            {
                yield return new WaitForSeconds(0.3F);
            }
        }
    }

    private void DrawIn(Transform theVictim)
    {
        if (!Victims.Contains(theVictim))
        {
            Victims.Add(theVictim);
        }
    }

    private void TractorObjects()
    {
        foreach (Transform victim in Victims)
        {
            if (victim != null)
            {
                TractorObject(victim);
            }
        }
    }

    private void TractorObject(Transform t)
    {
        Vector3 Direction = (CachedTransform.position - t.position).normalized;
        Direction.y = 0;

        // Speed is 4 units per second scaled by deltaTime, in the horizontal plane only.
        t.position = t.position + Direction * Time.deltaTime * 4;
    }

    /// <summary>
    /// Opening cancels a closing slide by name and continues from the current offset, so the door
    /// can reverse mid-animation.
    /// </summary>
    private IEnumerator OpenPitTexture()
    {
        if (IsClosing)
        {
            StopCoroutine("ClosePitTexture");
            IsClosing = false;
        }

        IsOpening = true;

        while (IsOpening)
        {
            float Val = AnimatedAsset.GetComponent<Renderer>().material.GetTextureOffset("_MainTex").y;

            // Steps 0.05 per frame, so from 0 it needs about ten frames to pass -0.5, then it is
            // set to exactly -0.5.
            if (Val > -0.5f)
            {
                AnimatedAsset.GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(0, Val - 0.05f));
                yield return null;
            }
            else
            {
                IsOpening = false;
                AnimatedAsset.GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(0, -0.5F));
            }
        }
    }

    private IEnumerator ClosePitTexture()
    {
        if (IsOpening)
        {
            StopCoroutine("OpenPitTexture");
            IsOpening = false;
        }

        IsClosing = true;

        while (IsClosing)
        {
            float Val = AnimatedAsset.GetComponent<Renderer>().material.GetTextureOffset("_MainTex").y;

            // Mirrors the opening slide: up 0.05 per frame until at or above 0, then set to
            // exactly 0.
            if (Val < 0f)
            {
                AnimatedAsset.GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(0, Val + 0.05f));
                yield return null;
            }
            else
            {
                IsClosing = false;
                AnimatedAsset.GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(0, 0));
            }
        }
    }
}
