/*
 * Settings modal, loaded from resources by the static Show. Show stores a dismissal callback and
 * instantiates the prefab only when no instance exists. Awake sets the control-scheme, music and
 * sound markers from Player and builds one language entry for each known language. Start plays the
 * intro and sets isReady, which ClosePressed needs before it will start the outro. The outro runs
 * the callback, clears it and destroys the modal.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Norvelia.Core.Shared.Models.Client;
using Norvelia.Core.Shared.Models;
using Norvelia;

public class Modal_Settings : MonoBehaviour {

  public static Modal_Settings instance;
  public GameObject Panel_Modal;
  public GameObject Panel_SelectLanguage;
  public GameObject Template_Language;
  public Text Text_CurrentLanguage;
  public Image DPad_Selected;
  public Image Path_Selected;
  public Image Music_Disabled;
  public Image Sound_Disabled;
  public Image Modal;
  public AudioSource MenuWhoosh;
  public Transform Container;
  private bool isReady;
  private static System.Action onDismissed;

  /// <summary>
  /// If a modal is already open, only the stored handler is replaced, and that open modal runs the
  /// newest handler when it closes.
  /// </summary>
  public static void Show(System.Action onDismissedHandler = null)
  {
    onDismissed = onDismissedHandler;
    if (Modal_Settings.instance == null) {
      Object.Instantiate(Resources.Load("UI/Modal_Settings", typeof(GameObject)));
    }
  }

  void Awake()
  {
    instance = this;
    Modal.color = new Color(0,0,0,0);
    Container.localScale = Vector3.zero;

    // Any control scheme ordered after PathDrawing in the enum lights the D-pad marker, so at most
    // one of the two markers is on.
    DPad_Selected.enabled = Player.ControlScheme > CritterEscape.ControlSchemes.PathDrawing;
    Path_Selected.enabled = Player.ControlScheme == CritterEscape.ControlSchemes.PathDrawing;

    Music_Disabled.enabled = !Player.MusicEnabled;
    Sound_Disabled.enabled = Player.Muted;

    // Entries are cloned from Template_Language before the template is hidden below, and each
    // clone is activated explicitly, so hiding the template leaves them visible.
    foreach (LanguageModel model in Localization.LanguageInfo.Values) { AddLanguage(model); }

    Panel_Modal.SetActive(false);
    Panel_SelectLanguage.SetActive(false);
    Template_Language.SetActive(false);
  }

  IEnumerator Start()
  {
    if (MenuWhoosh) { MenuWhoosh.Play(); }
    // Estimated time keeps these tweens running while the game's time scale is paused, and the
    // waits below count real time for the same reason.
    LeanTween.alpha(Modal.gameObject, 0.7f, 0.3f).setUseEstimatedTime(true);
    LeanTween.scale(Container.gameObject, Vector3.one, 1.0f).setEase(LeanTweenType.easeOutElastic).setUseEstimatedTime(true).setDelay(0.1f);
    // Until this wait ends, ClosePressed ignores taps, so the outro cannot start during the intro.
    yield return new WaitForSecondsRealtime(1.0f);
    isReady = true;
  }

  void AddLanguage(LanguageModel model)
  {
    GameObject templateObject = GameObject.Instantiate(Template_Language);
    templateObject.SetActive(true);
    var entryTransform = templateObject.transform;
    entryTransform.SetParent( Template_Language.transform.parent );
    entryTransform.localPosition = Template_Language.transform.localPosition;
    entryTransform.localScale = Vector3.one;
    entryTransform.localRotation = Quaternion.identity;
    // The language id is stored on the entry so LanguageSelected can read it back from the tapped
    // object.
    templateObject.SetId(model.Id);
    templateObject.GetComponentInChildren<Text>().text = model.LocalizedName;
    if (model.Id == (int)Localization.CurrentLanguage) { Text_CurrentLanguage.text = model.LocalizedName; }
  }

  public void ClosePressed()
  {
    if (!isReady) { return; }
    StartCoroutine(Outro_Sequence());
  }

  public void ChangeLanguagePressed()
  {
    Panel_SelectLanguage.SetActive(true);
  }

  public void LanguageSelected(GameObject languageEntry)
  {
    Panel_SelectLanguage.SetActive(false);
    int langId = languageEntry.GetId();
    // Picking the language already saved under the lang key only closes the list, with no reload.
    if (PlayerPrefs.GetInt("lang", 0) == langId) { return; }

    Panel_Modal.SetActive(true);
    // Panel_Modal stays up until the callback fires. On failure, neither the saved key nor the
    // label changes, so the previous language still shows.
    Localization.SetLanguage((Languages)langId, (bool success) => {
      if (success) {
        PlayerPrefs.SetInt("lang", langId);
        Text_CurrentLanguage.text = Localization.LanguageInfo[(Languages)langId].LocalizedName;
      }
      Panel_Modal.SetActive(false);
    });
  }

  IEnumerator Outro_Sequence()
  {
    // Clearing isReady first makes repeated close taps unable to start a second outro.
    isReady = false;
    if (MenuWhoosh) { MenuWhoosh.Play(); }
    LeanTween.alpha(Modal.gameObject, 0.0f, 0.5f).setUseEstimatedTime(true).setDelay(0.1f);
    LeanTween.scale(Container.gameObject, Vector3.zero, 0.3f).setEase(LeanTweenType.easeInBack).setUseEstimatedTime(true);
    // 0.8 s of real time outlasts both tweens: the fade ends at 0.1 + 0.5 = 0.6 s and the scale at
    // 0.3 s.
    yield return new WaitForSecondsRealtime(0.8f);
    if (onDismissed!=null) { onDismissed(); }
    onDismissed = null;
    Destroy(gameObject);
  }

  public void OnButtonTapped_DPad()
  {
    Player.ControlScheme = CritterEscape.ControlSchemes.DPad;
    Player.Save();

    DPad_Selected.enabled = true;
    Path_Selected.enabled = false;
  }

  public void OnButtonTapped_Path()
  {
    Player.ControlScheme = CritterEscape.ControlSchemes.PathDrawing;
    Player.Save();

    DPad_Selected.enabled = false;
    Path_Selected.enabled = true;
  }

  public void OnButtonTapped_Sound()
  {
    CritterEscape.ToggleSound();
    // The marker is read again from Player after the toggle rather than inverted here, so it
    // follows whatever state ToggleSound leaves.
    Sound_Disabled.enabled = Player.Muted;
  }

  public void OnButtonTapped_Music()
  {
    CritterEscape.ToggleMusic();
    Music_Disabled.enabled = !Player.MusicEnabled;
  }
}
