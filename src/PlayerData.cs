/*
 * A player save record serialized by Newtonsoft.Json under one-letter keys. It holds the current
 * level, the active costume, achievement progress entries, integer Items, running totals, control
 * and language settings, and a review-request counter and flag.
 */
using Norvelia.Core.Client;
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

[Serializable]
public class PlayerData : Norvelia.Core.Client.Object
{
    public PlayerData()
    {
        // Both lists start empty so callers can add entries without a null check, unless the
        // deserialized JSON sets them to null.
        Achievements = new List<AchievementData>();
        Items = new List<Int32>();
    }

    [JsonProperty("a")]
    public Int32 CurrentLevel { get; set; }

    [JsonProperty("d")]
    public Int32 ActiveCostume { get; set; }

    [JsonProperty("e")]
    public List<AchievementData> Achievements { get; set; }

    [JsonProperty("g")]
    public List<Int32> Items { get; set; }

    [JsonProperty("n")]
    public Int32 TotalButterfliesCollected { get; set; }

    [JsonProperty("o")]
    public Int32 TotalLevelsCompleted { get; set; }

    [JsonProperty("p")]
    public Int32 TotalChallengesCompleted { get; set; }

    /// <summary>
    /// TotalDistanceTraveled is the only float; the other totals are whole numbers.
    /// </summary>
    [JsonProperty("q")]
    public float TotalDistanceTraveled { get; set; }

    [JsonProperty("t")]
    public Int32 ControlScheme { get; set; }

    [JsonProperty("u")]
    public Int32 CurrentLanguage { get; set; }

    [JsonProperty("v")]
    public Int32 ReviewRequestCounter { get; set; }

    [JsonProperty("w")]
    public Boolean HasBeenReviewed { get; set; }
}
