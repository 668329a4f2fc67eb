// The host's table, menus: UI_About, UI_Media, UI_Costumes, UI_ChapterSelect, UI_LevelSelect, UI_Tally and the modals they load by path.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Each scene name maps to a builder that creates its objects. The prefab paths here are
    /// written with backslashes, unlike the forward slashes in Scenes.Levels.cs.
    /// </summary>
    static partial void RegisterMenus()
    {
        // UI_About holds only the AboutMenu script on its root.
        EngineHost.RegisterScene("UI_About", () => new GameObject("UI_About").AddComponent<AboutMenu>());
        EngineHost.RegisterScene("UI_Media", BuildMedia);
        EngineHost.RegisterScene("UI_Costumes", BuildCostumes);
        EngineHost.RegisterScene("UI_ChapterSelect", BuildChapterSelect);
        EngineHost.RegisterScene("UI_LevelSelect", BuildLevelSelect);
        EngineHost.RegisterScene("UI_Tally", BuildTally);

        // Prefab builders return their root object, while scene builders only create objects.
        EngineHost.RegisterPrefab("UI\\Modal_Settings", BuildSettings);
        EngineHost.RegisterPrefab("UI\\Modal_Support", BuildSupport);
        EngineHost.RegisterPrefab("UI\\ComicMenu", () => new GameObject("ComicMenu").AddComponent<ComicMenu>().gameObject);
    }

    #region Menus

    /// <summary>The media items in story order: a movie by name or a comic by id, and the level that opens it.</summary>
    static void BuildMedia()
    {
        GameObject root = new GameObject("UI_Media");
        root.AddComponent<MediaMenu>();
        // Each row holds a media id and the level required for it. "chapter2" needs level 53 and
        // "3" needs level 13; "8" and "outro" share 108.
        object[,] items =
        {
            { "intro", 0 }, { "1", 0 }, { "2", 1 }, { "3", 13 }, { "chapter2", 53 }, { "4", 62 },
            { "5", 67 }, { "chapter3", 73 }, { "6", 85 }, { "7", 97 }, { "8", 108 }, { "outro", 108 },
        };
        for (int i = 0; i < items.GetLength(0); i++)
        {
            // Each item is a child of the root named Media_ plus its id, for example Media_intro.
            MediaMenuItem item = Put<MediaMenuItem>(root.transform, "Media_" + items[i, 0]);
            item.MediaId = (string)items[i, 0];
            // IsVideo comes from the id alone: "intro" fails int.TryParse and becomes a video,
            // while "3" parses and does not.
            item.IsVideo = !int.TryParse(item.MediaId, out _);
            // The table stores boxed ints, so the unboxing cast succeeds.
            item.LevelRequirement = (int)items[i, 1];
        }
    }

    static void BuildCostumes()
    {
        CostumeMenu menu = new GameObject("UI_Costumes").AddComponent<CostumeMenu>();
        // The preview critter's model is an Animation object under it.
        menu.Critter = Put<CostumeCritter>(menu.transform, "Critter");
        menu.Critter.Critter = Put<Animation>(menu.Critter.transform, "Model").gameObject;

        // The grid entry: the costume's image, the lock and the equipped marker.
        menu.Template_Costume = Child(Child(menu.transform, "Grid").transform, "Template_Costume");
        Put<RawImage>(menu.Template_Costume.transform, "Image");
        Child(menu.Template_Costume.transform, "Locked");
        // Equipped starts inactive, while Locked stays active.
        Child(menu.Template_Costume.transform, "Equipped").SetActive(false);

        // Panel_Info holds the name and description texts and both state panels. Only the locked
        // panel carries the unlock text, the progress count and the slider.
        menu.Panel_Info = Put<RectTransform>(menu.transform, "Panel_Info");
        menu.Text_Name = Localized(menu.Panel_Info, "Text_Name");
        menu.Text_Description = Localized(menu.Panel_Info, "Text_Description");
        menu.Text_BonusDescription = Localized(menu.Panel_Info, "Text_BonusDescription");
        menu.Panel_Locked = Child(menu.Panel_Info, "Panel_Locked");
        menu.Text_UnlockDescription = Localized(menu.Panel_Locked.transform, "Text_UnlockDescription");
        menu.Text_UnlockProgress = Put<Text>(menu.Panel_Locked.transform, "Text_UnlockProgress");
        menu.Slider_UnlockProgress = Put<Slider>(menu.Panel_Locked.transform, "Slider_UnlockProgress");
        menu.Panel_Unlocked = Child(menu.Panel_Info, "Panel_Unlocked");
        // Equip and Equipped are separate children of the unlocked panel.
        menu.Panel_Unlocked_Equip = Child(menu.Panel_Unlocked.transform, "Panel_Unlocked_Equip");
        menu.Panel_Unlocked_Equipped = Child(menu.Panel_Unlocked.transform, "Panel_Unlocked_Equipped");
    }

    /// <summary>The pages: the chapter 1-3 tiles (2 and 3 unlocked by a rewarded video) and Grassy Hill.</summary>
    static void BuildChapterSelect()
    {
        ChapterSelectMenu menu = new GameObject("UI_ChapterSelect").AddComponent<ChapterSelectMenu>();
        // The chapter tiles and GrassyHill are children of this scroll snap.
        menu.controller = Put<HorizontalScrollSnap>(menu.transform, "Chapters");
        for (int id = 1; id <= 3; id++)
        {
            ChapterSelectMenuChapter tile = Put<ChapterSelectMenuChapter>(menu.controller.transform, "Chapter" + id);
            tile.ChapterId = id;
            tile.LockedPanel = Child(tile.transform, "LockedPanel");
            // Only chapters 2 and 3 get an IAPButton, with product id "chapter2" or "chapter3",
            // inside their locked panel. Chapter 1's PurchaseButton stays unset.
            if (id > 1)
            {
                IAPButton unlock = Put<IAPButton>(tile.LockedPanel.transform, "Unlock_Chapter" + id);
                unlock.productId = "chapter" + id;
                tile.PurchaseButton = unlock.gameObject;
            }
        }
        // GrassyHill carries no script. Its three owned markers sit under GrassyHill_Locked, and
        // the butterfly text sits beside that panel.
        Transform grassyHill = Child(menu.controller.transform, "GrassyHill").transform;
        menu.GrassyHill_Locked = Child(grassyHill, "GrassyHill_Locked");
        menu.GrassyHill_Item1_Owned = Child(menu.GrassyHill_Locked.transform, "GrassyHill_Item1_Owned");
        menu.GrassyHill_Item2_Owned = Child(menu.GrassyHill_Locked.transform, "GrassyHill_Item2_Owned");
        menu.GrassyHill_Item3_Owned = Child(menu.GrassyHill_Locked.transform, "GrassyHill_Item3_Owned");
        menu.GrassyHill_Butterflies = Put<Text>(grassyHill, "GrassyHill_Butterflies");
    }

    /// <summary>The panels (pages) are made from PanelTemplate, under the scroll; the level buttons from LevelTemplate.</summary>
    static void BuildLevelSelect()
    {
        LevelSelectMenu menu = new GameObject("UI_LevelSelect").AddComponent<LevelSelectMenu>();
        menu.Text_Title = Localized(menu.transform, "Text_Title");
        menu.controller = Put<HorizontalScrollSnap>(menu.transform, "Pages");
        // PanelTemplate sits under the scroll, while LevelTemplate sits under the menu root.
        menu.PanelTemplate = Child(menu.controller.transform, "PanelTemplate");
        LevelSelectMenuLevel level = Put<LevelSelectMenuLevel>(menu.transform, "LevelTemplate");
        level.LevelText = Put<Text>(level.transform, "LevelText");
        // A star sits in a slot of its own: the bonus chapter hides the outer slots.
        level.Star1 = Put<Image>(Child(level.transform, "Slot1").transform, "Star1");
        level.Star2 = Put<Image>(Child(level.transform, "Slot2").transform, "Star2");
        level.Star3 = Put<Image>(Child(level.transform, "Slot3").transform, "Star3");
        menu.LevelTemplate = level.gameObject;
    }

    static void BuildTally()
    {
        TallyMenu menu = new GameObject("UI_Tally").AddComponent<TallyMenu>();
        // The tally intro's critter is an Animation object under it.
        menu.Intro = Put<TallyIntro>(menu.transform, "Intro");
        menu.Intro.Critter = Put<Animation>(menu.Intro.transform, "Critter").gameObject;
        menu.Text_Chapter = Localized(menu.transform, "Text_Chapter");
        menu.Text_Result = Localized(menu.transform, "Text_Result");
    }

    /// <summary>The language list: its template (a button with its label) in the list's panel.</summary>
    static GameObject BuildSettings()
    {
        Modal_Settings modal = new GameObject("Modal_Settings").AddComponent<Modal_Settings>();
        modal.Panel_SelectLanguage = Child(modal.transform, "Panel_SelectLanguage");
        // The language template sits inside the list panel, with one Text child for its label.
        modal.Template_Language = Child(modal.Panel_SelectLanguage.transform, "Template_Language");
        Put<Text>(modal.Template_Language.transform, "Text");
        return modal.gameObject;
    }

    /// <summary>The form (report types, email, report) and the result view.</summary>
    static GameObject BuildSupport()
    {
        Modal_Support modal = new GameObject("Modal_Support").AddComponent<Modal_Support>();
        // RequestForm and RequestSubmitted are sibling children of the modal root. The form holds
        // the type label, the options, the template and the two input fields; the submitted view
        // holds two texts.
        modal.RequestForm = Child(modal.transform, "RequestForm").transform;
        modal.SelectedType = Put<Text>(modal.RequestForm, "SelectedType");
        modal.DropdownOptions = Child(modal.RequestForm, "DropdownOptions");
        // Beside the options panel: Awake hides that panel before it fills the list from the template.
        modal.Template_SupportType = Child(modal.RequestForm, "Template_SupportType");
        Put<Text>(modal.Template_SupportType.transform, "Text");
        // Email and report content are separate InputFields on the form.
        modal.RequestEmail = Put<InputField>(modal.RequestForm, "RequestEmail");
        modal.RequestContent = Put<InputField>(modal.RequestForm, "RequestContent");
        modal.RequestSubmitted = Child(modal.transform, "RequestSubmitted").transform;
        modal.SubmittedText = Put<Text>(modal.RequestSubmitted, "SubmittedText");
        modal.SubmittedSubtext = Put<Text>(modal.RequestSubmitted, "SubmittedSubtext");
        return modal.gameObject;
    }

    #endregion
}
