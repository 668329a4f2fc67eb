using System.Collections.Generic;

/// <summary>
/// The game's unit registry: all units, and each faction's units, in the order they registered.
/// A unit leaves when it is destroyed, so a new level starts empty.
/// </summary>
public class REGame
{
    // Unity layers of the level geometry that blocks sight and movement.
    public const int CollisionLayer = 8;
    public const int StaticObjectsLayer = 9;

    private static REGame instance;

    private List<REUnit> Units = new List<REUnit>();
    private Dictionary<string, List<REUnit>> FactionUnits = new Dictionary<string, List<REUnit>>();

    public static REGame GetGameInstanceObject() {
        if (instance == null) {
            instance = new REGame ();
        }
        return instance;
    }

    public void RegisterUnit(REUnit unit, int id) {
        Units.Add (unit);
    }

    public void RegisterUnit(REUnit unit, int id, string faction) {
        if (!FactionUnits.ContainsKey (faction)) {
            FactionUnits [faction] = new List<REUnit> ();
        }
        FactionUnits [faction].Add (unit);
    }

    public void UnRegisterUnit(int id) {
        Units.RemoveAll (u => u.ID == id);
    }

    public void UnRegisterUnit(int id, string faction) {
        if (FactionUnits.ContainsKey (faction)) {
            FactionUnits [faction].RemoveAll (u => u.ID == id);
        }
    }

    /// <summary>
    /// A copy, without units already destroyed, so callers may change the registry while they
    /// walk it.
    /// </summary>
    public List<REUnit> GetAllUnits() {
        return Units.FindAll (u => u != null);
    }

    public List<REUnit> GetAllUnits(string faction) {
        if (!FactionUnits.ContainsKey (faction)) {
            return new List<REUnit> ();
        }
        return FactionUnits [faction].FindAll (u => u != null);
    }
}
