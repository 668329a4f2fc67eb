/*
 * Loops an idle intro forever: every 8.5 seconds it plays one randomly picked critter animation,
 * then the guard animation 3.5 seconds later.
 */
using UnityEngine;
using System.Collections;
using Critters.Gameplay;

public class MainIntroTransition : MonoBehaviour {

	public GameObject	Critter1;
	public GameObject	Critter2;
	public GameObject	Guard;

	private IEnumerator Start () {

		while( true )
		{
			// The upper bound is exclusive, so this yields 0 or 1, and each critter gets about
			// half the plays.
			int critter = Random.Range(0, 2);

			if( critter == 1 )
				Critter1.GetComponent<Animation>().Play();
			else
				Critter2.GetComponent<Animation>().Play();

			yield return new WaitForSeconds(3.5f);

			Guard.GetComponent<Animation>().Play();
			
			yield return new WaitForSeconds(5f);
		}
	}
}
