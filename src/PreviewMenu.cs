/*
 * Full-screen preview card, shown once for each preview id. Show checks the request and calls the
 * handler at once when PlayerPrefs already holds the seen key for that id. Otherwise it stores the
 * data and handler in statics before instantiating the prefab. OnAwake reads that stored data to
 * fill the texts and image, pauses gameplay through CritterEscape.GameplayActive and moves the
 * borders and content offscreen. Start slides them in and sets isReady, and OnTapped starts Exit,
 * which marks the id seen, resumes gameplay and runs the handler.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;

public class PreviewMenu : BaseMenu
{
  public LocalizedText Preview_Type;
  public LocalizedText Preview_Title;
  public LocalizedText Preview_Description;
  public Text TapToContinue;
  public RawImage Preview_BG;
  public RawImage Preview_Image;
  public GameObject ContentPanel;
  public GameObject Border_Top;
  public GameObject Border_Bottom;
  private bool isReady;
  public enum PreviewTypes
  {
    Challenge,
    Enemy,
    Powerup,
    Obstacle,
    Test
  }

  static PreviewMetadata cachedData;
  static System.Action onDismissed;
  static PreviewMenu instance;

  public static void Show(PreviewTypes type, int title, int description, string image, System.Action onDismissedHandler = null)
  {
    var data = new PreviewMetadata();
    data.Description = description;
    data.Graphic = image;
    // Every preview built by this overload gets id 0, so they all share the seen key pv0.
    data.Id = 0;
    data.Name = title;
    data.Type = (int)type;
    Show(data, onDismissedHandler);
  }

  public static void Show(PreviewMetadata data, System.Action onDismissedHandler = null)
  {
    // Only one preview at a time; this call is dropped and its handler never runs. Exit clears the
    // instance before its handler runs, so a handler can show the next preview.
    if (instance != null) {
      Debug.LogFormat("Cannot display a new preview until old preview completes");
      return;
    }

    if (data == null) {
      Debug.LogFormat("Cannot display preview because data is null");
      return;
    }

    // A preview already seen still runs its handler here, so callers can continue the same way
    // whether or not the card appears.
    if (PlayerPrefs.HasKey("pv" + data.Id)) {
      if (onDismissedHandler!=null) { onDismissedHandler(); }
      return;
    }

    onDismissed = onDismissedHandler;
    cachedData = data;
    var preview = Resources.Load<GameObject>("UI/PreviewMenu");
    GameObject.Instantiate(preview);
  }

  protected override void OnAwake()
  {
    instance = this;
    CritterEscape.GameplayActive = false;

    // A Type outside the enum leaves the source at 0.
    int typeSource = 0;
    switch (cachedData.Type) {
      case (int)PreviewTypes.Challenge:
        typeSource = 166;
        break;
      case (int)PreviewTypes.Enemy:
        typeSource = 167;
        break;
      case (int)PreviewTypes.Powerup:
        typeSource = 168;
        break;
      case (int)PreviewTypes.Obstacle:
        typeSource = 169;
        break;
      case (int)PreviewTypes.Test:
        typeSource = 170;
        break;
    }

    Preview_Type.SetSource(typeSource);
    Preview_Title.SetSource(cachedData.Name);
    Preview_Description.SetSource(cachedData.Description);
    // Graphic names a texture under Images in Resources, and SetNativeSize then sizes the image to
    // the loaded texture.
    Preview_Image.texture = Resources.Load<Texture2D>(string.Format("Images/{0}", cachedData.Graphic));
    Preview_Image.SetNativeSize();

    // These offsets are undone exactly by the 300 and 1400 unit moves in Start, which tween
    // relative to where the parts sit now.
    Border_Top.transform.localPosition += (Vector3.up * 300.0f);
    Border_Bottom.transform.localPosition -= (Vector3.up * 300.0f);
    ContentPanel.transform.localPosition += (Vector3.right * 1400.0f);

    Preview_BG.SetAlpha(0.0f);
    Preview_Type.text.SetAlpha(0.0f, true);
    TapToContinue.SetAlpha(0.0f);
  }

  IEnumerator Start()
  {
    LeanTween.alpha(Preview_BG.gameObject, 0.5f, 0.25f).setEase(LeanTweenType.easeOutQuad);
  LeanTween.moveLocalY(Border_Top.gameObject, Border_Top.transform.localPosition.y - 300.0f, 0.25f).setEase(LeanTweenType.easeOutQuad);
  LeanTween.moveLocalY(Border_Bottom.gameObject, Border_Bottom.transform.localPosition.y + 300.0f, 0.25f).setEase(LeanTweenType.easeOutQuad);
    yield return new WaitForSeconds(0.25f);

    LeanTween.moveLocalX(ContentPanel.gameObject, ContentPanel.transform.localPosition.x - 1400.0f, 1.0f).setEase(LeanTweenType.easeOutElastic);
    LeanTween.scale(Preview_Type.gameObject, Vector3.one, 0.5f).setFrom(Vector3.one * 3.0f).setEase(LeanTweenType.easeOutBounce);
    // The type label is faded through a value tween that sets its text alpha from 0 to 1 over 0.25
    // s.
    LeanTween.value(Preview_Type.gameObject, (v) => { Preview_Type.text.SetAlpha(v, true); }, 0.0f, 1.0f, 0.25f);
    // 1.5 s covers the 1.0 s content slide, with a pause before the tap prompt appears.
    yield return new WaitForSeconds(1.5f);

    LeanTween.punchScale(TapToContinue.gameObject, 1.0f, 0.5f);
    LeanTween.alpha(TapToContinue.gameObject, 1.0f, 0.25f);
    yield return new WaitForSeconds(0.5f);

    isReady = true;
  }

  IEnumerator Exit()
  {
    LeanTween.alpha(Preview_BG.gameObject, 0.0f, 0.25f).setEase(LeanTweenType.easeInQuad);
    LeanTween.moveLocalY(Preview_Type.gameObject, Preview_Type.transform.localPosition.y + 300.0f, 0.25f).setEase(LeanTweenType.easeInBack);
    LeanTween.moveLocalY(Border_Top.gameObject, Border_Top.transform.localPosition.y + 300.0f, 0.25f).setEase(LeanTweenType.easeInQuad);
    LeanTween.moveLocalY(Border_Bottom.gameObject, Border_Bottom.transform.localPosition.y - 300.0f, 0.25f).setEase(LeanTweenType.easeInQuad);
    LeanTween.moveLocalY(TapToContinue.gameObject, TapToContinue.transform.localPosition.y - 300.0f, 0.25f).setEase(LeanTweenType.easeInBack);

    // The content moves left another 1400 units, so it leaves on the side opposite to where it
    // entered.
    LeanTween.moveLocalX(ContentPanel.gameObject, ContentPanel.transform.localPosition.x - 1400.0f, 0.5f).setEase(LeanTweenType.easeInBack);
    yield return new WaitForSeconds(0.5f);

    // The seen flag is written only once the exit finishes, so a preview left before dismissal is
    // shown again next time.
    PlayerPrefs.SetInt("pv" + cachedData.Id, 1);
    instance = null;
    CritterEscape.GameplayActive = true;
    if (onDismissed!=null) { onDismissed(); }
    Destroy(gameObject);
  }

  public void OnTapped() {
    if (!isReady) { return; }
    isReady = false;
    StartCoroutine(Exit());
  }
}
