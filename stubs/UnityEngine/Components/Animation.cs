// Stand-in for Unity's legacy Animation and AnimationState (UnityEngine): remembers the playing state, nothing moves.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationState
    {
        public float speed { get; set; } = 1f;
    }

    public class Animation : Behaviour
    {
        [System.NonSerialized] readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        // Name of the state last played, null after Stop.
        [System.NonSerialized] internal string playingState;

        // There are no clips, so any name gives a state (made on first use).
        public AnimationState this[string name]
        {
            get
            {
                if (!states.TryGetValue(name, out AnimationState s)) states[name] = s = new AnimationState();
                return s;
            }
        }

        public bool Play(string animation) { _ = this[animation]; playingState = animation; return true; }
        public void Stop() => playingState = null;
    }
}
