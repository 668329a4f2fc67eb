/*
 * A Newtonsoft.Json wrapper for a plain integer list under key a, created empty so Values starts
 * non-null.
 */
using Norvelia.Core.Client;
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

[Serializable]
public class IntContainer : Norvelia.Core.Client.Object
{
    public IntContainer()
    {
        Values = new List<int>();
    }

    [JsonProperty("a")]
    public List<int> Values { get; set; }
}
