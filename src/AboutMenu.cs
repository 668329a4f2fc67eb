/*
 * Handles the about screen's buttons. Link buttons open external pages. Back and the support
 * request share the isReady flag, so repeated taps are ignored until the scene loads or the
 * support modal closes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using Norvelia;

public class AboutMenu : BaseMenu {
    private bool isReady = true;

    public void OnButtonTapped_Back() {
        if (!isReady) return;
        // Never reset here, because LoadScene replaces the current scene.
        isReady = false;
        SceneManager.LoadScene("UI_Main");
    }

    public void OnButtonTapped_Twitter() {
        Application.OpenURL("http://www.critterescape.example/twitter.php");
    }

    public void OnButtonTapped_Facebook() {
        Application.OpenURL("http://www.critterescape.example/facebook.php");
    }

    public void OnButtonTapped_Youtube() {
        Application.OpenURL("http://www.critterescape.example/youtube.php");
    }

    public void OnButtonTapped_PrivacyPolicy() {
        Application.OpenURL("http://www.torlanex.com/privacypolicy.html");
    }

    public void OnButtonTapped_SupportRequest() {
        if (!isReady) return;
        isReady = false;
        // Back stays blocked while the modal is open; the modal's close callback re-enables both
        // buttons.
        Modal_Support.Show(() => {
            isReady = true;
        });
    }

    public void OnButtonTapped_Selrolin() {
        Application.OpenURL("http://www.torlanex.com/");
    }
}
