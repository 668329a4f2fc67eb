/*
 * Shows a critter model that plays one of three random score animations on start, then loops an
 * idle and accepts spin and wave requests. IsReady gates every request: each request clears it,
 * and only Start and the spin coroutine set it again. SetCostume swaps the body material and
 * replaces the helmet object with a prefab for the chosen id.
 */
using UnityEngine;
using System.Collections;

public class CostumeCritter : MonoBehaviour
{
	public GameObject Critter;
	public GameObject Helmet;

	public Renderer CritterRenderer;
	public Transform ModelContainer;

	public bool IsReady;

	string CurrentIdle;

	Material originalMat;

	void Awake()
	{
		// SetCostume's default case assigns this material, so it must be loaded before SetCostume
		// is first called.
		originalMat = Resources.Load<Material>("Costumes/Materials/tally_0_critter");
	}

	IEnumerator Start()
	{
		SetCostume(Player.ActiveCostume);

		// The integer overload excludes the upper bound, so variant is 1, 2 or 3.
		var variant = Random.Range(1, 4);

		Critter.GetComponent<Animation>().Play("Score_Good_{0}".Fmt(variant));
		
		// Variant 2 gets 3 seconds and the others 2, before the idle takes over.
		yield return new WaitForSeconds(variant == 2 ? 3f : 2f);

		CurrentIdle = "idle_good_1";

		Critter.GetComponent<Animation>().CrossFade(CurrentIdle, 0.2f);

		IsReady = true;


	}

	public void PlayMain()
	{
		if (!IsReady)
			return;

		// Nothing shown sets IsReady back after the wave.
		IsReady = false;

		Critter.GetComponent<Animation>().CrossFade("wave", 0.5f);
	}

	public void SpinRight()
	{
		if (!IsReady)
			return;

		IsReady = false;

		Critter.GetComponent<Animation>().CrossFade("spin_right", 0.1f);

		// The spin is cut into the idle after one second, and input opens again then.
		StartCoroutine(PlayAnnoyedIdle());
	}

	public void SpinLeft()
	{
		if (!IsReady)
			return;

		IsReady = false;

		Critter.GetComponent<Animation>().CrossFade("spin_left", 0.1f);

		StartCoroutine(PlayAnnoyedIdle());
	}

	IEnumerator PlayAnnoyedIdle()
	{
		yield return new WaitForSeconds(1f);

		Critter.GetComponent<Animation>().CrossFade(CurrentIdle, 0.3f);

		IsReady = true;
	}

	public void SetCostume(int id)
	{
		switch(id)
		{
			case 5:
				CritterRenderer.material = Resources.Load<Material>("Costumes/Materials/tally_5_critter");
				break;
			case 9:
				CritterRenderer.material = Resources.Load<Material>("Costumes/Materials/tally_9");
				break;
			default:
				CritterRenderer.material = originalMat;
				break;
		}

		if (Helmet != null)
		{
			// Spawn new helmet
			var instance = Instantiate(Resources.Load<GameObject>("Costumes/Prefabs/tally_{0}".Fmt(id)));
			if (instance != null)
			{
				instance.transform.position = Helmet.transform.position;
				instance.transform.rotation = Helmet.transform.rotation;
				instance.transform.parent = Helmet.transform.parent;
				instance.name = Helmet.name;

				// Destroy old helmet
				Destroy(Helmet.gameObject);
				Helmet = instance;
			}
		}
	}
}
