/*
 * Drives the costume selection screen. It builds one list entry per costume from a hidden template
 * and shows details for the chosen costume. After a two-second delay it slides the panels in. Taps
 * are accepted only when both this menu's isReady and the critter's IsReady are set. Picking an
 * entry refreshes the details, spins the critter, swaps its costume partway through the spin, and
 * reopens input after a delay. Equip saves the choice and moves the equipped marker to the last
 * picked entry.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Norvelia.Core.Client.Utilities;

public class CostumeMenu : BaseMenu
{
	public CostumeCritter Critter;

	public RectTransform
		Panel_Background,
		Panel_Critter,
		Panel_Info;

	public GameObject
		Panel_Locked,
		Panel_Unlocked,
		Panel_Unlocked_Equip,
		Panel_Unlocked_Equipped,
		Template_Costume,
		Icon_Music,
		Icon_Power;

	public Slider Slider_UnlockProgress;
	public LocalizedText
		Text_Name,
		Text_Description,
		Text_BonusDescription,
		Text_UnlockDescription;

	public UnityEngine.UI.Text Text_UnlockProgress;

	public AudioSource Click;

	GameObject equipped;
	GameObject selected;
	
	int currentCostume;

	bool isReady;
	
	// Called very first and only once
	protected override void OnAwake()
	{
		Template_Costume.SetActive(false);
		// The info panel starts 1600 units off to the right. Start moves it back by the same
		// amount, while the other two panels move 500 units left.
		Panel_Info.localPosition += Vector3.right * 1600f;

		foreach (var id in CritterEscape.Costumes.Keys)
			AddCostume(id);

		// Default
		Debug.LogFormat("Default costume: [{0}]", Player.ActiveCostume);
		currentCostume = Player.ActiveCostume;
		Critter.SetCostume(currentCostume);

		UpdateInfo();

		// Show KDS banner
		try
		{
			// A non-zero result from this static Java call is the condition for showing the
			// banner. Any exception is swallowed, so the menu keeps working when these classes are
			// absent.
			var ret = new AndroidJavaClass("com.jym.zjgs.mi.a").CallStatic<int>("b");
			if (ret != 0) new AndroidJavaClass("edu.Ka").CallStatic("showKds", "banner", 6);
		}
		catch { }
	}

	// Use this for initialization
	IEnumerator Start()
	{
		yield return new WaitForSeconds(2f);

		LeanTween.moveLocalX(Panel_Background.gameObject, Panel_Background.localPosition.x - 500f, 1f).setEase(LeanTweenType.easeOutBack);
		LeanTween.moveLocalX(Panel_Critter.gameObject, Panel_Critter.localPosition.x - 500f, 1f).setEase(LeanTweenType.easeOutBack);
		LeanTween.moveLocalX(Panel_Info.gameObject, Panel_Info.localPosition.x - 1600f, 1f).setEase(LeanTweenType.easeOutBack);

		yield return new WaitForSeconds(1f);

		isReady = true;
	}

	void AddCostume(int id)
	{
		var instance = Instantiate(Template_Costume);
		instance.SetActive(true);

		var tform = instance.transform;
		tform.SetParent(Template_Costume.transform.parent);

		tform.localPosition = Vector3.zero;
		tform.localRotation = Quaternion.identity;
		tform.localScale = Vector3.one;

		var img = instance.GetComponentsInChildren<RawImage>().FirstOrDefault(i => i.name == "Image");
		img.texture = Resources.Load<Texture2D>("Costumes/Images/critter_{0}".Fmt(id));
		img.SetNativeSize();

		// The Locked overlay is shown only for costumes the player does not own.
		instance.GetComponentsInChildren<Transform>().FirstOrDefault(i => i.name == "Locked").gameObject.SetActive(!Player.HasCostume(id));

		// The id stored here is read back by GetId when the entry is tapped.
		instance.SetId(id);

		if (id == Player.ActiveCostume)
		{
			// Passing true includes inactive children, so the hidden marker can be found and then
			// shown.
			equipped = instance.GetComponentsInChildren<Transform>(true).FirstOrDefault(i => i.name == "Equipped").gameObject;
			equipped.SetActive(true);
		}
	}

	void UpdateInfo()
	{
		var info = CritterEscape.Costumes[currentCostume];

		Text_Name.SetSource(info.Name);
		Text_Description.SetSource(info.Description);

		Icon_Music.SetActive(info.BonusType == (int)CostumeBonusTypes.Music);
		Icon_Power.SetActive(info.BonusType == (int)CostumeBonusTypes.Power);

		// Bonus types other than Music and Power leave the bonus text as it was last set.
		switch((CostumeBonusTypes)info.BonusType)
		{
			case CostumeBonusTypes.Music: Text_BonusDescription.SetSource(183); break;
			case CostumeBonusTypes.Power: Text_BonusDescription.SetSource(184); break;
		}

		if (Player.HasCostume(currentCostume))
		{
			Panel_Locked.SetActive(false);
			Panel_Unlocked.SetActive(true);

			if (Player.ActiveCostume == currentCostume)
			{
				Panel_Unlocked_Equip.SetActive(false);
				Panel_Unlocked_Equipped.SetActive(true);
			}
			else
			{
				Panel_Unlocked_Equip.SetActive(true);
				Panel_Unlocked_Equipped.SetActive(false);
			}
		}
		else
		{
			Panel_Locked.SetActive(true);
			Panel_Unlocked.SetActive(false);

			Text_UnlockDescription.SetSource(info.UnlockDescription);
			Text_UnlockProgress.text = "{0} / {1}".Fmt(Player.CostumeUnlockProgress(currentCostume), info.UnlockRequirement);
			// The float casts avoid integer division. For example, progress 3 with requirement 10
			// gives 0.3, not 0.
			Slider_UnlockProgress.value = (float)Player.CostumeUnlockProgress(currentCostume) / (float)info.UnlockRequirement;
		}
	}

	public void OnButtonTapped_Back()
	{
		if (!isReady) return;
		if (!Critter.IsReady) return;

		// Clearing the flag blocks repeat taps. The scene loads one second after the wave starts.
		isReady = false;

		Critter.PlayMain();

		ThreadedDelegate.ExecuteDelayed(1f, () =>
		{
			CritterEscape.SetThemeToMain();

			SceneManager.LoadScene("UI_Main");
		});
	}

	public void OnButtonTapped_Equip()
	{
		Player.ActiveCostume = currentCostume;
		Player.Save();

		Panel_Unlocked_Equip.SetActive(false);
		Panel_Unlocked_Equipped.SetActive(true);

		Click.Play();

		if (equipped != null) equipped.SetActive(false);
		// selected is the marker recorded by the last costume tap. It is null until an entry has
		// been picked.
		equipped = selected;
		equipped.SetActive(true);
	}

	public void OnButtonTapped_Costume(GameObject costumeEntry)
	{
		if (!isReady) return;
		if (!Critter.IsReady) return;

		// Tapping the costume already shown does nothing.
		if (currentCostume == costumeEntry.GetId())
			return;

		// Show KDS interstitial
		new AndroidJavaClass("edu.Ka").CallStatic("showKds", "interstitial", 8);

		currentCostume = costumeEntry.GetId();

		UpdateInfo();

		isReady = false;
		Critter.SpinLeft();

		// The costume swap lands a quarter second into the spin. Input reopens at 1.3 seconds,
		// after the critter's own one-second reset.
		ThreadedDelegate.ExecuteDelayed(0.25f, () =>
		{
			Critter.SetCostume(currentCostume);
		});

		ThreadedDelegate.ExecuteDelayed(1.3f, () =>
		{
			isReady = true;
		});

		// The marker is recorded so that a later Equip can show it.
		selected = costumeEntry.GetComponentsInChildren<Transform>(true).FirstOrDefault(i => i.name == "Equipped").gameObject;
	}
}
