// The host's table, levels: Level{N} and the prefabs that a level loads.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static partial void RegisterLevels()
    {
        foreach (Type level in typeof(Initializer).Assembly.GetTypes().Where(t => Regex.IsMatch(t.Name, @"^Level\d+$") && typeof(MonoBehaviour).IsAssignableFrom(t)))
        {
            EngineHost.RegisterScene(level.Name, () => Level(level));
        }

        EngineHost.RegisterPrefab("Prefabs/Player", () => Critter("Player").gameObject);
        EngineHost.RegisterPrefab("Prefabs/PlayerGH", () => Grassy(Critter("PlayerGH")));
        // LineDrawer's marker at the end of the line; it shows and hides the marker's renderer.
        EngineHost.RegisterPrefab("Prefabs/TargetPrefab", () => Put<MeshRenderer>(null, "TargetPrefab").gameObject);

        EngineHost.RegisterPrefab("UI/HUD", Hud);
        EngineHost.RegisterPrefab("UI/Modal_Prologue_ControlSelect", () => Put<Modal_Prologue_ControlSelect>(null, "Modal_Prologue_ControlSelect").gameObject);
        EngineHost.RegisterPrefab("UI/PreviewMenu", () =>
        {
            PreviewMenu preview = Put<PreviewMenu>(null, "PreviewMenu");
            preview.Preview_Type = Localized(preview, "Preview_Type");
            preview.Preview_Title = Localized(preview, "Preview_Title");
            preview.Preview_Description = Localized(preview, "Preview_Description");
            return preview.gameObject;
        });
        EngineHost.RegisterPrefab("UI/Tooltip", () =>
        {
            Tooltip tooltip = Put<Tooltip>(null, "Tooltip");
            tooltip.ContentPanel = Put<RectTransform>(tooltip, "ContentPanel").gameObject;
            Localized(tooltip.ContentPanel.transform, "Label");
            return tooltip.gameObject;
        });
    }

    /// <summary>
    /// Level{N}: the root with LevelScript and LevelN, the start point, the main camera, the floor that
    /// LineDrawer draws on and A* walks ("Pathfinding", layer 8, top at y 0), and the finish pad 10
    /// units ahead of the start. The prologue's scene (Level124) holds its three doors and a tooltip volume.
    /// </summary>
    static void Level(Type script)
    {
        GameObject root = new GameObject(script.Name);
        root.AddComponent<LevelScript>();
        Component level = root.AddComponent(script);
        Put<Transform>(null, "StartPoint").gameObject.tag = "StartPoint";
        Put<Camera>(null, "Main Camera").gameObject.tag = "MainCamera";

        BoxCollider floor = Put<BoxCollider>(null, "Pathfinding");
        floor.gameObject.layer = 8;
        floor.center = new Vector3(0f, -0.5f, 0f);
        floor.size = new Vector3(200f, 1f, 200f);

        BoxCollider pad = Put<BoxCollider>(null, "FinishPad");
        pad.gameObject.AddComponent<FinishPadTrigger>();
        Volume(pad, 10f);

        if (level is Level124 prologue)
        {
            prologue.ProDoor1 = Put<PRO_DoorScript>(null, "ProDoor1");
            prologue.ProDoor2 = Put<PRO_DoorScript>(null, "ProDoor2");
            prologue.ProDoor3 = Put<PRO_DoorScript>(null, "ProDoor3");
            PrologueTooltipTriggerScript tip = Put<PrologueTooltipTriggerScript>(null, "TooltipVolume");
            tip.TooltipId = 2;
            Volume(tip.gameObject.AddComponent<BoxCollider>(), 5f);
        }
    }

    /// <summary>A trigger box across the way at z, clear of the floor: the critter walking ahead enters it.</summary>
    static void Volume(BoxCollider box, float z)
    {
        box.isTrigger = true;
        box.size = new Vector3(6f, 2f, 2f);
        box.transform.position = new Vector3(0f, 1.5f, z);
    }

    /// <summary>
    /// The critter: CEPlayer on its character controller and seeker, at its Speed of a run; the models it finds by
    /// name (Critter, Hulk, MightyMuck: each animated, with a body renderer), the hat and bones on the
    /// critter model, the Trailbone its dash trail goes on, and the gas cloud it shows while gaseous.
    /// </summary>
    static CEPlayer Critter(string name)
    {
        CharacterController body = Put<CharacterController>(null, name);
        CEPlayer player = body.gameObject.AddComponent<CEPlayer>();
        player.CC = body;
        player.PathSeeker = body.gameObject.AddComponent<Seeker>();
        player.Speed = player.RunSpeed;
        Transform critter = Put<Animation>(player, "Critter").transform;
        player.PrimaryCritterRenderer = Put<MeshRenderer>(critter, "Body");
        player.Helmet = Put<MeshRenderer>(critter, "Helmet").gameObject;
        player.TriforceBone = Put<Transform>(critter, "TriforceBone");
        player.ZapBone = Put<Transform>(critter, "ZapBone");
        Put<MeshRenderer>(Put<Animation>(player, "Hulk"), "Body");
        Put<MeshRenderer>(Put<Animation>(player, "MightyMuck"), "Body");
        Put<Transform>(player, "Trailbone");
        MeshRenderer gas = Put<MeshRenderer>(player, "pGaseous");
        gas.enabled = false;
        player.pGaseous = gas.gameObject;
        return player;
    }

    /// <summary>Chapter 6's critter also has the hand (tag PlayerHand) that catches butterflies.</summary>
    static GameObject Grassy(CEPlayer player)
    {
        SphereCollider hand = Put<SphereCollider>(player.transform.Find("Critter"), "Hand");
        hand.isTrigger = true;
        hand.gameObject.tag = "PlayerHand";
        return player.gameObject;
    }

    /// <summary>
    /// The HUD canvas: the play, pause and help panels with what HUD sets on each, and the enemy
    /// pointer template.
    /// </summary>
    static GameObject Hud()
    {
        GameObject root = Put<RectTransform>(null, "HUD").gameObject;
        root.AddComponent<Canvas>();
        HUD hud = root.AddComponent<HUD>();
        Transform play = Put<RectTransform>(hud, "Panel_Play");
        hud.Panel_Play = play.gameObject;
        hud.Challenge_Text = Localized(play, "Challenge_Text");
        hud.Challenge_Progress = Put<Text>(play, "Challenge_Progress");
        hud.Button_Pause = Put<Image>(play, "Button_Pause").gameObject;

        Transform pause = Put<RectTransform>(hud, "Panel_Pause");
        hud.Panel_Pause = pause.gameObject;
        hud.Pause_Chapter = Localized(pause, "Pause_Chapter");
        hud.Pause_Level = Put<Text>(pause, "Pause_Level");
        hud.Pause_ChallengeName = Localized(pause, "Pause_ChallengeName");
        hud.Pause_ChallengeDescription = Localized(pause, "Pause_ChallengeDescription");
        hud.Pause_Muted = Put<Image>(pause, "Pause_Muted");

        Transform help = Put<RectTransform>(hud, "Panel_Help");
        hud.Panel_Help = help.gameObject;
        hud.Help_Draw1 = Put<Image>(help, "Help_Draw1").gameObject;
        hud.Help_Draw2 = Put<Image>(help, "Help_Draw2").gameObject;
        hud.Help_Drag1 = Put<Image>(help, "Help_Drag1").gameObject;
        hud.Help_Drag2 = Put<Image>(help, "Help_Drag2").gameObject;

        hud.Template_EnemyPointer = Put<HUDEnemyPointer>(hud, "Template_EnemyPointer").gameObject;
        return hud.gameObject;
    }
}
