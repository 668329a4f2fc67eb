/*
 * Newtonsoft.Json shapes for challenge definitions: each holds an integer Id, Name and Description
 * under keys a to c, and a container lists them.
 */
using Norvelia.Core.Client;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

[Serializable]
public class ChallengeMetadata
{
    [JsonProperty("a")]
    public int Id { get; set; }

    [JsonProperty("b")]
    public int Name { get; set; }

    [JsonProperty("c")]
    public int Description { get; set; }
}

[Serializable]
public class ChallengeMetadataContainer : Norvelia.Core.Client.Object
{
    public ChallengeMetadataContainer()
    {
        // Starting empty keeps Challenges non-null when the JSON lacks key a.
        Challenges = new List<ChallengeMetadata>();
    }

    [JsonProperty("a")]
    public List<ChallengeMetadata> Challenges { get; set; }
}
