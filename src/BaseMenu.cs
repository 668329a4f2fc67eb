/*
 * Every menu raises OnMenuLoaded with its GameObject name in Awake, then runs the subclass's
 * OnAwake hook.
 */
using UnityEngine;
using System;

using Norvelia;

public class BaseMenu : MonoBehaviour {
    public static event Action<string> OnMenuLoaded;

    protected virtual void Awake() {
        if (OnMenuLoaded != null) OnMenuLoaded(name);
        OnAwake();
    }

    protected virtual void OnAwake() { }
}
