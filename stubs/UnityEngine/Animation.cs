// Part of the stand-in for the Unity engine: animation, kept inert (Play and CrossFade record the state).
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationState
    {
        public float speed { get; set; } = 1f;
    }

    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        /// <summary>The state last played or faded to ("default" for Play()).</summary>
        public string playing { get; private set; }

        public AnimationState this[string name]
        {
            get
            {
                if (!states.TryGetValue(name, out AnimationState state))
                {
                    states[name] = state = new AnimationState();
                }
                return state;
            }
        }

        public bool Play() { playing = "default"; return true; }
        public bool Play(string animation) { playing = animation; return true; }
        public void CrossFade(string animation, float fadeLength) { playing = animation; }
    }
}
