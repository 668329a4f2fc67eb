/*
 * Drives the critter on the result screen. PlayIntro picks a score animation from the level
 * outcome, and a coroutine then settles the critter into a matching idle loop. The three exit
 * methods each cross-fade to a farewell animation and play its sound. Between intro and exit,
 * Update turns horizontal touch movement into a decaying momentum value that triggers a spin, then
 * an annoyed clip, then a return to the idle. The isEntering, isExiting and isSpinning flags gate
 * these phases. CurrentIdle, which a spin returns to, is set by the intro before spinning can
 * start.
 */
using System.Collections;
using Norvelia.Core.Client.Utilities;
using UnityEngine;

public class TallyIntro : MonoBehaviour
{
    public GameObject Critter;
    public GameObject Helmet;
    public Renderer CritterRenderer;

    public AudioSource Source;
    public AudioClip LevelComplete;
    public AudioClip ThreeStarsChime;
    public AudioClip LevelSelect;
    public AudioClip RetryLevel;
    public AudioClip NextLevel;

    public Transform ModelContainer;
    /// <summary>
    /// LastPosition holds the pointer x of the previous frame, with 0 meaning no sample yet.
    /// Acceleration is the signed swipe momentum built from per-frame x deltas.
    /// </summary>
    private float LastPosition, Acceleration;
    /// <summary>
    /// isEntering blocks spinning until the intro routine ends. isExiting is set by every exit
    /// method and never cleared in this class, so spinning stays off after any exit.
    /// </summary>
    private bool isEntering, isExiting, isSpinning;

    /// <summary>
    /// Idle animation a spin returns to; only PlayIntro_routine sets it.
    /// </summary>
    private string CurrentIdle;

    private void Start()
    {
    }

    private void Update()
    {
        // No swipe input is read during the intro or after an exit has begun, so a spin can't
        // interrupt those animations.
        if (isEntering || isExiting)
        {
            return;
        }

        SpinCritter();
    }

    public void PlayIntro()
    {
        isEntering = true;

        SetCostume(Player.ActiveCostume);

        // Always 1 to 3: one star counts unconditionally, with one more each for the challenge and
        // the crystal.
        int stars = (CritterEscape.ChallengeCompleted ? 1 : 0) +
                    (CritterEscape.FoundCrystal ? 1 : 0) +
                    1;
        // Integer Random.Range excludes its upper bound, so the variant is 1, 2 or 3. For example,
        // stars 2 and a roll of 3 give Score_Good_3.
        string animation = "Score_" + (stars == 3 ? "Awesome" : (stars == 2 ? "Good" : "Bad")) + "_" + Random.Range(1, 4);

        Critter.GetComponent<Animation>().Play(animation);

        Source.clip = LevelComplete;
        Source.Play();

        // The routine plays another clip of the same tier with a fresh random variant, and later
        // clears isEntering.
        StartCoroutine(PlayIntro_routine(stars));
    }

    public void PlayReload()
    {
        isExiting = true;

        Critter.GetComponent<Animation>().CrossFade("retry", 0.5f);

        Source.clip = RetryLevel;
        Source.Play();
    }
    public void PlayNext()
    {
        // Unlike the other exit methods, this stops running coroutines, which cancels a pending
        // intro or annoyed-idle step so it can't cross-fade over the continue animation.
        StopAllCoroutines();
        isExiting = true;

        Critter.GetComponent<Animation>().CrossFade("continue", 0.30f);

        Source.clip = NextLevel;
        Source.Play();
    }

    public void PlayMain()
    {
        isExiting = true;

        Critter.GetComponent<Animation>().CrossFade("wave", 0.5f);

        Source.clip = LevelSelect;
        Source.Play();
    }

    public void SpinCritter()
    {
        float delta = 0.0f;
        // A stored x of exactly 0 counts as no previous sample, so the first frame gives a delta
        // of 0.
        if (LastPosition != 0f)
        {
            delta = Input.mousePosition.x - LastPosition;
        }

        LastPosition = Input.mousePosition.x;

        // Momentum only takes input while the first touch is moving; other pointer movement
        // updates LastPosition but adds nothing.
        if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Moved)
        {
            // Swipes in the same direction accumulate, while a reversal, or a start from zero,
            // replaces the momentum with the new delta.
            if ((delta > 0f && Acceleration > 0f) || (delta < 0f && Acceleration < 0f))
            {
                Acceleration += delta;
            }
            else
            {
                Acceleration = delta;
            }
        }

        if (Acceleration != 0f)
        {
            // Decays by 5% every frame, whether or not a touch moved. For example, deltas of 20
            // then 15 give 20×0.95 = 19, then (19+15)×0.95 = 32.3, which passes 30 and spins
            // right.
            Acceleration *= 0.95f;

            // A threshold fires on every frame the momentum stays past it; the isSpinning guard in
            // SpinRight and SpinLeft keeps those repeats from restarting the clip.
            if (Acceleration >= 30f)
            {
                SpinRight();
            }

            if (Acceleration <= -30f)
            {
                SpinLeft();
            }
        }
    }

    public void SpinRight()
    {
        if (isSpinning)
        {
            return;
        }

        Critter.GetComponent<Animation>().CrossFade("spin_right", 0.1f);

        StartCoroutine(PlayAnnoyedIdle());
    }

    public void SpinLeft()
    {
        if (isSpinning)
        {
            return;
        }

        Critter.GetComponent<Animation>().CrossFade("spin_left", 0.1f);

        StartCoroutine(PlayAnnoyedIdle());
    }

    /// <summary>
    /// Each branch plays a score clip, waits a fixed time, then cross-fades to its tier's idle; any
    /// count other than 3 or 2 takes the Bad branch.
    /// </summary>
    private IEnumerator PlayIntro_routine(int stars)
    {
        switch (stars)
        {
            case 3:
                Critter.GetComponent<Animation>().Play("Score_Awesome_" + Random.Range(1, 4));
                yield return new WaitForSeconds(2f);

                Source.clip = ThreeStarsChime;
                Source.Play();

                CurrentIdle = "idle_awesome_1";
                Critter.GetComponent<Animation>().CrossFade(CurrentIdle, 0.2f);

                break;
            case 2:
                int variant = Random.Range(1, 4);
                Critter.GetComponent<Animation>().Play("Score_Good_" + variant);
                // Good variant 2 waits 3 seconds instead of 2.
                yield return new WaitForSeconds(variant == 2 ? 3f : 2f);

                CurrentIdle = "idle_good_1";
                Critter.GetComponent<Animation>().CrossFade(CurrentIdle, 0.2f);

                break;
            default:
                Critter.GetComponent<Animation>().Play("Score_Bad_" + Random.Range(1, 4));
                yield return new WaitForSeconds(3f);

                CurrentIdle = "idle_bad_1";
                Critter.GetComponent<Animation>().CrossFade(CurrentIdle, 0.2f);

                break;
        }

        // Reached only if the routine isn't stopped; PlayNext can leave isEntering true, which has
        // no effect because isExiting is then set as well.
        isEntering = false;
    }

    /// <summary>
    /// Holds isSpinning for the whole sequence: 1 s for the spin clip, then 2 s of the annoyed clip
    /// before returning to CurrentIdle.
    /// </summary>
    private IEnumerator PlayAnnoyedIdle()
    {
        isSpinning = true;

        yield return new WaitForSeconds(1f);

        // If an exit began during the spin, the exit animation is left alone and isSpinning stays
        // true, so no later spin can start.
        if (!isExiting)
        {
            Critter.GetComponent<Animation>().CrossFade("annoyed", 1f);

            yield return new WaitForSeconds(2f);

            Critter.GetComponent<Animation>().CrossFade(CurrentIdle, 0.3f);

            isSpinning = false;
        }
    }

    /// <summary>
    /// Only ids 5 and 9 replace the body material; any other id keeps the current one.
    /// </summary>
    public void SetCostume(int id)
    {
        switch(id)
        {
            case 5:
                CritterRenderer.material = Resources.Load("Costumes/Materials/tally_5_critter") as Material;
                break;
            case 9:
                CritterRenderer.material = Resources.Load("Costumes/Materials/tally_9") as Material;
                break;
        }

        // For every id the helmet prefab is loaded by that id. The new instance takes the old
        // helmet's pose, parent and name before the old one is destroyed and the field is
        // repointed.
        if (Helmet != null)
        {
            GameObject newHelmet = Instantiate(Resources.Load<GameObject>(string.Format("Costumes/Prefabs/tally_{0}", id)));

            if (newHelmet != null)
            {
                newHelmet.transform.position = Helmet.transform.position;
                newHelmet.transform.rotation = Helmet.transform.rotation;
                // Transform.parent keeps the world pose when reparenting, so the position and
                // rotation copied above still hold.
                newHelmet.transform.parent = Helmet.transform.parent;
                newHelmet.name = Helmet.name;

                Destroy(Helmet.gameObject);

                Helmet = newHelmet;
            }
        }
    }
}
