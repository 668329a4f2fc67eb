/*
 * Two integers, Seed and Environment, serialized under keys a and b.
 */
using System;

using Newtonsoft.Json;

[Serializable]
public class MultiplayerData
{
    [JsonProperty("a")]
    public Int32 Seed { get; set; }

    [JsonProperty("b")]
    public Int32 Environment { get; set; }
}
