/*
 * A multiplayer message made of two strings, Action and Data, under keys a and b.
 */
using System;

using Newtonsoft.Json;

[Serializable]
public class MultiplayerAction
{
    [JsonProperty("a")]
    public String Action { get; set; }

    [JsonProperty("b")]
    public String Data { get; set; }
}
