/*
 * Newtonsoft.Json shapes for costume definitions: each stores Id, Name, Description, BonusType,
 * UnlockDescription and UnlockRequirement as integers under one-letter keys, and a container lists
 * them.
 */
using Norvelia.Core.Client;
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

[Serializable]
public class CostumeMetadata
{
    [JsonProperty("a")]
    public Int32 Id { get; set; }

    [JsonProperty("b")]
    public Int32 Name { get; set; }

    [JsonProperty("c")]
    public Int32 Description { get; set; }

    /// <summary>
    /// BonusType is read from key e; this class maps no key d.
    /// </summary>
    [JsonProperty("e")]
    public Int32 BonusType { get; set; }

    [JsonProperty("f")]
    public Int32 UnlockDescription { get; set; }

    [JsonProperty("g")]
    public Int32 UnlockRequirement { get; set; }
}

[Serializable]
public class CostumeMetadataContainer : Norvelia.Core.Client.Object
{
    public CostumeMetadataContainer()
    {
        // An empty list keeps Costumes non-null when the JSON lacks key a.
        Costumes = new List<CostumeMetadata>();
    }

    [JsonProperty("a")]
    public List<CostumeMetadata> Costumes { get; set; }
}
