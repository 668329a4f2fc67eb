/*
 * Newtonsoft.Json shapes for achievement definitions: each entry stores Id, Requirement, Title,
 * Description and Reward as integers under keys a to e, and a container lists them.
 */
using Norvelia.Core.Client;
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

[Serializable]
public class AchievementMetadata
{
    [JsonProperty("a")]
    public int Id { get; set; }

    [JsonProperty("b")]
    public int Requirement { get; set; }

    [JsonProperty("c")]
    public int Title { get; set; }

    [JsonProperty("d")]
    public int Description { get; set; }

    [JsonProperty("e")]
    public int Reward { get; set; }
}

[Serializable]
public class AchievementMetadataContainer : Norvelia.Core.Client.Object
{
    public AchievementMetadataContainer()
    {
        // An empty list at construction keeps Achievements non-null when the JSON omits key a.
        Achievements = new List<AchievementMetadata>();
    }

    [JsonProperty("a")]
    public List<AchievementMetadata> Achievements { get; set; }
}
