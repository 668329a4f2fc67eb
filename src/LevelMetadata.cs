/*
 * Newtonsoft.Json shapes for level definitions: each links a level to its chapter, challenge,
 * challenge value, preview, transition and scene, plus an Index. A container lists them, starting
 * empty.
 */
using Norvelia.Core.Client;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

[Serializable]
public class LevelMetadata
{
    [JsonProperty("a")]
    public int LevelId { get; set; }

    [JsonProperty("b")]
    public int ChapterId { get; set; }

    [JsonProperty("c")]
    public int Challenge { get; set; }

    /// <summary>
    /// ChallengeValue is the only float field; the others are integers.
    /// </summary>
    [JsonProperty("d")]
    public float ChallengeValue { get; set; }

    [JsonProperty("e")]
    public int PreviewId { get; set; }

    [JsonProperty("f")]
    public int TransitionId { get; set; }

    /// <summary>
    /// SceneId is read from key h; this class maps no key g.
    /// </summary>
    [JsonProperty("h")]
    public int SceneId { get; set; }

    [JsonProperty("i")]
    public int Index { get; set; }
}

[Serializable]
public class LevelMetadataContainer : Norvelia.Core.Client.Object
{
    public LevelMetadataContainer()
    {
        Levels = new List<LevelMetadata>();
    }

    [JsonProperty("a")]
    public List<LevelMetadata> Levels { get; set; }
}
