// The host's table, start: UI_Loading, UI_Main and the modals that the start opens.
using UnityEngine;

public static partial class Scenes
{
    static partial void RegisterStart()
    {
        EngineHost.RegisterScene("UI_Loading", () => new GameObject("UI_Loading").AddComponent<LoadingScreen>());

        // UI_Main: the menu and the intro animation of two critters and a guard.
        EngineHost.RegisterScene("UI_Main", () =>
        {
            new GameObject("UI_Main").AddComponent<MainMenu>();
            MainIntroTransition intro = new GameObject("MainIntroTransition").AddComponent<MainIntroTransition>();
            intro.Critter1 = Put<Animation>(intro, "Critter1").gameObject;
            intro.Critter2 = Put<Animation>(intro, "Critter2").gameObject;
            intro.Guard = Put<Animation>(intro, "Guard").gameObject;
        });

        EngineHost.RegisterPrefab(@"UI\Modal_NeedsUpdate", () => new GameObject("Modal_NeedsUpdate").AddComponent<Modal_NeedsUpdate>().gameObject);
        EngineHost.RegisterPrefab(@"UI\Modal_OnlineOnly", () => new GameObject("Modal_OnlineOnly").AddComponent<Modal_OnlineOnly>().gameObject);
    }
}
