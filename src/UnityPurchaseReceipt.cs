/*
 * Three strings, Store, TransactionId and Payload, with no JsonProperty key attributes.
 */
using System;

[Serializable]
public class UnityPurchaseReceipt
{
    public string Store { get; set; }

    public string TransactionId { get; set; }

    public string Payload { get; set; }
}
