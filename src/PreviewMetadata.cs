/*
 * Newtonsoft.Json shapes for preview definitions: each holds an integer Id, Type, Name and
 * Description plus a Graphic string under keys a to e. A container lists them, starting empty.
 */
using Norvelia.Core.Client;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

[Serializable]
public class PreviewMetadata
{
    [JsonProperty("a")]
    public int Id { get; set; }

    [JsonProperty("b")]
    public int Type { get; set; }

    [JsonProperty("c")]
    public int Name { get; set; }

    [JsonProperty("d")]
    public int Description { get; set; }

    /// <summary>
    /// Graphic is the only string field here.
    /// </summary>
    [JsonProperty("e")]
    public string Graphic { get; set; }
}

[Serializable]
public class PreviewMetadataContainer : Norvelia.Core.Client.Object
{
    public PreviewMetadataContainer()
    {
        Previews = new List<PreviewMetadata>();
    }

    [JsonProperty("a")]
    public List<PreviewMetadata> Previews { get; set; }
}
