// Stand-in for the Unity engine's ParticleSystem: no particles; it holds its module values, and Play/Stop set isPlaying.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        /// <summary>
        /// This is writable here, while Unity's ParticleSystem.duration is read-only and is set
        /// through main.duration.
        /// </summary>
        public float duration = 5f;
        public float startSpeed = 5f;
        public float startRotation;
        public float playbackSpeed = 1f;
        [SerializeField] MinMaxGradient m_StartColor = new MinMaxGradient(Color.white);
        [SerializeField] bool m_ColorOverLifetime;
        [SerializeField] MinMaxGradient m_ColorOverLifetimeColor = new MinMaxGradient(Color.white);

        /// <summary>
        /// It stays true after Play until Stop, while in Unity it turns false once a non-looping
        /// system finishes.
        /// </summary>
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;

        public MainModule main => new MainModule(this);
        public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule(this);

        /// <summary>Reads and writes go to its particle system, as in Unity.</summary>
        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float duration { get => ps.duration; set => ps.duration = value; }
            public MinMaxCurve startRotation { get => ps.startRotation; set => ps.startRotation = value.constant; }
            public MinMaxGradient startColor { get => ps.m_StartColor; set => ps.m_StartColor = value; }
        }

        public struct ColorOverLifetimeModule
        {
            readonly ParticleSystem ps;
            internal ColorOverLifetimeModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get => ps.m_ColorOverLifetime; set => ps.m_ColorOverLifetime = value; }
            public MinMaxGradient color { get => ps.m_ColorOverLifetimeColor; set => ps.m_ColorOverLifetimeColor = value; }
        }

        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MinMaxGradient
        {
            public Color color;
            public Gradient gradient;
            public MinMaxGradient(Color color) { this.color = color; gradient = null; }
            public MinMaxGradient(Gradient gradient) { color = Color.white; this.gradient = gradient; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
    }
}
