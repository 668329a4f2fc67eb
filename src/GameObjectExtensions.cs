/*
 * Attaches a per-object property store to Unity GameObjects and adds helpers that work on direct
 * children. Every get and set first calls GetProperties, which returns the object's
 * ObjectProperties component and adds one if it is missing, so even a read leaves the component
 * attached. Keyed getters return 0, an empty string or null when the dictionary or key is absent.
 * Keyed setters create the dictionary on first use. The destroy helpers collect direct children
 * through GetImmediateChildren and destroy each one not on the ignore list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GameObjectExtensions
{
    public static ObjectProperties GetProperties(this GameObject obj)
    {
        // GetComponent returns null when the component is absent. AddComponent then attaches a
        // fresh one with default fields: Id 0, Guid.Empty, and a null Sid, Data and dictionaries.
        ObjectProperties prop = obj.GetComponent<ObjectProperties>();
        if (prop == null) {
            prop = obj.AddComponent<ObjectProperties>();
        }
        return prop;
    }
    /// <summary>
    /// Like the other scalar getters, this reads through GetProperties, so a GameObject without
    /// ObjectProperties gains one and returns its default, 0 here.
    /// </summary>
    public static Int32 GetId(this GameObject obj)
    {
        ObjectProperties prop = obj.GetProperties();
        if (prop == null) {
            return 0;
        }
        return prop.Id;
    }
    public static void SetId(this GameObject obj, Int32 value)
    {
        ObjectProperties prop = obj.GetProperties();
        if (prop == null) {
            return;
        }
        prop.Id = value;
    }
        
    public static Guid GetGuid(this GameObject obj )
    {
        ObjectProperties prop = obj.GetProperties();
        if (prop == null) {
            return Guid.Empty;
        }
        return prop.Guid;
    }
    public static void SetGuid(this GameObject obj, Guid value)
    {
        ObjectProperties prop = obj.GetProperties();
        if (prop == null) {
            return;
        }
        prop.Guid = value;
    }
        
    public static String GetSid(this GameObject obj )
    {
        ObjectProperties prop = obj.GetProperties();
        if (prop == null) {
            return String.Empty;
        }
        return prop.Sid;
    }
    public static void SetSid(this GameObject obj, String value)
    {
        ObjectProperties prop = obj.GetProperties();
        if (prop == null) {
            return;
        }
        prop.Sid = value;
    }
        
    public static object GetData(this GameObject obj )
    {
        ObjectProperties prop = obj.GetProperties();
        if (prop == null) {
            return null;
        }
        return prop.Data;
    }
    public static void SetData (this GameObject obj, object value)
    {
        ObjectProperties prop = obj.GetProperties();
        if (prop == null) {
            return;
        }
        prop.Data = value;
    }
        
    /// <summary>
    /// A missing key reads as 0, the same as a stored 0, so a caller cannot tell the two apart
    /// through this method.
    /// </summary>
    public static Single GetValueByKey(this GameObject obj, String key)
    {
        ObjectProperties prop = obj.GetProperties();
        if (prop == null || prop.CustomValues == null || prop.CustomValues.ContainsKey(key) == false) {
            return 0;
        }
        return prop.CustomValues[key];
    }
    public static void SetValueByKey(this GameObject obj, String key, Single value)
    {
        ObjectProperties prop = obj.GetProperties();
        if (prop == null) {
            return;
        }
        if(prop.CustomValues == null)
        {
            prop.CustomValues = new Dictionary<String,Single>();
        }
        // Either branch leaves key mapped to value: a new key is added and an existing one is
        // overwritten, so setting 1 and then 2 leaves 2.
        if(prop.CustomValues.ContainsKey(key) == false)
        {
            prop.CustomValues.Add(key, value);
        }
        else 
        {
            prop.CustomValues[key]= value;
        }
    }
        
    /// <summary>
    /// Works like GetValueByKey over CustomStrings: an absent dictionary or key yields
    /// String.Empty, while a null stored under a key is returned as null.
    /// </summary>
    public static String GetStringByKey(this GameObject obj, String key)
    {
        ObjectProperties prop = obj.GetProperties();
        if (prop == null || prop.CustomStrings == null || prop.CustomStrings.ContainsKey(key) == false) {
            return String.Empty;
        }
        return prop.CustomStrings[key];
    }
    public static void SetStringByKey(this GameObject obj, String key, String value)
    {
        ObjectProperties prop = obj.GetProperties();
        if (prop == null) {
            return;
        }
        if(prop.CustomStrings == null)
        {
            prop.CustomStrings = new Dictionary<String,String>();
        }
        if(prop.CustomStrings.ContainsKey(key) == false)
        {
            prop.CustomStrings.Add(key, value);
        }
        else 
        {
            prop.CustomStrings[key]= value;
        }
    }
        
    /// <summary>
    /// Returns null both when the key is absent and when null was stored under it.
    /// </summary>
    public static object GetDataByKey(this GameObject obj, String key)
    {
        ObjectProperties prop = obj.GetProperties();
        if (prop == null || prop.CustomData == null || prop.CustomData.ContainsKey(key) == false) {
            return null;
        }
        return prop.CustomData[key];
    }
    public static void SetDataByKey(this GameObject obj, String key, object value)
    {
        ObjectProperties prop = obj.GetProperties();
        if (prop == null) {
            return;
        }
        if(prop.CustomData == null)
        {
            prop.CustomData = new Dictionary<String,object>();
        }
        if(prop.CustomData.ContainsKey(key) == false)
        {
            prop.CustomData.Add(key, value);
        }
        else 
        {
            prop.CustomData[key]= value;
        }
    }
        
    public static List<Transform> GetImmediateChildren(this GameObject obj, Boolean includeInactive = false)
    {
        List<Transform> ret    = new List<Transform>();
        Transform       parent = obj.transform;
        // GetComponentsInChildren returns the object's own transform and every descendant at any
        // depth. Comparing each parent with obj.transform keeps only direct children, so for A
        // with child B and grandchild C the result is just B. Inactive children are skipped unless
        // includeInactive is true.
        foreach(Transform child in obj.GetComponentsInChildren<Transform>(includeInactive))
        {
            if(child.parent == parent)
            {
                ret.Add(child);
            }
        }
        return ret;
    }
    public static void DestroyImmediateChildren(this GameObject obj, Boolean includeInactive = false)
    {
        foreach(Transform child in GetImmediateChildren(obj, includeInactive))
        {
            // Object.Destroy defers the actual removal to the end of the current frame, so the
            // children stay in the hierarchy until then.
            UnityEngine.Object.Destroy(child.gameObject);
        }
    }
    public static void DestroyImmediateChildren(this GameObject obj, List<GameObject> ignoreList, Boolean includeInactive = false)
    {
        foreach(Transform child in GetImmediateChildren(obj, includeInactive))
        {
            // A null ignore list destroys every direct child, as the overload above does.
            if (ignoreList != null) {
                Boolean ignored = false;
                foreach(GameObject go in ignoreList) {
                    // Unity's == compares the object instances here, so only the GameObjects in
                    // the list are spared, not other objects that share their name.
                    if (go == child.gameObject) {
                        ignored = true;
                        break;
                    }
                }
                if (ignored) {
                    continue;
                }
            }
            UnityEngine.Object.Destroy(child.gameObject);
        }
    }
}
