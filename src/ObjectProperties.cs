/*
 * Holds per-object identifiers, a data slot and three keyed dictionaries that GameObjectExtensions
 * reads and writes. The dictionaries stay null until a keyed setter creates them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ObjectProperties : MonoBehaviour
{
    public Int32                       Id;
    public Guid                        Guid;
    public String                      Sid;
    public object                      Data;
    public Dictionary<String, Single>  CustomValues;
    public Dictionary<String, String>  CustomStrings;
    public Dictionary<String, object>  CustomData;
}
