// Stand-in for Unity's ParticleSystem (UnityEngine, 5.x API): no particles drawn, but play/emit timing is kept.
namespace UnityEngine
{
    // Times are scaled game time. A system emits while playing (non-looping ones for `duration`);
    // particles live startLifetime seconds after the last emission, so IsAlive stays true that long after Stop.
    public class ParticleSystem : Component
    {
        public bool loop { get; set; } = true;
        public float emissionRate { get; set; } = 10f;
        public float duration { get; set; } = 5f;
        public float startLifetime { get; set; } = 5f;

        [System.NonSerialized] bool playing;
        [System.NonSerialized] float playStart, lastEmission = float.NegativeInfinity;

        float EmissionEnd => loop ? Time.time : Mathf.Min(Time.time, playStart + duration);

        public bool isPlaying => playing && (loop || Time.time < playStart + duration);

        public void Play(bool withChildren = true)
        {
            ForEach(withChildren, ps => { if (!ps.isPlaying) { ps.playing = true; ps.playStart = Time.time; } });
        }

        public void Stop(bool withChildren = true)
        {
            ForEach(withChildren, ps => { if (ps.playing) { ps.lastEmission = Mathf.Max(ps.lastEmission, ps.EmissionEnd); ps.playing = false; } });
        }

        public void Emit(int count) { if (count > 0) lastEmission = Time.time; }

        public bool IsAlive(bool withChildren = true)
        {
            bool alive = false;
            ForEach(withChildren, ps => alive |= ps.isPlaying ||
                Time.time < Mathf.Max(ps.lastEmission, ps.playing ? ps.EmissionEnd : float.NegativeInfinity) + ps.startLifetime);
            return alive;
        }

        // This system and, with children, every ParticleSystem below it.
        void ForEach(bool withChildren, System.Action<ParticleSystem> act)
        {
            foreach (ParticleSystem ps in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }) act(ps);
        }
    }
}
