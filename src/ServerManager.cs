#region Usings

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Norvelia;
using Norvelia.Core.Client;
using Norvelia.Core.Client.Modules;
using Norvelia.Core.Shared.Models;
using Norvelia.Core.Shared.Models.Client;

using Manager = Norvelia.Manager;
using ResponseTypes = Norvelia.Manager.ResponseTypes;
using AuthenticationResponseModel = Norvelia.Accounts.AuthenticationResponseModel;
using Data = Norvelia.Data;
using Utils = Norvelia.Data.Utils;

#endregion

/// <summary>
/// Persistent singleton that signs the player in and loads saved data, level data, metadata and
/// language, in that order, before setting Initialized.
/// </summary>
public class ServerManager : MonoBehaviour {
    #region Properties

    public static ServerManager instance;
    public static bool Initialized;
    private static bool initializing;
    private static System.Action<bool> facebookBindingHandler;
    private static LoginInfo storedLogin;

    #endregion

    #region Methods

    /// <summary>
    /// Initializes the account manager for the game. The metadata objects will also be stored within
    /// the metadata id properties for later retrieval.
    /// </summary>
    public static void Init() {
        // A second call while loading, or after loading, does nothing, so the sequence never runs
        // twice at once.
        if (initializing || Initialized) return;
        initializing = true;
        // With no instance, the new component's own Start begins the sequence; an existing
        // instance has to start it again by hand.
        if (instance == null) {
            GameObject managerObject = new GameObject("ServerManager");
            instance = managerObject.AddComponent<ServerManager>();
        }
        else {
            instance.StartCoroutine(instance.Start());
        }
    }

    /// <summary>
    /// Takes the provided credential and attempts to bind it to the currently logged in player.
    /// Once successful, the handler will be invoked with 'true'. Some facebook credentials are
    /// special, such as those that contain Facebook Games IDs. If provided, the account will
    /// be switched to follow the new id, and the corresponding game data associated with that
    /// id will be loaded. In the case of such a switch, you should check the status of the response
    /// to handle it properly.
    /// </summary>
    public static void BindFacebook(System.Action<bool> completionHandler) {
        // Only one handler is kept; a second bind before the first answers replaces it.
        facebookBindingHandler = completionHandler;
        Accounts.Bind(AuthenticationMethods.Facebook, instance.FB_OnLoginBound);
    }

    #endregion

    #region Monobehavior Events

    /// <summary>
    /// Unity Monobehavior method called after all objects in the scene are instantiated and awake.
    /// </summary>
    private void Awake() {
        // Kept across scene loads so callbacks from the service still have a live object to reach.
        DontDestroyOnLoad(gameObject);
        instance = this;
    }

    /// <summary>
    /// Waits until the service is up, then waits until it shuts down, and clears Initialized so
    /// that a later Init can run the whole sequence again.
    /// </summary>
    private IEnumerator Start() {
        if (!Manager.Initialized) {
            Manager.Init(OnInit, OnUpdateRequired);
        }
        while (!Manager.Initialized) yield return null;
        while (Manager.Initialized) yield return null;
        Initialized = false;
    }

    #endregion

    #region Callback Events

    /// <summary>
    /// Shows the update-required modal; confirming it opens the studio's website.
    /// </summary>
    private void OnUpdateRequired() {
        Modal_NeedsUpdate.Show(() => {
            Application.OpenURL("https://www.torlanex.com");
        });
    }

    /// <summary>
    /// This method will be called when the Norvelia Services have
    /// finished initializing. From here, you will want to
    /// attempt to login a user, create a user, or use a default
    /// user for the game.
    /// </summary>
    private void OnInit() {
        // Offline players skip sign-in entirely and go straight to their local data.
        Debug.LogFormat("Server Manager Initialized! Online [{0}]", Manager.Online);
        if (Manager.Online) {
            OnInit_LoadLoginInfo();
        }
        else {
            OnInit_Load_Player_Data();
        }
    }

    /// <summary>
    /// Loads the method used to login (Facebook, username, etc)
    /// </summary>
    private void OnInit_LoadLoginInfo() {
        // Login info is read from the device; when none is stored, a new default account is
        // created instead.
        Utils.LoadLocal<LoginInfo>("login", (string container, LoginInfo info) => {
            storedLogin = info;
            if (info == null) {
                Debug.Log("No default Login info exists.");
                OnInit_CreateAccount();
                return;
            }
            // Email and GameCenter logins need stored credentials; every other method logs in by
            // its method alone.
            AuthenticationMethods method = (AuthenticationMethods)info.Method;
            switch (method) {
                case AuthenticationMethods.Email:
                    Accounts.Login(info.Email, info.Password, OnInit_LoginResponse);
                    break;
                case AuthenticationMethods.GameCenter:
                    Accounts.Login(info.Token, OnInit_LoginResponse);
                    break;
                default:
                    Accounts.Login(method, OnInit_LoginResponse);
                    break;
            }
        });
    }

    /// <summary>
    /// Any failed login falls back to account creation, so startup still reaches data loading.
    /// </summary>
    private void OnInit_LoginResponse(AuthenticationResponseModel response) {
        Debug.LogFormat("Login Response returned with status [{0}]", response.Status);
        if (response.Status == ResponseTypes.SUCCESS) {
            OnInit_SaveLoginInfo(storedLogin);
            OnInit_Load_Player_Data();
        }
        else {
            OnInit_CreateAccount();
        }
    }

    /// <summary>
    /// On a user-exists failure, a default device login is tried. On any other failure, loading
    /// continues without an account.
    /// </summary>
    private void OnInit_CreateAccount() {
        Accounts.Create(AuthenticationMethods.Default, (AuthenticationResponseModel response) => {
            Debug.LogFormat("Account Creation Response returned with status [{0}]", response.Status);
            if (response.Status == ResponseTypes.SUCCESS) {
                OnInit_SaveLoginInfo(new LoginInfo { Method = (int)response.Method });
                OnInit_Load_Player_Data();
            }
            else if (response.Status == ResponseTypes.FAILED_USER_EXISTS) {
                OnInit_DefaultLogin();
            }
            else {
                OnInit_Load_Player_Data();
            }
        });
    }

    /// <summary>
    /// Player data is loaded whether or not this login succeeds, so startup is never left waiting.
    /// </summary>
    private void OnInit_DefaultLogin() {
        Accounts.Login(AuthenticationMethods.Default, (AuthenticationResponseModel response) => {
            Debug.LogFormat("Default (Device) Login Response returned with status [{0}]", response.Status);
            if (response.Status == ResponseTypes.SUCCESS) {
                OnInit_SaveLoginInfo(new LoginInfo { Method = (int)response.Method });
            }
            OnInit_Load_Player_Data();
        });
    }

    /// <summary>
    /// Saves the provided login info to the disk so the correct
    /// login can be retrieved later.
    /// </summary>
    private void OnInit_SaveLoginInfo(LoginInfo info) {
        // A stored login is written back whole, so its email, password and token stay for the next
        // start; a new or default account stores its method alone.
        Utils.SaveLocal<LoginInfo>("login", info, (string container, bool success) => {
            if (success) Debug.Log("Login Info successfully stored!");
            else Debug.Log("Login Info failed to write.");
        });
    }

    /// <summary>
    /// From here, you need to load the player data from the server (or disk if player
    /// is offline)
    /// </summary>
    private void OnInit_Load_Player_Data() {
        // With no data from the server or disk, defaults are generated and saved before levels are
        // loaded, so the next start finds data.
        Data.Update<PlayerData>("data", (string container, PlayerData data) => {
            if (data == null) {
                Debug.LogFormat("Creating default data");
                Player.GenerateData();
                Utils.SaveLocal<PlayerData>("data", Player.Data, (string defaultContainer, bool success) => {
                    Debug.LogFormat("Default Save [{0}]", success ? "Success" : "Failed");
                    OnInit_Load_Player_Levels();
                });
            }
            else {
                Player.SetData(data);
                OnInit_Load_Player_Levels();
            }
        });
    }

    /// <summary>
    /// Loads the player level data from the local disk.
    /// </summary>
    private void OnInit_Load_Player_Levels() {
        // Missing level data generates default levels only; GenerateData keeps the player data
        // just loaded.
        Data.Update<LevelDataContainer>("levels", (string container, LevelDataContainer data) => {
            if (data != null) {
                Player.SetLevels(data);
            }
            else {
                Player.GenerateData();
            }
            OnInit_LoadMetadata();
        });
    }

    /// <summary>
    /// Loads the bulk metadata for the game. In most cases, if the version has not changed,
    /// none of this code will be executed, but if an update is required for metadata, the bulk
    /// will be redownloaded.
    /// </summary>
    private void OnInit_LoadMetadata() {
        // These names are the container keys; each name here must match one of the LoadMetadata
        // calls below.
        List<string> containers = new List<string>();
        containers.Add("costumes");
        containers.Add("previews");
        containers.Add("challenges");
        containers.Add("chapters");
        containers.Add("levels_a");
        containers.Add("levels_b");
        containers.Add("levels_c");
        containers.Add("levels_d");

        // The dictionaries are rebuilt from scratch on each run, and are filled in strict sequence
        // by nested callbacks. Languages load only after the last level container.
        Utils.GetCloudMetadataVersions(containers, (List<ContainerModel> versions) => {
            CritterEscape.Costumes = new Dictionary<int, CostumeMetadata>();
            CritterEscape.Previews = new Dictionary<int, PreviewMetadata>();
            CritterEscape.Challenges = new Dictionary<int, ChallengeMetadata>();
            CritterEscape.Chapters = new Dictionary<int, ChapterMetadata>();
            CritterEscape.Levels = new Dictionary<int, LevelMetadata>();

            LoadMetadata<CostumeMetadataContainer>("costumes", (CostumeMetadataContainer costumes) => {
                // Dictionary.Add throws on a repeated Id, which stops the chain. Levels use
                // AddLevel instead, which skips duplicates.
                foreach (CostumeMetadata metadata in costumes.Costumes) {
                    CritterEscape.Costumes.Add(metadata.Id, metadata);
                }

                LoadMetadata<PreviewMetadataContainer>("previews", (PreviewMetadataContainer previews) => {
                    foreach (PreviewMetadata metadata in previews.Previews) {
                        CritterEscape.Previews.Add(metadata.Id, metadata);
                    }

                    LoadMetadata<ChallengeMetadataContainer>("challenges", (ChallengeMetadataContainer challenges) => {
                        foreach (ChallengeMetadata metadata in challenges.Challenges) {
                            CritterEscape.Challenges.Add(metadata.Id, metadata);
                        }

                        LoadMetadata<ChapterMetadataContainer>("chapters", (ChapterMetadataContainer chapters) => {
                            foreach (ChapterMetadata metadata in chapters.Chapters) {
                                CritterEscape.Chapters.Add(metadata.Id, metadata);
                            }

                            // Levels are split across four containers; AddLevel keeps the first
                            // copy of any LevelId seen in more than one.
                            LoadMetadata<LevelMetadataContainer>("levels_a", (LevelMetadataContainer levelsA) => {
                                foreach (LevelMetadata level in levelsA.Levels) {
                                    AddLevel(level);
                                }

                                LoadMetadata<LevelMetadataContainer>("levels_b", (LevelMetadataContainer levelsB) => {
                                    foreach (LevelMetadata level in levelsB.Levels) {
                                        AddLevel(level);
                                    }

                                    LoadMetadata<LevelMetadataContainer>("levels_c", (LevelMetadataContainer levelsC) => {
                                        foreach (LevelMetadata level in levelsC.Levels) {
                                            AddLevel(level);
                                        }

                                        LoadMetadata<LevelMetadataContainer>("levels_d", (LevelMetadataContainer levelsD) => {
                                            foreach (LevelMetadata level in levelsD.Levels) {
                                                AddLevel(level);
                                            }

                                            OnInit_LoadLanguages();
                                        });
                                    });
                                });
                            });
                        });
                    });
                });
            });
        });
    }

    /// <summary>
    /// Updates the target metadata container 
    /// </summary>
    private void LoadMetadata<T>(string name, System.Action<T> responseHandler) where T : Norvelia.Core.Client.Object, new() {
        // When the service returns nothing, the bundled Resources copy under Data is used and
        // cached locally. If that asset is missing too, the handler gets an empty container.
        Utils.UpdateMetadata<T>(name, (string container, T data) => {
            if (data == null) {
                TextAsset bundled = (TextAsset)Resources.Load(string.Format(@"Data/{0}", container), typeof(TextAsset));
                if (bundled == null) {
                    responseHandler(new T());
                }
                else {
                    T fromData = Norvelia.Core.Client.Modules.Manager.Deserialize<T>(bundled.text);
                    // The handler waits for the local save, but runs whether or not the save
                    // succeeded.
                    Utils.SaveLocal<T>(container, fromData, (string localContainer, bool success) => {
                        responseHandler(fromData);
                    });
                }
            }
            else {
                responseHandler(data);
            }
        });
    }

    /// <summary>
    /// Loads the language information for the game (and any translations found within the game)
    /// </summary>
    private void OnInit_LoadLanguages() {
        // English is the default when nothing has been saved. The chosen id is stored only
        // after SetLanguage answers, whatever the result.
        Languages lang = (Languages)PlayerPrefs.GetInt("lang", (int)Languages.English);
        Localization.GetLanguageInfo(lang, (LanguageModel info) => {
            if (info != null) {
                Localization.SetLanguage((Languages)info.Id, (bool success) => {
                    Debug.LogFormat("Setting Language to [{0}] {1}!", info.Name, success ? "Succeeded" : "Failed");
                    PlayerPrefs.SetInt("lang", info.Id);
                    OnInit_Complete();
                });
            }
            else {
                // Startup still completes without language info, so a lookup failure never blocks
                // the game.
                Debug.LogErrorFormat("Failed to retrieve language info. Defaulting language settings.");
                OnInit_Complete();
            }
        }, true);
    }

    /// <summary>
    /// Sets the server manager to its initialized state.
    /// </summary>
    private void OnInit_Complete() {
        // Cleared before Initialized is set, so Init stays blocked at every point of the sequence.
        initializing = false;
        Initialized = true;
    }

    /// <summary>
    /// This is the response for binding a Facebook Login credential to an
    /// existing account. If the binding already exists on another account, the
    /// data for that account will be loaded and the new account will be deleted.
    /// It could also be that the user made a new account and this is the new
    /// user and their binding. The way to distinguish is to store the most recent
    /// username or the credential.
    /// </summary>
    private void FB_OnLoginBound(AuthenticationResponseModel response) {
        // When the credential is already bound to another account, this one is logged out so the
        // game can restart on the other account. The handler is not called on that path.
        switch (response.Status) {
            case ResponseTypes.FAILED_BINDING_EXISTS:
                Accounts.Logout(FB_OnLogout);
                break;
            case ResponseTypes.SUCCESS:
                if (facebookBindingHandler != null) facebookBindingHandler(true);
                break;
            default:
                if (facebookBindingHandler != null) facebookBindingHandler(false);
                break;
        }
    }

    private void FB_OnLogout(ResponseTypes response) {
        if (response == ResponseTypes.SUCCESS) {
            // Local player data is cleared and Facebook is saved as the login method, so the
            // restart logs in through the existing binding.
            Player.SetData(null);
            LoginInfo info = new LoginInfo();
            info.Method = (int)AuthenticationMethods.Facebook;
            Utils.SaveLocal<LoginInfo>("login", info, FB_OnLoginInfoSaved);
        }
    }

    /// <summary>
    /// The service shuts down even if the save failed.
    /// </summary>
    private void FB_OnLoginInfoSaved(string container, bool success) {
        Manager.Shutdown(FB_OnYou42Shutdown);
    }

    /// <summary>
    /// Reloading the loading scene lets Start see the shutdown, clear Initialized, and sign in
    /// again.
    /// </summary>
    private void FB_OnYou42Shutdown() {
        UnityEngine.SceneManagement.SceneManager.LoadScene("UI_Loading");
    }


    /// <summary>
    /// Duplicate level ids are logged and skipped, so the first container loaded wins.
    /// </summary>
    void AddLevel(LevelMetadata level) {
        if (CritterEscape.Levels.ContainsKey(level.LevelId)) {
            Debug.LogFormat("Failed to add duplicate id [{0}] with chapter [{1}] and index [{2}]", level.LevelId, level.ChapterId, level.Index);
        }
        else {
            CritterEscape.Levels.Add(level.LevelId, level);
        }
    }
    #endregion
}
