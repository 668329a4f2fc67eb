/*
 * Newtonsoft.Json shapes for achievement progress: each entry holds an Id and a Progress value
 * under one-letter keys, and a container lists them, starting with an empty list.
 */
using Norvelia.Core.Client;
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

[Serializable]
public class AchievementData
{
    [JsonProperty("a")]
    public Int32 Id { get; set; }

    [JsonProperty("b")]
    public Int32 Progress { get; set; }
}

[Serializable]
public class AchievementDataContainer : Norvelia.Core.Client.Object
{
    public AchievementDataContainer()
    {
        Achievements = new List<AchievementData>();
    }

    [JsonProperty("a")]
    public List<AchievementData> Achievements { get; set; }
}
