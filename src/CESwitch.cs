/*
 * While IsActive, a collider whose object has a CEPlayer component activates this switch, passing
 * that object as the source; the overrides below only call their base versions.
 */
using UnityEngine;
public class CESwitch : REDirector
{
	// if triggered by a passing player, activate
	private void OnTriggerEnter(Collider obj)
	{
		if (IsActive)
		{
			if (obj.gameObject.GetComponent<CEPlayer>() != null)
			{
				Activate(obj.gameObject);
			}
		}
	}

	public override void OnActivate(GameObject source) 
	{
		base.OnActivate(source);
	}
	
	public override void OnInitialized()
	{
		base.OnInitialized();
	}
	
	public override void OnDestroyed()
	{
		base.OnDestroyed();
	}
	
	public override void OnEnterFrame()
	{
		base.OnEnterFrame();
	}
}
