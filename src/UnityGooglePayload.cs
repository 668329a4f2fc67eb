/*
 * Two strings, json and signature, with no JsonProperty key attributes.
 */
using System;

[Serializable]
public class UnityGooglePayload
{
    public string json { get; set; }

    public string signature { get; set; }
}
