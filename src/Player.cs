/*
 * Holds the player's profile in static state: a PlayerData record (settings, current level, items,
 * costume progress) and a LevelDataContainer of per-level progress. Each is created lazily by
 * GenerateData or replaced through SetData and SetLevels. Mutators change the in-memory objects
 * and raise one of two dirty flags; Save then writes only the flagged halves, bumping each one's
 * Version, to local storage and, when authenticated, to the cloud. Star counts and unlock checks
 * combine the player's level records with the CritterEscape level and chapter tables, while
 * camera, sound and zoom settings go straight to PlayerPrefs instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Norvelia.Core.Shared.Models.Client;

public static class Player
{
    public static CEPlayer Object;

    /// <summary>
    /// Null until SetData or the first read of Data; after that the getter keeps it non-null.
    /// </summary>
    private static PlayerData _data;

    private static LevelDataContainer _levels;

    /// <summary>
    /// Dirty flags: each mutator of the matching half sets one, and save_Data or save_Levels clears
    /// it just before writing, so an unchanged half is never rewritten.
    /// </summary>
    private static bool _data_updated;

    private static bool _levels_updated;

    /// <summary>
    /// Builds the default profile on first access, so callers can read members without a null
    /// check.
    /// </summary>
    public static PlayerData Data
    {
        get
        {
            if (_data == null)
            {
                GenerateData();
            }

            return _data;
        }
    }

    /// <summary>
    /// Repairs a loaded record whose list is null; the new empty list is not marked dirty, so it is
    /// only saved alongside a later change.
    /// </summary>
    public static List<AchievementData> Achievements
    {
        get
        {
            if (Data.Achievements == null)
            {
                Data.Achievements = new List<AchievementData>();
            }
            return Data.Achievements;
        }
    }

    /// <summary>
    /// A container without a list is rebuilt by GenerateData with levels 0 and 1.
    /// </summary>
    public static List<LevelData> Levels
    {
        get
        {
            if (_levels == null || _levels.Levels == null)
            {
                GenerateData();
            }

            return _levels.Levels;
        }
    }

    /// <summary>
    /// Each half is written only if its dirty flag is set, so calling Save after every change costs
    /// nothing when nothing changed.
    /// </summary>
    public static void Save()
    {
        save_Data();
        save_Levels();
    }

    private static void save_Data()
    {
        if (!_data_updated) { return; }

        _data_updated = false;

        // Version is incremented before the write, so a profile at version 4 is stored as 5.
        _data.Version++;

        // The local copy is written on every save; the callback only logs the outcome, and a
        // failure leaves the flag cleared, so nothing is rewritten until the next change.
        Norvelia.Data.Utils.SaveLocal("data", _data, (container, success) =>
        {
            Debug.LogFormat("Account Local Save [{0}]", success ? "Success" : "Failed");
        });

        // When not signed in, only the local copy is updated.
        if (Norvelia.Manager.Authenticated)
        {
            Norvelia.Data.Save(Norvelia.Data.DataTypes.Cloud, "data", _data, (container, success) =>
            {
                Debug.LogFormat("Account Cloud Save [{0}]", success ? "Success" : "Failed");
            });
        }
    }

    private static void save_Levels()
    {
        if (!_levels_updated) { return; }

        _levels_updated = false;

        _levels.Version++;

        // Level saves pass no callback, so their outcome is not logged.
        Norvelia.Data.Utils.SaveLocal("levels", _levels, null);

        if (Norvelia.Manager.Authenticated)
        {
            Norvelia.Data.Save(Norvelia.Data.DataTypes.Cloud, "levels", _levels, null);
        }
    }

    /// <summary>
    /// Fills in only the halves that are still null (or a level container's null list), so calling it
    /// after SetData or SetLevels keeps the loaded values.
    /// </summary>
    public static void GenerateData()
    {
        if (_data == null)
        {
            _data = new PlayerData
            {
                ActiveCostume = 0,
                CurrentLanguage = (int)Languages.English,
                CurrentLevel = 0,
                HasBeenReviewed = false,
                Items = new List<int>(),
                ReviewRequestCounter = 0,
                ControlScheme = (int)CritterEscape.ControlSchemes.PathDrawing,
                TotalButterfliesCollected = 0,
                TotalLevelsCompleted = 0,
                TotalChallengesCompleted = 0,
                TotalDistanceTraveled = 0,
                Achievements = new List<AchievementData>(),
                Version = 1
            };
        }

        if (_levels == null || _levels.Levels == null)
        {
            // A fresh profile starts with levels 0 and 1 unlocked and with no progress recorded; a
            // loaded container without a level list gets the same, and keeps its version.
            _levels = new LevelDataContainer
            {
                Levels = new List<LevelData>
                {
                    new LevelData { Id = 0 },
                    new LevelData { Id = 1 }
                },

                Version = _levels == null ? 1 : _levels.Version
            };
        }
    }

    /// <summary>
    /// Looks for the level in the current chapter with the smallest Index above the current one;
    /// with Indexes 0, 1, 2 and current Index 1 it returns the Index-2 level. At the end of a
    /// chapter it moves to the first level of the chapter's NextChapter, but only if that id is
    /// positive and the player already holds a record in that chapter; otherwise it returns -1.
    /// </summary>
    public static int NextLevel
    {
        get
        {
            var level = CritterEscape.GetLevelData(Data.CurrentLevel);

            var next = CritterEscape.Levels.Values.Where(l => l.ChapterId == level.ChapterId && l.Index > level.Index).OrderBy(l => l.Index).FirstOrDefault();

            if (next == null)
            {
                var chapter = CritterEscape.GetChapterData(level.ChapterId);

                var nextChapter = chapter.NextChapter;

                if (nextChapter > 0 && ChapterUnlocked(nextChapter))
                {
                    return FirstLevelOfChapter(nextChapter);
                }
                else
                {
                    return -1;
                }
            }

            return next.LevelId;
        }
    }

    /// <summary>
    /// Counts up to three stars per recorded level in chapters 1 to 5: one each for completion, the
    /// crystal and the challenge.
    /// </summary>
    public static int StarsCollected
    {
        get { return Levels.Where(l => CritterEscape.Levels[l.Id].ChapterId >= 1 && CritterEscape.Levels[l.Id].ChapterId <= 5).Sum(c => (c.Completed ? 1 : 0) + (c.CrystalFound ? 1 : 0) + (c.ChallengeCompleted ? 1 : 0)); }
    }

    /// <summary>
    /// Chapters 1 to 4 offer three stars per level and chapter 5 one per level; 40 levels in
    /// chapters 1 to 4 plus 5 in chapter 5 give 125.
    /// </summary>
    public static int StarsAvailable
    {
        get { return CritterEscape.Levels.Values.Where(l => l.ChapterId >= 1 && l.ChapterId <= 4).Count() * 3 + CritterEscape.Levels.Values.Where(l => l.ChapterId >= 1 && l.ChapterId == 5).Count(); }
    }

    #region Level

    public static int CurrentLevel
    {
        get { return Data.CurrentLevel; }
        set { Data.CurrentLevel = value; _data_updated = true; }
    }

    public static int CurrentChapter
    {
        // Falls back to chapter 0 when the table is not loaded or the current level is not in it.
        get { return CritterEscape.Levels == null || !CritterEscape.Levels.ContainsKey(Data.CurrentLevel) ? 0 : CritterEscape.Levels[Data.CurrentLevel].ChapterId; }
        // The value is a chapter id and is stored as that chapter's first level.
        set
        {
            if (CritterEscape.Levels == null)
            {
                Debug.LogFormat("Unable to set current chapter to [{0}] because that chapter does not exist.", value);
                return;
            }

            if (!CritterEscape.Levels.Values.Any(l => l.ChapterId == value))
            {
                Debug.LogFormat("Unable to set current chapter to [{0}] because that chapter does not contain any levels.", value);
                return;
            }

            // Stores the lowest-Index level of that chapter, so reading CurrentChapter back yields
            // the same id.
            Data.CurrentLevel = FirstLevelOfChapter(value);
            _data_updated = true;
        }
    }

    /// <summary>
    /// Camera values live in PlayerPrefs under per-axis keys, default zero, and are saved
    /// immediately on set; they are not part of PlayerData, so Save and the cloud copy never carry
    /// them.
    /// </summary>
    public static Vector3 CameraOffset
    {
        get { return new Vector3(PlayerPrefs.GetFloat("cox", 0), PlayerPrefs.GetFloat("coy", 0), PlayerPrefs.GetFloat("coz", 0)); }
        set { PlayerPrefs.SetFloat("cox", value.x); PlayerPrefs.SetFloat("coy", value.y); PlayerPrefs.SetFloat("coz", value.z); PlayerPrefs.Save(); }
    }

    public static Vector3 CameraTilt
    {
        get { return new Vector3(PlayerPrefs.GetFloat("ctx", 0), PlayerPrefs.GetFloat("cty", 0), PlayerPrefs.GetFloat("ctz", 0)); }
        set { PlayerPrefs.SetFloat("ctx", value.x); PlayerPrefs.SetFloat("cty", value.y); PlayerPrefs.SetFloat("ctz", value.z); PlayerPrefs.Save(); }
    }


    #endregion


    #region Costumes

    public static int ActiveCostume
    {
        get { return Data == null ? 0 : Data.ActiveCostume; }
        set
        {
            if (Data == null) { return; }
            Data.ActiveCostume = value;
            _data_updated = true;
        }
    }

    #endregion


    #region Settings

    public static CritterEscape.ControlSchemes ControlScheme
    {
        get { return Data == null ? CritterEscape.ControlSchemes.PathDrawing : (CritterEscape.ControlSchemes)Data.ControlScheme; }
        set { Data.ControlScheme = (int)value; _data_updated = true; }
    }

    /// <summary>
    /// Flags are stored as floats 1 or 0; sound defaults to unmuted and music to enabled when the
    /// key is absent.
    /// </summary>
    public static bool Muted
    {
        get { return PlayerPrefs.GetFloat("sse", 0) == 1; }
        set { PlayerPrefs.SetFloat("sse", value ? 1 : 0); PlayerPrefs.Save(); }
    }

    public static bool MusicEnabled
    {
        get { return PlayerPrefs.GetFloat("sme", 1) == 1; }
        set { PlayerPrefs.SetFloat("sme", value ? 1 : 0); PlayerPrefs.Save(); }
    }

    /// <summary>
    /// Zoom defaults to 2 until set.
    /// </summary>
    public static float CameraZoom
    {
        get { return PlayerPrefs.GetFloat("cz", 2); }
        set { PlayerPrefs.SetFloat("cz", value); PlayerPrefs.Save(); }
    }


    #endregion

    /// <summary>
    /// Replaces the record without setting the dirty flag, so loaded data is not written back until
    /// something changes it.
    /// </summary>
    public static void SetData(PlayerData data)
    {
        _data = data;
    }

    /// <summary>
    /// Same rule as SetData; a container whose list is null is rebuilt on the next read of Levels.
    /// </summary>
    public static void SetLevels(LevelDataContainer data)
    {
        _levels = data;
    }

    /// <summary>
    /// Costume 0 is always owned. Other costumes share their id with an achievement entry and are
    /// owned once its Progress reaches the costume's UnlockRequirement, so with a requirement of 10
    /// a progress of 9 is not enough and 10 is.
    /// </summary>
    public static bool HasCostume(int id)
    {
        if (id == 0) { return true; }

        return Achievements.Any(a => a.Id == id && a.Progress >= CritterEscape.Costumes[id].UnlockRequirement);
    }

    /// <summary>
    /// Returns 0 when there is no entry yet for that id.
    /// </summary>
    public static int CostumeUnlockProgress(int id)
    {
        if (Achievements == null) { return 0; }
        if (!Achievements.Any(a => a.Id == id)) { return 0; }
        return Achievements.FirstOrDefault(a => a.Id == id).Progress;
    }

    /// <summary>
    /// A zero amount returns without creating an entry or dirtying the data; any other amount,
    /// negative included, is added, and a missing entry is created holding just that amount.
    /// </summary>
    public static void UpdateCostumeUnlockProgress(int id, int amountToAdd)
    {
        if (Achievements == null) { return; }
        if (amountToAdd == 0) { return; }

        var costumeProgress = Achievements.FirstOrDefault(a => a.Id == id);

        if (costumeProgress == null)
        {
            Achievements.Add(new AchievementData { Id = id, Progress = amountToAdd });
        }
        else
        {
            costumeProgress.Progress += amountToAdd;
        }

        _data_updated = true;
    }

    /// <summary>
    /// Unlike the update, this marks the data dirty even when the amount equals the stored one.
    /// </summary>
    public static void SetCostumeUnlockProgress(int id, int amount)
    {
        if (Achievements == null) { return; }

        var costumeProgress = Achievements.FirstOrDefault(a => a.Id == id);

        if (costumeProgress == null)
        {
            Achievements.Add(new AchievementData { Id = id, Progress = amount });
        }
        else
        {
            costumeProgress.Progress = amount;
        }

        _data_updated = true;
    }

    /// <summary>
    /// Chapter 5 levels unlock by stars: total stars divided by 12, rounded down, must reach the
    /// level's Index, so 30 stars unlock Index 0 to 2. Other levels count as unlocked as soon as a
    /// record exists for them, whatever its progress.
    /// </summary>
    public static bool LevelUnlocked(int id)
    {
        if (CritterEscape.AllLevelsArePlayable) { return true; }
        if (CritterEscape.Levels[id].ChapterId == 5)
        {
            return StarsCollected / 12 >= CritterEscape.Levels[id].Index;
        }
        return Levels.Any(l => l.Id == id);
    }

    public static bool LevelCompleted(int id)
    {
        return Levels.Any(l => l.Id == id && l.Completed);
    }

    public static bool LevelCrystalCollected(int id)
    {
        return Levels.Any(l => l.Id == id && l.CrystalFound);
    }

    public static bool LevelChallengeCompleted(int id)
    {
        return Levels.Any(l => l.Id == id && l.ChallengeCompleted);
    }

    /// <summary>
    /// A chapter counts as unlocked when any recorded level belongs to it.
    /// </summary>
    public static bool ChapterUnlocked(int id)
    {
        if (CritterEscape.Levels == null) { return false; }
        return Levels.Any(l => CritterEscape.Levels[l.Id].ChapterId == id);
    }

    /// <summary>
    /// Expects the chapter to contain at least one level; the CurrentChapter setter checks this
    /// before calling.
    /// </summary>
    public static int FirstLevelOfChapter(int chapterId)
    {
        return CritterEscape.Levels.Values.Where(l => l.ChapterId == chapterId).OrderBy(l => l.Index).FirstOrDefault().LevelId;
    }

    public static int StarsCollectedForChapter(int chapterId)
    {
        return Levels.Where(l => CritterEscape.Levels[l.Id].ChapterId == chapterId).Sum(c => (c.Completed ? 1 : 0) + (c.CrystalFound ? 1 : 0) + (c.ChallengeCompleted ? 1 : 0));
    }

    /// <summary>
    /// Gives 0 to 3 for a level with one record, and 0 when it has none.
    /// </summary>
    public static int StarsCollectedForLevel(int levelId)
    {
        return Levels.Where(l => l.Id == levelId).Sum(c => (c.Completed ? 1 : 0) + (c.CrystalFound ? 1 : 0) + (c.ChallengeCompleted ? 1 : 0));
    }

    /// <summary>
    /// Mirrors StarsAvailable per chapter; ids outside 1 to 5 give 0. A chapter 2 with 8 levels
    /// gives 24, a chapter 5 with 8 levels gives 8.
    /// </summary>
    public static int StarsAvailableForChapter(int chapterId)
    {
        if (chapterId == 5)
        {
            return CritterEscape.Levels.Values.Where(l => l.ChapterId == chapterId).Count();
        }
        else if (chapterId > 0 && chapterId < 5)
        {
            return CritterEscape.Levels.Values.Where(l => l.ChapterId == chapterId).Count() * 3;
        }

        return 0;
    }

    public static void UpdateCurrentLevelProgress()
    {
        UpdateLevelProgress(CurrentLevel);
    }

    /// <summary>
    /// Records a finished run: Completed is always set, and the crystal and challenge bits are
    /// added from CritterEscape's flags for the run. Existing bits are never cleared, so replaying
    /// without the crystal keeps an earlier CrystalFound.
    /// </summary>
    public static void UpdateLevelProgress(int id)
    {
        var level = Levels.Where(l => l.Id == id).FirstOrDefault();

        if (level != null)
        {
            var progress = (LevelProgress)level.Progress;

            if (CritterEscape.ChallengeCompleted && (progress & LevelProgress.ChallengeCompleted) != LevelProgress.ChallengeCompleted)
            {
                progress |= LevelProgress.ChallengeCompleted;
                _levels_updated = true;
            }

            if (CritterEscape.FoundCrystal && (progress & LevelProgress.CrystalFound) != LevelProgress.CrystalFound)
            {
                progress |= LevelProgress.CrystalFound;
                _levels_updated = true;
            }

            if ((progress & LevelProgress.Completed) != LevelProgress.Completed)
            {
                progress |= LevelProgress.Completed;
                _levels_updated = true;
            }

            // The write-back is gated on the shared dirty flag, which may already be set by an
            // earlier unsaved change; the bits written then still only add to the stored ones.
            if (_levels_updated)
            {
                level.Progress = (int)progress;
            }
        }
        else
        {
            // A level with no record gets one created already completed, which also makes it count
            // as unlocked for LevelUnlocked.
            var progress = LevelProgress.Completed;

            if (CritterEscape.ChallengeCompleted)
            {
                progress |= LevelProgress.ChallengeCompleted;
            }

            if (CritterEscape.FoundCrystal)
            {
                progress |= LevelProgress.CrystalFound;
            }

            Levels.Add(new LevelData { Id = id, Progress = (int)progress });
            _levels_updated = true;
        }

    }

    public static void SetCurrentLevelProgress(int progress)
    {
        SetLevelProgress(CurrentLevel, progress);
    }

    /// <summary>
    /// Overwrites the whole bit set, so it can clear bits that UpdateLevelProgress would keep; an
    /// equal value leaves the flag untouched.
    /// </summary>
    public static void SetLevelProgress(int id, int progress)
    {
        var level = Levels.Where(l => l.Id == id).FirstOrDefault();
        if (level != null)
        {
            if (level.Progress != progress)
            {
                level.Progress = progress;
                _levels_updated = true;
            }
        }
        else
        {
            Levels.Add(new LevelData { Id = id, Progress = progress });
            _levels_updated = true;
        }
    }

    /// <summary>
    /// Unknown ids and levels that already have a record are ignored; a new record starts with no
    /// progress.
    /// </summary>
    public static void UnlockLevel(int id)
    {
        if (!CritterEscape.Levels.ContainsKey(id)) { return; }

        if (Levels.Any(l => l.Id == id)) { return; }

        Levels.Add(new LevelData { Id = id });
        _levels_updated = true;
    }

    /// <summary>
    /// Does nothing when the chapter is unknown or already holds any record; otherwise it unlocks
    /// only the chapter's lowest-Index level.
    /// </summary>
    public static void UnlockChapter(int id)
    {
        if (!CritterEscape.Chapters.ContainsKey(id)) { return; }

        if (Levels.Any(l => CritterEscape.Levels[l.Id].ChapterId == id)) { return; }

        Levels.Add(new LevelData { Id = CritterEscape.Levels.Values.Where(l => l.ChapterId == id).OrderBy(l => l.Index).FirstOrDefault().LevelId });
        _levels_updated = true;
    }

    public static bool HasItem(int id)
    {
        if (Data.Items == null) { return false; }
        return Data.Items.Contains(id);
    }

    /// <summary>
    /// By default an id already present is skipped without dirtying the data; allowDuplicates lets
    /// the same id be added again.
    /// </summary>
    public static void AddItem(int id, bool allowDuplicates = false)
    {
        if (Data.Items == null) { Data.Items = new List<int>(); }

        if (!allowDuplicates && Data.Items.Contains(id)) { return; }

        Data.Items.Add(id);
        _data_updated = true;
    }




}
