// The host's table, menus: UI_About, UI_Media, UI_Costumes, UI_ChapterSelect, UI_LevelSelect, UI_Tally and the modals they load by path.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static partial void RegisterMenus()
    {
        EngineHost.RegisterScene("UI_About", () => new GameObject("UI_About").AddComponent<AboutMenu>());
        EngineHost.RegisterScene("UI_Media", BuildMedia);
        EngineHost.RegisterScene("UI_Costumes", BuildCostumes);
        EngineHost.RegisterScene("UI_ChapterSelect", BuildChapterSelect);
        EngineHost.RegisterScene("UI_LevelSelect", BuildLevelSelect);
        EngineHost.RegisterScene("UI_Tally", BuildTally);

        EngineHost.RegisterPrefab("UI\\Modal_Settings", () => new GameObject("Modal_Settings").AddComponent<Modal_Settings>().gameObject);
        EngineHost.RegisterPrefab("UI\\Modal_Support", BuildSupport);
        EngineHost.RegisterPrefab("UI\\ComicMenu", () => new GameObject("ComicMenu").AddComponent<ComicMenu>().gameObject);
    }

    #region Menus

    /// <summary>The media items in story order: a movie by name or a comic by id, and the level that opens it.</summary>
    static void BuildMedia()
    {
        GameObject root = new GameObject("UI_Media");
        root.AddComponent<MediaMenu>();
        object[,] items =
        {
            { "intro", 0 }, { "1", 0 }, { "2", 1 }, { "3", 13 }, { "chapter2", 53 }, { "4", 62 },
            { "5", 67 }, { "chapter3", 73 }, { "6", 85 }, { "7", 97 }, { "8", 108 }, { "outro", 108 },
        };
        for (int i = 0; i < items.GetLength(0); i++)
        {
            MediaMenuItem item = MenuParts.Child<MediaMenuItem>(root.transform, "Media_" + items[i, 0]);
            item.MediaId = (string)items[i, 0];
            item.IsVideo = !int.TryParse(item.MediaId, out _);
            item.LevelRequirement = (int)items[i, 1];
        }
    }

    static void BuildCostumes()
    {
        CostumeMenu menu = new GameObject("UI_Costumes").AddComponent<CostumeMenu>();
        menu.Critter = MenuParts.Child<CostumeCritter>(menu.transform, "Critter");
        menu.Critter.Critter = MenuParts.Child<Animation>(menu.Critter.transform, "Model").gameObject;

        // The grid entry: the costume's image, the lock and the equipped marker.
        menu.Template_Costume = MenuParts.Child(MenuParts.Child(menu.transform, "Grid").transform, "Template_Costume");
        MenuParts.Child<RawImage>(menu.Template_Costume.transform, "Image");
        MenuParts.Child(menu.Template_Costume.transform, "Locked");
        MenuParts.Child(menu.Template_Costume.transform, "Equipped").SetActive(false);

        menu.Panel_Info = MenuParts.Child<RectTransform>(menu.transform, "Panel_Info");
        menu.Text_Name = MenuParts.Label(menu.Panel_Info, "Text_Name");
        menu.Text_Description = MenuParts.Label(menu.Panel_Info, "Text_Description");
        menu.Text_BonusDescription = MenuParts.Label(menu.Panel_Info, "Text_BonusDescription");
        menu.Panel_Locked = MenuParts.Child(menu.Panel_Info, "Panel_Locked");
        menu.Text_UnlockDescription = MenuParts.Label(menu.Panel_Locked.transform, "Text_UnlockDescription");
        menu.Text_UnlockProgress = MenuParts.Child<Text>(menu.Panel_Locked.transform, "Text_UnlockProgress");
        menu.Slider_UnlockProgress = MenuParts.Child<Slider>(menu.Panel_Locked.transform, "Slider_UnlockProgress");
        menu.Panel_Unlocked = MenuParts.Child(menu.Panel_Info, "Panel_Unlocked");
        menu.Panel_Unlocked_Equip = MenuParts.Child(menu.Panel_Unlocked.transform, "Panel_Unlocked_Equip");
        menu.Panel_Unlocked_Equipped = MenuParts.Child(menu.Panel_Unlocked.transform, "Panel_Unlocked_Equipped");
    }

    /// <summary>The pages: the chapter 1-3 tiles (2 and 3 unlocked by a rewarded video) and Grassy Hill.</summary>
    static void BuildChapterSelect()
    {
        ChapterSelectMenu menu = new GameObject("UI_ChapterSelect").AddComponent<ChapterSelectMenu>();
        menu.controller = MenuParts.Child<HorizontalScrollSnap>(menu.transform, "Chapters");
        for (int id = 1; id <= 3; id++)
        {
            ChapterSelectMenuChapter tile = MenuParts.Child<ChapterSelectMenuChapter>(menu.controller.transform, "Chapter" + id);
            tile.ChapterId = id;
            tile.LockedPanel = MenuParts.Child(tile.transform, "LockedPanel");
            if (id > 1)
            {
                IAPButton unlock = MenuParts.Child<IAPButton>(tile.LockedPanel.transform, "Unlock_Chapter" + id);
                unlock.productId = "chapter" + id;
                tile.PurchaseButton = unlock.gameObject;
            }
        }
        Transform grassyHill = MenuParts.Child(menu.controller.transform, "GrassyHill").transform;
        menu.GrassyHill_Locked = MenuParts.Child(grassyHill, "GrassyHill_Locked");
        menu.GrassyHill_Item1_Owned = MenuParts.Child(menu.GrassyHill_Locked.transform, "GrassyHill_Item1_Owned");
        menu.GrassyHill_Item2_Owned = MenuParts.Child(menu.GrassyHill_Locked.transform, "GrassyHill_Item2_Owned");
        menu.GrassyHill_Item3_Owned = MenuParts.Child(menu.GrassyHill_Locked.transform, "GrassyHill_Item3_Owned");
        menu.GrassyHill_Butterflies = MenuParts.Child<Text>(grassyHill, "GrassyHill_Butterflies");
    }

    /// <summary>The panels (pages) are made from PanelTemplate, under the scroll; the level buttons from LevelTemplate.</summary>
    static void BuildLevelSelect()
    {
        LevelSelectMenu menu = new GameObject("UI_LevelSelect").AddComponent<LevelSelectMenu>();
        menu.Text_Title = MenuParts.Label(menu.transform, "Text_Title");
        menu.controller = MenuParts.Child<HorizontalScrollSnap>(menu.transform, "Pages");
        menu.PanelTemplate = MenuParts.Child(menu.controller.transform, "PanelTemplate");
        LevelSelectMenuLevel level = MenuParts.Child<LevelSelectMenuLevel>(menu.transform, "LevelTemplate");
        level.LevelText = MenuParts.Child<Text>(level.transform, "LevelText");
        // A star sits in a slot of its own: the bonus chapter hides the outer slots.
        level.Star1 = MenuParts.Child<Image>(MenuParts.Child(level.transform, "Slot1").transform, "Star1");
        level.Star2 = MenuParts.Child<Image>(MenuParts.Child(level.transform, "Slot2").transform, "Star2");
        level.Star3 = MenuParts.Child<Image>(MenuParts.Child(level.transform, "Slot3").transform, "Star3");
        menu.LevelTemplate = level.gameObject;
    }

    static void BuildTally()
    {
        TallyMenu menu = new GameObject("UI_Tally").AddComponent<TallyMenu>();
        menu.Intro = MenuParts.Child<TallyIntro>(menu.transform, "Intro");
        menu.Intro.Critter = MenuParts.Child<Animation>(menu.Intro.transform, "Critter").gameObject;
        menu.Text_Chapter = MenuParts.Label(menu.transform, "Text_Chapter");
        menu.Text_Result = MenuParts.Label(menu.transform, "Text_Result");
    }

    /// <summary>The form (report types, email, report) and the result view.</summary>
    static GameObject BuildSupport()
    {
        Modal_Support modal = new GameObject("Modal_Support").AddComponent<Modal_Support>();
        modal.RequestForm = MenuParts.Child(modal.transform, "RequestForm").transform;
        modal.SelectedType = MenuParts.Child<Text>(modal.RequestForm, "SelectedType");
        modal.DropdownOptions = MenuParts.Child(modal.RequestForm, "DropdownOptions");
        // Beside the options panel: Awake hides that panel before it fills the list from the template.
        modal.Template_SupportType = MenuParts.Child(modal.RequestForm, "Template_SupportType");
        MenuParts.Child<Text>(modal.Template_SupportType.transform, "Text");
        modal.RequestEmail = MenuParts.Child<InputField>(modal.RequestForm, "RequestEmail");
        modal.RequestContent = MenuParts.Child<InputField>(modal.RequestForm, "RequestContent");
        modal.RequestSubmitted = MenuParts.Child(modal.transform, "RequestSubmitted").transform;
        modal.SubmittedText = MenuParts.Child<Text>(modal.RequestSubmitted, "SubmittedText");
        modal.SubmittedSubtext = MenuParts.Child<Text>(modal.RequestSubmitted, "SubmittedSubtext");
        return modal.gameObject;
    }

    #endregion

    #region Helpers

    /// <summary>Builds the parts of the menus' scene objects.</summary>
    static class MenuParts
    {
        public static GameObject Child(Transform parent, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go;
        }

        public static T Child<T>(Transform parent, string name) where T : Component
        {
            return Child(parent, name).AddComponent<T>();
        }

        /// <summary>A LocalizedText with its lists empty, as a scene loads them.</summary>
        public static LocalizedText Label(Transform parent, string name)
        {
            LocalizedText label = Child<LocalizedText>(parent, name);
            label.FormatOverrides = new List<LocalizedText.FormatOverride>();
            label.SizeOverrides = new List<LocalizedText.FontSizeOverride>();
            return label;
        }
    }

    #endregion
}
