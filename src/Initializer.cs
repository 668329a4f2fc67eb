/*
 * Runs an on-screen test harness for the account, data, ad and notification calls of the Norvelia
 * modules. Start initializes the manager, and OnYou42Initialized then tries a login saved in local
 * storage. Logins from saved info or from the buttons all report to OnLogin. On success it saves
 * the login, loads metadata from the cloud (falling back to local), then either writes default
 * account data for a new account or loads the cloud account. isReady is cleared when an account
 * request starts and set again by the callback that ends the chain, which hides the account panel
 * meanwhile. OnGUI redraws every panel each frame, scaled by screen width.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Norvelia;
using Norvelia.Core.Client.Modules;
using Norvelia.Core.Client.TCP;
using Norvelia.Core.Shared.Models;
using Norvelia.Core.Shared.Models.Client;
using Manager = Norvelia.Core.Client.Modules.Manager;

/// <summary>
/// Record stored locally under the "login" key so a later start can log in again. Method holds an
/// AuthenticationMethods value cast to int. Email and Password are filled only for Email, Token
/// only for Custom, and nothing else for Device or Facebook.
/// </summary>
[Serializable]
public class LoginInfo
{
    public string Email;
    public string Password;
    public string Token;
    public int Method;
}

public class Initializer : MonoBehaviour
{
    #region Members

    /// <summary>
    /// isInitialized is set by the init callback and never cleared here. isReady is false while an
    /// account request is in flight. OnGUI draws the account panel only when both are true.
    /// </summary>
    private bool             isInitialized, isReady;
    /// <summary>
    /// Every Log call appends the formatted line here. DrawLog prints the list newest first.
    /// </summary>
    private List<string>     logLines = new List<string>();
    private string           login_email = string.Empty, login_password = string.Empty, login_custom = string.Empty;
    private Vector2          scrollPosition = Vector2.zero;
    /// <summary>
    /// Set just before each create or login request so OnLogin can persist it on success. A login
    /// replayed from saved info leaves it untouched.
    /// </summary>
    private LoginInfo        cachedLogin;
    /// <summary>
    /// Null until an account load succeeds, and cleared again on a successful logout. The account
    /// text fields edit this object in place.
    /// </summary>
    private ExampleAccountData cachedAccount;
    private ExampleGameMetadata cachedGameData;
    /// <summary>
    /// Flattened key/value view per DrawData label. Each label is deserialized once and never
    /// refreshed, so later changes to the settings or metadata are not shown.
    /// </summary>
    private Dictionary<string, Dictionary<string, string>> cachedKeys;

    #endregion

    #region Unity Methods

    private void Start()
    {
        Log("Initializing You42SDK");

        Norvelia.Manager.Init( OnYou42Initialized );
    }

    private void OnDestroy()
    {
        if (currentSession != null)
        {
            Accounts.Logout(OnAutoLogout);
        }
    }

    #endregion

    #region GUI

    /// <summary>
    /// Asks the manager on every access, so login and logout show up without any local copy of the
    /// session.
    /// </summary>
    private SessionModel currentSession => Norvelia.Manager.GetSession();

    /// <summary>
    /// Styles are built on first use, which happens inside OnGUI. Their font sizes use cachedRatio
    /// at that moment and stay fixed afterwards.
    /// </summary>
    private GUIStyle style_button
    {
        get
        {
            if (_button == null)
            {
                _button = new GUIStyle("button");
                _button.fontSize = Fitted(18);
                _button.wordWrap = true;
            }
            return _button;
        }
    }
    private GUIStyle style_text
    {
        get
        {
            if (_style_text == null)
            {
                _style_text = new GUIStyle();
                _style_text.fontSize = Fitted(15);
                _style_text.normal.textColor = Color.white;
            }
            return _style_text;
        }
    }
    private GUIStyle style_box
    {
        get
        {
            if (_box == null)
            {
                _box = new GUIStyle("box");
                _box.fontSize = Fitted(12);
                _box.alignment = TextAnchor.MiddleLeft;
                _box.wordWrap = true;
            }
            return _box;
        }
    }
    private GUIStyle style_header
    {
        get
        {
            if (_header == null)
            {
                _header = new GUIStyle("box");
                _header.fontSize = Fitted(18);
                _header.alignment = TextAnchor.UpperCenter;
                _header.wordWrap = true;
            }
            return _header;
        }
    }

    private void OnGUI()
    {
        // Background box behind the metadata and account panels; its style is rebuilt each frame.
        GUI.Box(ResizeGUI(10f, 10f, 1020f, 340f), string.Empty, new GUIStyle("box") { fontSize = Fitted(30) });

        if (isInitialized)
        {
            DrawHUD();
            if (isReady)
            {
                DrawAccount();
            }
        }

        DrawLog();
    }

    private GUIStyle _button;
    private GUIStyle _style_text;
    private GUIStyle _box, _header;

    float _cachedRatio;
    /// <summary>
    /// Scale from the fixed 1040-unit layout to the real screen width, computed once and then
    /// reused. For example, a 2080-pixel-wide screen gives 2, so the rect (10, 10, 1020, 340)
    /// becomes (20, 20, 2040, 680). Zero marks "not computed yet".
    /// </summary>
    float cachedRatio
    {
        get
        {
            if (_cachedRatio == 0)
            {
                _cachedRatio = Screen.width / 1040f;
            }
            return _cachedRatio;
        }
    }

    private Rect ResizeGUI(float x, float y, float width, float height)
    {
        return ResizeGUI(new Rect(x, y, width, height));
    }
    private Rect ResizeGUI(Rect _rect)
    {
        return new Rect(_rect.x * cachedRatio,
            _rect.y * cachedRatio,
            _rect.width * cachedRatio,
            _rect.height * cachedRatio);
    }
    /// <summary>
    /// Truncates toward zero: 18 at a ratio of 0.75 gives 13.5, which becomes 13.
    /// </summary>
    private int Fitted(int val)
    {
        return (int)(val * cachedRatio);
    }

    #endregion

    #region Utils

    /// <summary>
    /// The text is a composite format string. The same formatted result goes to the Unity console
    /// and to the on-screen log.
    /// </summary>
    private void Log(string text, params object[] args)
    {
        Debug.LogFormat(text, args);
        logLines.Add( string.Format(text, args) );
    }

    #endregion

    #region Interface Events

    private void DrawHUD()
    {
        GUI.Box(ResizeGUI(20f, 20f, 340f, 320f), "Metadata", style_header);

        // Settings are serialized here and turned back into a flat string map by DrawData, which
        // shows one label per entry.
        if (Manager.Settings != null)
        {
            DrawData(new Vector2(30f, 50f), "core", Manager.Serialize(Manager.Settings));
        }
        if (cachedGameData != null)
        {
            DrawData(new Vector2(30f, 160f), "metadata", Manager.Serialize(cachedGameData));
        }

        // The same button slot switches between Shutdown and Init to match the manager's current
        // state. Init reuses the startup callback, which retries the saved login.
        if (Norvelia.Manager.Initialized)
        {
            if (GUI.Button(ResizeGUI(20f, 360f, 160f, 60f), "Shutdown", style_button))
            {
                Norvelia.Manager.Shutdown();
            }
        }
        else
        {
            if (GUI.Button(ResizeGUI(20f, 360f, 160f, 60f), "Init", style_button))
            {
                Norvelia.Manager.Init(OnYou42Initialized);
            }
        }

        if (GUI.Button(ResizeGUI(190f, 360f, 160f, 60f), "Show Ad", style_button))
        {
            Ads.ShowAd(Ads.AdTypes.Unity, OnAdStarted, OnAdCompleted);
        }

        if (GUI.Button(ResizeGUI(360f, 360f, 160f, 60f), "Schedule Notification", style_button))
        {
            Log("Notification scheduled to appear in (5) seconds.");
            // The time is taken from the local clock, five seconds after the click.
            Events.ScheduleLocalNotification("Scheduled", "Hello World", DateTime.Now.AddSeconds(5));
        }
    }

    private void DrawAccount()
    {
        // This check is separate from isInitialized, which stays true after Shutdown, so the panel
        // disappears once the manager shuts down.
        if (!Norvelia.Manager.Initialized)
        {
            return;
        }

        GUI.Box(ResizeGUI(370f, 20f, 650f, 320f), string.Empty, style_box);

        if (currentSession == null)
        {
            DrawAccount_Login();
        }
        else
        {
            DrawAccount_Main();
        }
    }

    private void DrawAccount_Login()
    {
        GUIStyle buttonLook = new GUIStyle("box") { fontSize = Fitted(18) };

        // Email Account Login/Create

        GUI.Label(ResizeGUI(390f, 30f, 60f, 20f), "Email:", style_text);
        GUI.Label(ResizeGUI(390f, 60f, 60f, 20f), "Pass:", style_text);
        login_email = GUI.TextField(ResizeGUI(450f, 30f, 240f, 20f), login_email, style_box);
        login_password = GUI.PasswordField(ResizeGUI(450f, 60f, 240f, 20f), login_password, '*', style_box);

        buttonLook.alignment = TextAnchor.MiddleCenter;

        // The email buttons work only when the email is longer than 2 characters and contains '@',
        // and the password is longer than 3. For example, "a@b" with "abcd" passes, while "a@b"
        // with "abc" shows the inactive boxes instead.
        if (login_email.Length > 2 && login_email.Contains("@") && login_password.Length > 3)
        {
            if (GUI.Button(ResizeGUI(390f, 90f, 300f, 40f), "Email - Create", style_button))
            {
                // Clearing isReady hides the account panel until a response callback sets it
                // again. cachedLogin is captured first so OnLogin can store it.
                isReady = false; cachedLogin = new LoginInfo() { Email = login_email, Password = login_password, Method = (int)AuthenticationMethods.Email };
                Accounts.Create(login_email, login_password, OnLogin);
            }
            if (GUI.Button(ResizeGUI(390f, 140f, 300f, 40f), "Email - Login", style_button))
            {
                isReady = false;
                cachedLogin = new LoginInfo() { Email = login_email, Password = login_password, Method = (int)AuthenticationMethods.Email };
                Accounts.Login(login_email, login_password, OnLogin);
            }
        }
        else
        {
            GUI.Box(ResizeGUI(390f, 90f, 300f, 40f), "Email - Create", buttonLook);
            GUI.Box(ResizeGUI(390f, 140f, 300f, 40f), "Email - Account", buttonLook);
        }

        // Device Account Login/Create
        if (GUI.Button(ResizeGUI(390f, 190f, 300f, 40f), "Device - Create", style_button))
        {
            // Device login takes no typed input, so only the method is recorded.
            isReady = false;
            cachedLogin = new LoginInfo() { Method = (int)AuthenticationMethods.Device };
            Accounts.Create(AuthenticationMethods.Device, OnLogin);
        }
        if (GUI.Button(ResizeGUI(390f, 240f, 300f, 40f), "Device - Login", style_button))
        {
            isReady = false;
            cachedLogin = new LoginInfo() { Method = (int)AuthenticationMethods.Device };
            Accounts.Login(AuthenticationMethods.Device, OnLogin);
        }

        GUI.Label(ResizeGUI(700f, 30f, 300f, 20f), "Custom Login Identifier:", style_text);
        login_custom = GUI.TextField(ResizeGUI(700f, 60f, 300f, 20f), login_custom, style_box);

        buttonLook.alignment = TextAnchor.MiddleCenter;

        // The custom identifier must be non-empty; it is both the Token saved and the value sent.
        if (login_custom.Length > 0)
        {
            // Custom Account Login/Create
            if (GUI.Button(ResizeGUI(700f, 90f, 300f, 40f), "Custom - Create", style_button))
            {
                isReady = false;
                cachedLogin = new LoginInfo() { Token = login_custom, Method = (int)AuthenticationMethods.Custom };
                Accounts.Create(login_custom, OnLogin);
            }
            if (GUI.Button(ResizeGUI(700f, 140f, 300f, 40f), "Custom - Login", style_button))
            {
                isReady = false;
                cachedLogin = new LoginInfo() { Token = login_custom, Method = (int)AuthenticationMethods.Custom };
                Accounts.Login(login_custom, OnLogin);
            }
        }
        else
        {
            GUI.Box(ResizeGUI(700f, 90f, 300f, 40f), "Custom - Create", buttonLook);
            GUI.Box(ResizeGUI(700f, 140f, 300f, 40f), "Custom - Login", buttonLook);
        }

        // Facebook Account Login/Create
        if (GUI.Button(ResizeGUI(700f, 190f, 300f, 40f), "Facebook - Create", style_button))
        {
            // Facebook follows the same pattern as Device: only the method is stored and replayed.
            isReady = false;
            cachedLogin = new LoginInfo() { Method = (int)AuthenticationMethods.Facebook };
            Accounts.Create(AuthenticationMethods.Facebook, OnLogin);
        }
        if (GUI.Button(ResizeGUI(700f, 240f, 300f, 40f), "Facebook - Login", style_button))
        {
            isReady = false;
            cachedLogin = new LoginInfo() { Method = (int)AuthenticationMethods.Facebook };
            Accounts.Login(AuthenticationMethods.Facebook, OnLogin);
        }
    }

    private void DrawAccount_Main()
    {
        GUI.Label(ResizeGUI(390f, 30f, 240f, 40f), "Login Success!", style_text);

        if (GUI.Button(ResizeGUI(390f, 185f, 300f, 40f), "Reload Account", style_button))
        {
            // Reload goes through OnAccountLoaded. If the cloud returns nothing there, default
            // data is written and reloaded.
            Data.Load<ExampleAccountData>(Data.DataTypes.Cloud, "account", OnAccountLoaded);
        }

        // The save button and edit fields appear only after an account has been loaded.
        if (cachedAccount != null)
        {
            if (GUI.Button(ResizeGUI(390f, 235f, 300f, 40f), "Save Account", style_button))
            {
                Data.Save<ExampleAccountData>(Data.DataTypes.Cloud, "account", cachedAccount, OnAccountSaved);
            }

            GUI.Label(ResizeGUI(390f, 60f, 60f, 20f), "Name:", style_text);
            GUI.Label(ResizeGUI(390f, 90f, 60f, 20f), "Level:", style_text);
            GUI.Label(ResizeGUI(390f, 120f, 60f, 20f), "EXP:", style_text);
            GUI.Label(ResizeGUI(390f, 150f, 60f, 20f), "Trophies:", style_text);

            // Edits change only the cached object. They reach the cloud only when Save Account is
            // pressed.
            cachedAccount.Name = GUI.TextField(ResizeGUI(450f, 60f, 240f, 20f), cachedAccount.Name, style_box);
            // A field that is empty or not a number keeps the value it had.
            int level, trophies; double exp;
            if (int.TryParse( GUI.TextField(ResizeGUI(450f, 90f, 240f, 20f), cachedAccount.Level.ToString(), style_box), out level )) cachedAccount.Level = level;
            // EXP is parsed as a double and narrowed to float when stored.
            if (double.TryParse( GUI.TextField(ResizeGUI(450f, 120f, 240f, 20f), cachedAccount.EXP.ToString(), style_box), out exp )) cachedAccount.EXP = (float)exp;
            if (int.TryParse( GUI.TextField(ResizeGUI(450f, 150f, 240f, 20f), cachedAccount.Trophies.ToString(), style_box), out trophies )) cachedAccount.Trophies = trophies;
        }

        if (GUI.Button(ResizeGUI(390f, 285f, 300f, 40f), "Logout", style_button))
        {
            // OnLogout sets isReady back whether or not the logout succeeds.
            isReady = false;
            Accounts.Logout(OnLogout);
        }

        // Lists each bound method by its enum name with a trailing comma. For example, two
        // bindings give "Bindings [2]: Email,Device,".
        StringBuilder bindingText = new StringBuilder();
        bindingText.AppendFormat("Bindings [{0}]: ", currentSession.Bindings.Count);
        foreach (int binding in currentSession.Bindings)
        {
            AuthenticationMethods method = (AuthenticationMethods)binding;
            bindingText.Append(method.ToString() + ",");
        }
        GUI.Label(ResizeGUI(700f, 90f, 300f, 25f), bindingText.ToString(), style_text);

        GUI.Label(ResizeGUI(700f, 120f, 60f, 20f), "Email:", style_text);
        GUI.Label(ResizeGUI(700f, 150f, 60f, 20f), "Pass:", style_text);
        // These fields share login_email and login_password with the login form, so typed values
        // carry over between the two screens.
        login_email = GUI.TextField(ResizeGUI(760f, 120f, 240f, 20f), login_email, style_box);
        login_password = GUI.PasswordField(ResizeGUI(760f, 150f, 240f, 20f), login_password, '*', style_box);

        // For each method, one button slot toggles between Unbind and Bind, depending on whether
        // that method's int code is in the session's Bindings.
        if (currentSession.Bindings.Contains((int)AuthenticationMethods.Email))
        {
            if (GUI.Button(ResizeGUI(700f, 185f, 300f, 40f), "Unbind Email", style_button))
            {
                Accounts.Unbind(AuthenticationMethods.Email, OnLoginUnbound);
            }
        }
        else
        {
            if (GUI.Button(ResizeGUI(700f, 185f, 300f, 40f), "Bind Email", style_button))
            {
                // Email binding sends whatever is in the two fields above; unlike the login form,
                // no length or '@' check is done here.
                Accounts.Bind(login_email, login_password, OnLoginBound);
            }
        }

        if (currentSession.Bindings.Contains((int)AuthenticationMethods.Facebook))
        {
            if (GUI.Button(ResizeGUI(700f, 235f, 300f, 40f), "Unbind Facebook", style_button))
            {
                Accounts.Unbind(AuthenticationMethods.Facebook, OnLoginUnbound);
            }
        }
        else
        {
            if (GUI.Button(ResizeGUI(700f, 235f, 300f, 40f), "Bind Facebook", style_button))
            {
                Accounts.Bind(AuthenticationMethods.Facebook, OnLoginBound);
            }
        }

        if (currentSession.Bindings.Contains((int)AuthenticationMethods.Device))
        {
            if (GUI.Button(ResizeGUI(700f, 285f, 300f, 40f), "Unbind Device", style_button))
            {
                Accounts.Unbind(AuthenticationMethods.Device, OnLoginUnbound);
            }
        }
        else
        {
            if (GUI.Button(ResizeGUI(700f, 285f, 300f, 40f), "Bind Device", style_button))
            {
                Accounts.Bind(AuthenticationMethods.Device, OnLoginBound);
            }
        }
    }

    private void DrawLog()
    {
        if (logLines == null)
        {
            return;
        }

        GUIStyle logLook = new GUIStyle("box");
        logLook.alignment = TextAnchor.UpperLeft;
        logLook.wordWrap = true;
        logLook.fontSize = Fitted(15);

        StringBuilder builder = new StringBuilder();
        // Walks from the last entry to the first so the newest line sits at the top of the box.
        for (int i = logLines.Count - 1; i >= 0; --i)
        {
            builder.AppendLine(logLines[i]);
        }
        // The scroll content area is fixed at 1000 scaled units tall, whatever the length of the
        // log.
        scrollPosition = GUI.BeginScrollView(ResizeGUI(10f, 430f, 1020f, 360f), scrollPosition, ResizeGUI(0f, 0f, 1000f, 1000f));
        GUI.Box(ResizeGUI(0f, 0f, 1000f, 1000f), builder.ToString(), logLook);
        GUI.EndScrollView();
    }

    /// <summary>
    /// Shows one label per entry of a cached string map, skipping the "name" and "hideFlags" keys.
    /// Rows step down 20 units per shown entry, so the third shown entry sits at position.y + 60
    /// before scaling.
    /// </summary>
    private void DrawData(Vector2 position, string key, string data)
    {
        if (cachedKeys == null)
        {
            cachedKeys = new Dictionary<string, Dictionary<string, string>>();
        }
        if ( !cachedKeys.ContainsKey(key) )
        {
            cachedKeys.Add(key, Manager.Deserialize<Dictionary<string, string>>(data));
        }

        float i = 0f;
        foreach (KeyValuePair<string, string> kPair in cachedKeys[key])
        {
            if (kPair.Key == "name" || kPair.Key == "hideFlags")
            {
                continue;
            }
            GUI.Label(ResizeGUI(position.x + 20f, position.y + 20f + (i * 20f), 200f, 20f), string.Format("{0}: {1}", kPair.Key, kPair.Value), style_text);
            i++;
        }
    }

    #endregion

    #region Callbacks

    private void OnYou42Initialized()
    {
        // isInitialized is set before the saved-login lookup, so the HUD appears while that lookup
        // is pending. OnLoginInfoLoaded sets isReady if no saved login exists.
        Log("Norvelia Initialized!");

        isInitialized = true;

        // Notification handlers are registered after the lookup request is made.
        Data.Utils.LoadLocal<LoginInfo>("login", OnLoginInfoLoaded);

        Events.SetReceiver(HandleNotificationReceived);
        Events.SetClickHandler(HandleNotificationClicked);
    }

    /// <summary>
    /// On success the saved login is written (when this login came from a button) and the metadata,
    /// then account, chain starts; isReady stays false until that chain ends. On failure isReady is
    /// restored so the login form shows again.
    /// </summary>
    private void OnLogin(Accounts.AuthenticationResponseModel response)
    {
        Log("Login Response returned with status [{0}]", response.Status.ToString());

        if (response.Status == Norvelia.Manager.ResponseTypes.SUCCESS)
        {
            if (cachedLogin != null)
            {
                Data.Utils.SaveLocal("login", cachedLogin, OnLoginInfoSaved);
            }

            // Load Metadata
            Data.Utils.LoadMetadata<ExampleGameMetadata>(Data.DataTypes.Cloud, "metadata", OnCloudMetadataLoaded);
        }
        else
        {
            isReady = true;
        }
    }

    private void OnLoginBound(Accounts.AuthenticationResponseModel response)
    {
        Log("Binding Response returned with status [{0}]", response.Status.ToString());
    }

    private void OnLoginUnbound(Accounts.AuthenticationResponseModel response)
    {
        Log("Unbinding Response returned with status [{0}]", response.Status.ToString());
    }

    /// <summary>
    /// A successful logout drops the cached account and deletes the saved login, so the next
    /// initialization will not log in automatically.
    /// </summary>
    private void OnLogout(Norvelia.Manager.ResponseTypes response)
    {
        Log("Logout Response returned with status [{0}]", response.ToString());

        if (response == Norvelia.Manager.ResponseTypes.SUCCESS)
        {
            cachedAccount = null;
            Data.Utils.DeleteLocal("login", OnLoginInfoDeleted);
        }
        
        isReady = true;
    }

    /// <summary>
    /// Used only from OnDestroy; it just logs and restores isReady.
    /// </summary>
    private void OnAutoLogout(Norvelia.Manager.ResponseTypes response)
    {
        Log("Auto Logout Response returned with status [{0}]", response.ToString());
        isReady = true;
    }

    private void OnAdStarted(Ads.AdState result)
    {
        Log("OnAdStarted called with result [{0}]", result.ToString());
    }

    private void OnAdCompleted(Ads.AdState result)
    {
        Log("OnAdCompleted called with result [{0}]", result.ToString());
    }

    /// <summary>
    /// A null cloud result falls back to the local metadata file before the account step runs.
    /// </summary>
    private void OnCloudMetadataLoaded(string container, ExampleGameMetadata data)
    {
        if (data == null)
        {
            Debug.LogWarning("Cloud Game Data failed to load. Have you uploaded it to the server? Use Norvelia -> Metadata to upload metadata.");
            Data.Utils.LoadMetadata<ExampleGameMetadata>(Data.DataTypes.Local, "metadata", OnLocalMetadataLoaded);
            return;
        }

        cachedGameData = data;
        OnMetadataLoaded();
    }

    private void OnLocalMetadataLoaded(string container, ExampleGameMetadata data)
    {
        // Even when the local file is missing, the flow continues with null metadata so the
        // account still loads.
        if (data == null)
        {
            Debug.LogWarning("Local Game Data failed to load. No local file exists. Use Norvelia -> Metadata to upload metadata.");
        }

        cachedGameData = data;
        OnMetadataLoaded();
    }

    /// <summary>
    /// currentSession is read here, so the session must exist by the time metadata loading
    /// finishes.
    /// </summary>
    private void OnMetadataLoaded()
    {
        if (currentSession.IsNewAccount)
        {
            CreateNewAccountData();
        }
        else
        {
            Data.Load<ExampleAccountData>(Data.DataTypes.Cloud, "account", OnAccountLoaded);
        }
    }

    /// <summary>
    /// New accounts get these defaults saved to the cloud. OnNewAccountSaved then reloads them, so
    /// cachedAccount is filled from the cloud copy.
    /// </summary>
    private void CreateNewAccountData()
    {
        Debug.LogFormat("CreateNewAccountData called for account [{0}]", currentSession.Id);

        ExampleAccountData defaultAccount = new ExampleAccountData()
        {
            Name = "New Name",
            Level = 1,
            EXP = 0,
            Trophies = 0,
        };

        Data.Save<ExampleAccountData>(Data.DataTypes.Cloud, "account", defaultAccount, OnNewAccountSaved);
    }

    private void OnLoginInfoLoaded(string container, LoginInfo info)
    {
        if (info == null)
        {
            Debug.Log("No default Login info exists.");
            isReady = true;
            return;
        }

        // Custom replays the Token, and Email replays Email and Password. Any other stored method,
        // such as Device or Facebook, uses the method-only overload.
        switch ((AuthenticationMethods)info.Method)
        {
            default:
                Accounts.Login((AuthenticationMethods)info.Method, OnLogin);
                break;
            case AuthenticationMethods.Custom:
                Accounts.Login(info.Token, OnLogin);
                break;
            case AuthenticationMethods.Email:
                Accounts.Login(info.Email, info.Password, OnLogin);
                break;
        }
    }

    private void OnLoginInfoSaved(string container, bool success)
    {
        if (success)
        {
            Log("Login Info successfully stored!");
        }
        else
        {
            Log("Login Info failed to write.");
        }
    }

    private void OnLoginInfoDeleted(string container, bool success)
    {
        if (success)
        {
            Log("Login Info successfully deleted!");
        }
        else
        {
            Log("Login Info failed to delete.");
        }
    }

    private void OnAccountLoaded(string container, ExampleAccountData account)
    {
        // isReady is restored before the null check. A null result writes default data, and on a
        // successful save it is loaded again.
        isReady = true;
        
        if (account == null)
        {
            CreateNewAccountData();
            return;
        }

        cachedAccount = account;
        Log("OnAccountLoaded called with account:  Name [{0}] Level [{1}] EXP [{2}] Trophies [{3}]",
                account.Name,
                account.Level,
                account.EXP,
                account.Trophies);
    }

    /// <summary>
    /// A failed save is only logged. The account stays unloaded until Reload Account is pressed.
    /// </summary>
    private void OnNewAccountSaved(string container, bool success)
    {
        isReady = true;

        Log("Account Save [{0}]", success ? "Success" : "Failed");

        if (success)
        {
            Data.Load<ExampleAccountData>(Data.DataTypes.Cloud, "account", OnAccountLoaded);
        }
    }

    private void OnAccountSaved(string container, bool success)
    {
        isReady = true;
        Log("Account Save [{0}]", success ? "Success" : "Failed");
    }

    /// <summary>
    /// Both handlers log the title, the text and the serialized payload of the notification.
    /// </summary>
    private void HandleNotificationReceived(Events.NotificationData data)
    {
        Log("Push Received:\nTitle [{0}]\nMessage [{1}]\nData [{2}]", data.Title, data.Text, Manager.Serialize(data.Data));
    }

    private void HandleNotificationClicked(Events.NotificationData data)
    {
        Log("Push Clicked:\nTitle [{0}]\nMessage [{1}]\nData [{2}]", data.Title, data.Text, Manager.Serialize(data.Data));
    }

    #endregion
}
