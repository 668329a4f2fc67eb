/*
 * Support-request modal, opened through the static Show, which keeps a dismissal callback and
 * instantiates the prefab only if none is open. Awake clones one dropdown entry for each
 * ReportType value and collapses the panels vertically, and Start unfolds the form and sets
 * isReady. isReady gates both close and submit. Submitting collapses the form, shows an interim
 * submitted panel, then passes type, text and email to Norvelia.Reports.Submit. Closing stays
 * blocked until OnReportSubmitted shows the outcome and sets isReady again.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Norvelia.Core.Shared.Models;

public class Modal_Support : MonoBehaviour {

  public static Modal_Support instance;
  public Transform CloseButton;
  public Transform RequestForm;
  public Transform RequestSubmitted;
  public GameObject DropdownOptions;
  public GameObject Template_SupportType;
  public InputField RequestEmail;
  public InputField RequestContent;
  public Text SelectedType;
  public Text SubmittedText;
  public Text SubmittedSubtext;
  private bool isReady;
  private static System.Action onDismissed;
  private ReportType selectedReportType = ReportType.GameIssue_Other;

  public static void Show(System.Action onDismissedHandler = null)
  {
    onDismissed = onDismissedHandler;
    if (Modal_Support.instance == null) {
      Object.Instantiate(Resources.Load("UI/Modal_Support", typeof(GameObject)));
    }
  }

  void Awake()
  {
    instance = this;
    Template_SupportType.SetActive(false);
    DropdownOptions.SetActive(false);

    CloseButton.localScale = Vector3.zero;
    // A Y scale of zero hides the panels but keeps their width, so the tweens to Vector3.one
    // unfold them vertically.
    RequestForm.localScale = new Vector3(1.0f, 0.0f, 1.0f);
    RequestSubmitted.localScale = new Vector3(1.0f, 0.0f, 1.0f);

    // Every value of the enum gets an entry, so the dropdown rows follow the ReportType values.
    foreach (ReportType type in System.Enum.GetValues(typeof(ReportType))) {
      AddSupportType(type);
    }

    SelectedType.text = GetLocalizedReportTypeString(selectedReportType);
    RequestForm.gameObject.SetActive(true);
    RequestSubmitted.gameObject.SetActive(false);
  }

  IEnumerator Start()
  {
    yield return null;

    LeanTween.scale(CloseButton.gameObject, Vector3.one, 0.25f).setEase(LeanTweenType.easeOutBack);
    LeanTween.scale(RequestForm.gameObject, Vector3.one, 0.15f).setEase(LeanTweenType.easeOutQuad);
    // WaitForSeconds follows the game's time scale, unlike the real-time waits in the settings
    // modal, so this intro completes only while game time is running.
    yield return new WaitForSeconds(0.15f);

    isReady = true;
  }

  string GetLocalizedReportTypeString(ReportType type)
  {
    // Any value without its own case falls through to the same string as
    // EasyQuestion_GeneralUsage.
    switch (type) {
      case ReportType.Bug_NeedsRestart:
        return Norvelia.Localization.Utils.GetString(220);
      case ReportType.GameIssue_WrongOrMissingLanguage:
        return Norvelia.Localization.Utils.GetString(221);
      case ReportType.GameIssue_Other:
        return Norvelia.Localization.Utils.GetString(222);
      case ReportType.HardQuestion_WinLossNotGivenPoints:
        return Norvelia.Localization.Utils.GetString(223);
      case ReportType.HardQuestion_WinLossGivenWrongPoints:
        return Norvelia.Localization.Utils.GetString(224);
      case ReportType.EasyQuestion_GeneralUsage:
      default:
        return Norvelia.Localization.Utils.GetString(225);
    }
  }

  void AddSupportType(ReportType type)
  {
    GameObject templateObject = GameObject.Instantiate(Template_SupportType);
    templateObject.SetActive(true);
    Transform trans = templateObject.transform;
    trans.SetParent( Template_SupportType.transform.parent );
    trans.localPosition = Template_SupportType.transform.localPosition;
    trans.localScale = Vector3.one;
    trans.localRotation = Quaternion.identity;
    // The enum's integer value is stored on the entry, and ReportTypeSelected casts it back to
    // pick the type.
    templateObject.SetId( (int)type );
    templateObject.GetComponentInChildren<Text>().text = GetLocalizedReportTypeString(type);
  }

  public void ChangeReportTypePressed()
  {
    DropdownOptions.SetActive(true);
  }

  public void ReportTypeSelected(GameObject typeEntry)
  {
    selectedReportType = (ReportType)typeEntry.GetId();
    SelectedType.text = GetLocalizedReportTypeString(selectedReportType);
    DropdownOptions.SetActive(false);
  }

  public void ClosedPressed()
  {
    if (!isReady) { return; }
    isReady = false;
    StartCoroutine(Exit_Routine());
  }

  public void SubmitPressed()
  {
    if (!isReady) { return; }
    // Requests whose text is empty or a single character are ignored and leave the modal ready.
    if (RequestContent.text.Length <= 1) { return; }
    // isReady stays false from here until OnReportSubmitted runs, so the modal cannot be closed
    // while the report is being sent.
    isReady = false;
    StartCoroutine(Submit_Routine());
  }

  IEnumerator Submit_Routine()
  {
  LeanTween.scale(RequestForm.gameObject, new Vector3(1.0f, 0.0f, 1.0f), 0.15f).setEase(LeanTweenType.easeOutQuad);
    yield return new WaitForSeconds(0.15f);
    RequestForm.gameObject.SetActive(false);
    RequestSubmitted.gameObject.SetActive(true);
    SubmittedText.text = Norvelia.Localization.Utils.GetString(226);
    SubmittedSubtext.text = Norvelia.Localization.Utils.GetString(227);
    LeanTween.scale(RequestSubmitted.gameObject, Vector3.one, 0.15f).setEase(LeanTweenType.easeOutQuad);
    // The report is sent only after the submitted panel has unfolded and 0.5 s has passed, so the
    // interim texts are seen first.
    yield return new WaitForSeconds(0.5f);

    Norvelia.Reports.Submit(selectedReportType, RequestContent.text, RequestEmail.text, OnReportSubmitted);
  }

  IEnumerator Exit_Routine()
  {
    LeanTween.scale(CloseButton.gameObject, Vector3.zero, 0.15f).setEase(LeanTweenType.easeOutQuad);
    LeanTween.scale(RequestForm.gameObject, new Vector3(1.0f, 0.0f, 1.0f), 0.15f).setEase(LeanTweenType.easeOutQuad);
    LeanTween.scale(RequestSubmitted.gameObject, new Vector3(1.0f, 0.0f, 1.0f), 0.15f).setEase(LeanTweenType.easeOutQuad);
    yield return new WaitForSeconds(0.15f);

    // All three parts are tweened, including whichever panel is already collapsed, and the 0.15 s
    // wait matches their shared duration.
    if (onDismissed!=null) { onDismissed(); }
    Destroy(gameObject);
  }

  void OnReportSubmitted(bool success)
  {
    if (success) {
      SubmittedText.text = Norvelia.Localization.Utils.GetString(228);
      SubmittedSubtext.text = Norvelia.Localization.Utils.GetString(229);
    } else {
      SubmittedText.text = Norvelia.Localization.Utils.GetString(230);
      SubmittedSubtext.text = Norvelia.Localization.Utils.GetString(231);
    }
    // Both outcomes punch the texts so the change from the interim message stands out. Setting
    // isReady on either outcome lets the modal be closed again.
    LeanTween.punchScale(SubmittedText.gameObject, 1.0f, 1.0f);
    LeanTween.punchScale(SubmittedSubtext.gameObject, 1.0f, 1.0f);
    isReady = true;
  }
}
