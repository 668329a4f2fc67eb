// Part of the stand-in for the Unity engine: UnityEngine.Events, UnityEngine.EventSystems and UnityEngine.Video (types the scripts name).
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        /// <summary>
        /// This stub drops the listener, unlike Unity, whose AddListener keeps it to be called on
        /// Invoke.
        /// </summary>
        public void AddListener(UnityAction call) { }
    }

    public abstract class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in listeners.ToArray()) call(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour { }
    public class StandaloneInputModule : Behaviour { }
    public class Physics2DRaycaster : Behaviour { }
}

namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour { }
}
