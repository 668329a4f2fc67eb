using UnityEngine;

/// <summary>
/// Base of every level object. The engine's Start, Update and OnDestroy messages reach subclasses
/// as OnInitialized, OnEnterFrame and OnDestroyed.
/// </summary>
public class REObject : MonoBehaviour
{
    private static int LastID;

    public string InternalName;

    /// <summary>
    /// Unique per object for the whole run; the unit registry keys on it.
    /// </summary>
    public int ID { get; private set; }

    public Transform CachedTransform { get; private set; }

    private Collider cachedCollider;
    /// <summary>
    /// Looked up on first use, so a CharacterController added in OnInitialized is found as well.
    /// </summary>
    public Collider CachedCollider {
        get {
            if (cachedCollider == null) {
                cachedCollider = GetComponent<Collider>();
            }
            return cachedCollider;
        }
    }

    // Set in Awake, which runs on Instantiate, so a spawner can use them before Start.
    protected void Awake () {
        CachedTransform = transform;
        ID = ++LastID;
    }

    protected void Start () {
        OnInitialized ();
    }

    protected void Update () {
        OnEnterFrame ();
    }

    protected void OnDestroy () {
        OnDestroyed ();
    }

    public void EnableRenderers(Renderer[] renderers) {
        SetRenderersEnabled (renderers, true);
    }

    public void DisableRenderers(Renderer[] renderers) {
        SetRenderersEnabled (renderers, false);
    }

    private void SetRenderersEnabled(Renderer[] renderers, bool enabled) {
        if (renderers == null) {
            return;
        }
        // Destroyed renderers compare equal to null and are skipped.
        foreach (Renderer r in renderers) {
            if (r != null) {
                r.enabled = enabled;
            }
        }
    }

    public virtual void OnInitialized () {
    }

    public virtual void OnDestroyed () {
    }

    public virtual void OnEnterFrame () {
    }
}
