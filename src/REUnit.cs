/*
 * Represents a game unit that keeps itself in the unit registry of REGame, optionally also under a
 * faction, and carries named numeric stats. OnInitialized adds it to the general registry,
 * SetFaction moves it between faction registries, and OnDestroyed removes it from both. The static
 * finders and the nearest-unit queries scan the lists REGame returns in order. Stats live in
 * STATS, and CreateStat must run for a name before any other stat call uses it, because those
 * calls index the dictionaries directly. SetStat and ModifyStat keep Current within Min..Max and
 * pass the real change to OnStatModified.
 */
using UnityEngine;
using System.Collections.Generic;

public class REUnit : REObject
{
    /// <summary>
    /// Only SetFaction sets this to true, and nothing in this class sets it back to false.
    /// </summary>
    [HideInInspector]
    public bool HasFaction;
    /// <summary>
    /// "None" means the unit is in no faction registry, so SetFaction does not try to unregister
    /// from it.
    /// </summary>
    [HideInInspector]
    public string Faction = "None";

    /// <summary>
    /// FindUnitOfType and FindAllUnitsOfType match this by exact, case-sensitive string equality.
    /// </summary>
    public string UnitType = "Generic";

    /// <summary>
    /// The outer key is the stat name. The inner keys are "Base", "Current", "Min" and "Max". Only
    /// CreateStat adds entries here.
    /// </summary>
    [HideInInspector]
    public Dictionary<string, Dictionary<string, float>> STATS = new Dictionary<string, Dictionary<string, float>>();

    public REUnit() { }

    /// <summary>
    /// Setting the same faction again does nothing. Going from "Red" to "Blue" calls
    /// UnRegisterUnit(ID, "Red") and then RegisterUnit(this, ID, "Blue"), so the unit is listed
    /// under one faction at a time.
    /// </summary>
    public void SetFaction(string theFaction)
    {
        if (theFaction != Faction)
        {
            if (Faction != "None")
            {
                REGame.GetGameInstanceObject().UnRegisterUnit(ID, Faction);
            }

            Faction = theFaction;
            HasFaction = true;

            REGame.GetGameInstanceObject().RegisterUnit(this, ID, Faction);
        }
    }

    /// <summary>
    /// Returns the first match in registry order, or null if no unit matches. Later units with the
    /// same name are never reached.
    /// </summary>
    public static REUnit FindUnitWithName(string internalName)
    {
        List<REUnit> units = REGame.GetGameInstanceObject().GetAllUnits();

        foreach (REUnit unit in units)
        {
            if (unit.InternalName == internalName)
            {
                return unit;
            }
        }

        return null;
    }
    /// <summary>
    /// Works the same as the overload above, but scans only the list REGame returns for the given
    /// faction.
    /// </summary>
    public static REUnit FindUnitWithName(string internalName, string ofFaction)
    {
        List<REUnit> units = REGame.GetGameInstanceObject().GetAllUnits(ofFaction);

        foreach (REUnit unit in units)
        {
            if (unit.InternalName == internalName)
            {
                return unit;
            }
        }

        return null;
    }
    /// <summary>
    /// Collects every match into a new list in registry order. The list is empty, not null, when
    /// nothing matches.
    /// </summary>
    public static List<REUnit> FindAllUnitsWithName(string internalName)
    {
        List<REUnit> returnList = new List<REUnit>();

        List<REUnit> units = REGame.GetGameInstanceObject().GetAllUnits();

        foreach (REUnit unit in units)
        {
            if (unit.InternalName == internalName)
            {
                returnList.Add(unit);
            }
        }

        return returnList;
    }
    public static List<REUnit> FindAllUnitsWithName(string internalName, string ofFaction)
    {
        List<REUnit> returnList = new List<REUnit>();

        List<REUnit> units = REGame.GetGameInstanceObject().GetAllUnits(ofFaction);

        foreach (REUnit unit in units)
        {
            if (unit.InternalName == internalName)
            {
                returnList.Add(unit);
            }
        }

        return returnList;
    }


    /// <summary>
    /// Uses the same first-match scan as FindUnitWithName, but compares UnitType instead of
    /// InternalName.
    /// </summary>
    public static REUnit FindUnitOfType(string theType)
    {
        List<REUnit> units = REGame.GetGameInstanceObject().GetAllUnits();

        foreach (REUnit unit in units)
        {
            if (unit.UnitType == theType)
            {
                return unit;
            }
        }

        return null;
    }
    public static REUnit FindUnitOfType(string theType, string ofFaction)
    {
        List<REUnit> units = REGame.GetGameInstanceObject().GetAllUnits(ofFaction);

        foreach (REUnit unit in units)
        {
            if (unit.UnitType == theType)
            {
                return unit;
            }
        }

        return null;
    }
    public static List<REUnit> FindAllUnitsOfType(string theType)
    {
        List<REUnit> returnList = new List<REUnit>();

        List<REUnit> units =  REGame.GetGameInstanceObject().GetAllUnits();
            
        foreach (REUnit unit in units)
        {
            if (unit.UnitType == theType)
            {
                returnList.Add(unit);
            }
        }

        return returnList;
    }
    public static List<REUnit> FindAllUnitsOfType(string theType, string ofFaction)
    {
        List<REUnit> returnList = new List<REUnit>();

        List<REUnit> units = REGame.GetGameInstanceObject().GetAllUnits(ofFaction);

        foreach (REUnit unit in units)
        {
            if (unit.UnitType == theType)
            {
                returnList.Add(unit);
            }
        }

        return returnList;
    }

    /// <summary>
    /// The int overload of Random.Range excludes its upper bound, so a count of 3 picks index 0, 1
    /// or 2. An empty list returns null instead of being indexed.
    /// </summary>
    public static REUnit GetRandomUnit()
    {
        List<REUnit> units = REGame.GetGameInstanceObject().GetAllUnits();

        if (units.Count > 0)
             return units[Random.Range(0, units.Count)];
        else
            return null;
    }
    public static REUnit GetRandomUnit(string ofFaction)
    {
        List<REUnit> units = REGame.GetGameInstanceObject().GetAllUnits(ofFaction);

        if (units.Count > 0)
            return units[Random.Range(0, units.Count)];
        else
            return null;
    }

    /// <summary>
    /// Compares squared distances, which keeps the same order as real distances without a square
    /// root. On equal distances, the later unit in the list wins because of the &lt;= test. The
    /// unit itself is in the registry too and is skipped, so null means no other unit.
    /// </summary>
    public REUnit GetNearestUnit()
    {
        REUnit nearest = null;

        List<REUnit> units = REGame.GetGameInstanceObject().GetAllUnits();

        if (units.Count > 0)
        {
            Vector3 vecDist = new Vector3();
            float dist = 0;

            // Seeding with no limit means any other unit at all is returned, however far away it
            // is.
            float lastDist = Mathf.Infinity;

            foreach (REUnit unit in units)
            {
                vecDist = CachedTransform.position - unit.CachedTransform.position;
                dist = vecDist.sqrMagnitude;

                if (unit != this && dist <= lastDist)
                {
                    lastDist = dist;
                    nearest = unit;
                }

            }
        }

        return nearest;
    }
    /// <summary>
    /// Runs the same search as GetNearestUnit(), limited to one faction's list. The check against
    /// this still skips the caller if it is in that list.
    /// </summary>
    public REUnit GetNearestUnit(string ofFaction)
    {
        REUnit nearest = null;

        List<REUnit> units = REGame.GetGameInstanceObject().GetAllUnits(ofFaction);

        if (units.Count > 0)
        {
            Vector3 vecDist = new Vector3();
            float dist = 0;

            float lastDist = Mathf.Infinity;

            foreach (REUnit unit in units)
            {
                vecDist = CachedTransform.position - unit.CachedTransform.position;
                dist = vecDist.sqrMagnitude;

                if (unit != this && dist <= lastDist)
                {
                    lastDist = dist;
                    nearest = unit;
                }

            }
        }

        return nearest;
    }
    /// <summary>
    /// With a range, the search starts from the squared range instead of no limit. It returns
    /// null if no unit is within it. For example, WithinRange 3 gives a limit of 9, so a unit at
    /// distance 3 is accepted and one at 3.1 is not.
    /// </summary>
    public REUnit GetNearestUnit(float WithinRange)
    {
        REUnit nearest = null;

        List<REUnit> units = REGame.GetGameInstanceObject().GetAllUnits();

        if (units.Count > 0)
        {
            Vector3 vecDist = new Vector3();
            float dist = 0;

            // Squaring makes a negative range act like its absolute value, so WithinRange -3 also
            // gives a limit of 9.
            float lastDist = WithinRange * WithinRange;

            foreach (REUnit unit in units)
            {
                vecDist = CachedTransform.position - unit.CachedTransform.position;
                dist = vecDist.sqrMagnitude;

                if (unit != this && dist <= lastDist)
                {
                    lastDist = dist;
                    nearest = unit;
                }

            }
        }

        return nearest;
    }
    /// <summary>
    /// Combines the faction filter with the range limit. The result is null if no other unit of
    /// that faction lies within the range.
    /// </summary>
    public REUnit GetNearestUnit(string ofFaction, float WithinRange)
    {
        REUnit nearest = null;

        List<REUnit> units = REGame.GetGameInstanceObject().GetAllUnits(ofFaction);

        if (units.Count > 0)
        {
            Vector3 vecDist = new Vector3();
            float dist = 0;

            float lastDist = WithinRange * WithinRange;

            foreach (REUnit unit in units)
            {
                vecDist = CachedTransform.position - unit.CachedTransform.position;
                dist = vecDist.sqrMagnitude;

                if (unit != this && dist <= lastDist)
                {
                    lastDist = dist;
                    nearest = unit;
                }

            }
        }

        return nearest;
    }


    // Stats
    public void CreateStat(string withName)
    {
        // An existing inner map is reused, so calling this again resets the four values without
        // removing any other keys.
        if (!STATS.ContainsKey(withName))
            STATS[withName] = new Dictionary<string, float>();

        STATS[withName]["Base"] = 0;
        STATS[withName]["Current"] = 0;
        STATS[withName]["Min"] = 0;
        STATS[withName]["Max"] = 999999;
    }
    /// <summary>
    /// Sets only Current, Min and Max, leaving Base as it was, so a new stat made here has no
    /// "Base" entry. Current is stored as given and is not clamped into Min..Max.
    /// </summary>
    public void CreateStat(string withName, float withCurrent, float withMin, float withMax)
    {
        if (!STATS.ContainsKey(withName))
            STATS[withName] = new Dictionary<string, float>();

        STATS[withName]["Current"] = withCurrent;
        STATS[withName]["Min"] = withMin;
        STATS[withName]["Max"] = withMax;
    }

    /// <summary>
    /// An unknown stat name or value key throws KeyNotFoundException.
    /// </summary>
    public float GetStat(string theStat, string theValue)
    {
        return STATS[theStat][theValue];
    }


    /// <summary>
    /// actuallyModBy becomes the gap between the old Current and the clamped target. For example,
    /// with Current 40, Min 0 and Max 100, SetStat(150) gives 60, and Current ends at 100.
    /// </summary>
    public void SetStat(string theStat, float theAmount)
    {
        float actuallyModBy = 0;

        if (theAmount >= 0)
        {
            // Max
            if (theAmount > STATS[theStat]["Max"])
            {
                actuallyModBy = STATS[theStat]["Max"] - STATS[theStat]["Current"];
            }
            else if (theAmount < STATS[theStat]["Min"])
            {
                actuallyModBy = STATS[theStat]["Min"] - STATS[theStat]["Current"];
            }
            else
            {
                actuallyModBy = theAmount - STATS[theStat]["Current"];
            }

        }

        if (theAmount < 0)
        {
            // Min
            if (theAmount < STATS[theStat]["Min"])
            {
                actuallyModBy = STATS[theStat]["Min"] - STATS[theStat]["Current"];
            }
            else
            {
                actuallyModBy = theAmount - STATS[theStat]["Current"];
            }
        }

        // Current is clamped against Max first and then against Min, so if Min is above Max,
        // Current ends at Min.
        STATS[theStat]["Current"] = theAmount;

        if (STATS[theStat]["Current"] > STATS[theStat]["Max"])
            STATS[theStat]["Current"] = STATS[theStat]["Max"];

        if (STATS[theStat]["Current"] < STATS[theStat]["Min"])
            STATS[theStat]["Current"] = STATS[theStat]["Min"];

        // Listeners are only told about a nonzero change. A call that leaves Current as it was
        // never notifies.
        if (actuallyModBy != 0)
            OnStatModified(theStat, actuallyModBy);
    }

    /// <summary>
    /// Adds theAmount and clamps the result. For example, with Current 90 and Max 100,
    /// ModifyStat(+25) reports 10 to OnStatModified, and Current ends at 100.
    /// </summary>
    public void ModifyStat(string theStat, float theAmount)
    {
        float actuallyModBy = 0;

        // An amount of zero leaves actuallyModBy at 0, so no listener is told, even though Current
        // is still clamped below.
        if (theAmount > 0)
        {
            // Max
            if ((STATS[theStat]["Current"] + theAmount) > STATS[theStat]["Max"])
            {
                actuallyModBy = STATS[theStat]["Max"] - STATS[theStat]["Current"];
            }
            else
            {
                actuallyModBy = theAmount;
            }

        }

        if (theAmount < 0)
        {
            // Min
            if ((STATS[theStat]["Current"] + theAmount) < STATS[theStat]["Min"])
            {
                actuallyModBy = STATS[theStat]["Min"] - STATS[theStat]["Current"];
            }
            else
            {
                actuallyModBy = theAmount;
            }
        }

        STATS[theStat]["Current"] += theAmount;

        if (STATS[theStat]["Current"] > STATS[theStat]["Max"])
            STATS[theStat]["Current"] = STATS[theStat]["Max"];

        if (STATS[theStat]["Current"] < STATS[theStat]["Min"])
            STATS[theStat]["Current"] = STATS[theStat]["Min"];

        if (actuallyModBy != 0)
            OnStatModified(theStat, actuallyModBy);
    }

    /// <summary>
    /// Changing Min or Max does not re-clamp Current. Current is only brought back into range by
    /// the next SetStat or ModifyStat.
    /// </summary>
    public void SetStatMin(string theStat, float theAmount)
    {
        STATS[theStat]["Min"] = theAmount;
    }

    public void SetStatMax(string theStat, float theAmount)
    {
        STATS[theStat]["Max"] = theAmount;
    }

    public void ModifyStatMin(string theStat, float theAmount)
    {
        STATS[theStat]["Min"] += theAmount;
    }

    public void ModifyStatMax(string theStat, float theAmount)
    {
        STATS[theStat]["Max"] += theAmount;
    }

    /// <summary>
    /// A hook for subclasses that does nothing here. byAmount is the change after clamping, not the
    /// amount requested.
    /// </summary>
    public virtual void OnStatModified(string theStat, float byAmount) { }

    /// <summary>
    /// Runs after base initialization so that ID is available. This adds the unit only to the
    /// general registry, and faction membership comes from SetFaction.
    /// </summary>
    public override void OnInitialized()
    {
        base.OnInitialized();

        REGame.GetGameInstanceObject().RegisterUnit(this, ID);
    }

    /// <summary>
    /// Removes the unit from the general registry and from the registry of its current faction.
    /// </summary>
    public override void OnDestroyed()
    {
        base.OnDestroyed();

        REGame.GetGameInstanceObject().UnRegisterUnit(ID);
        REGame.GetGameInstanceObject().UnRegisterUnit(ID, Faction);
    }

    public override void OnEnterFrame()
    {
        base.OnEnterFrame();
    }
}
