/*
 * A per-level save record keeps an Id and a Progress integer used as a bit set, and three
 * read-only flags are derived from it. Only Id and Progress are serialized, so the flags change
 * only through Progress; a container lists the records.
 */
using Norvelia.Core.Client;
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

[Serializable]
public class LevelData
{
    [JsonProperty("a")]
    public Int32 Id { get; set; }

    [JsonProperty("f")]
    public Int32 Progress { get; set; }

    [JsonIgnore]
    public Boolean Completed 
    { 
        get
        {
            // This is true only when every bit of the LevelProgress.Completed value is set in
            // Progress, whatever other bits are set; CrystalFound and ChallengeCompleted below
            // test their own bits the same way.
            return (Progress & (int)LevelProgress.Completed) == (int)LevelProgress.Completed;
        }
    }

    [JsonIgnore]
    public Boolean CrystalFound
    {
        get 
        {
            return (Progress & (int)LevelProgress.CrystalFound) == (int)LevelProgress.CrystalFound; 
        }
    }

    [JsonIgnore]
    public Boolean ChallengeCompleted
    {
        get
        {
            return (Progress & (int)LevelProgress.ChallengeCompleted) == (int)LevelProgress.ChallengeCompleted;
        }
    }
}

[Serializable]
public class LevelDataContainer : Norvelia.Core.Client.Object
{
    public LevelDataContainer()
    {
        Levels = new List<LevelData>();
    }

    [JsonProperty("a")]
    public List<LevelData> Levels { get; set; }
}
