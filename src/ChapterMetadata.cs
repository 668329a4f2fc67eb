/*
 * Newtonsoft.Json shapes for chapter definitions: each holds an integer Id, Name and NextChapter,
 * and a container lists them.
 */
using Norvelia.Core.Client;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

[Serializable]
public class ChapterMetadata
{
    [JsonProperty("a")]
    public int Id { get; set; }

    [JsonProperty("b")]
    public int Name { get; set; }

    /// <summary>
    /// NextChapter maps to key e, not c; JSON members under other keys are skipped by default.
    /// </summary>
    [JsonProperty("e")]
    public int NextChapter { get; set; }
}

[Serializable]
public class ChapterMetadataContainer : Norvelia.Core.Client.Object
{
    public ChapterMetadataContainer()
    {
        Chapters = new List<ChapterMetadata>();
    }

    [JsonProperty("a")]
    public List<ChapterMetadata> Chapters { get; set; }
}
