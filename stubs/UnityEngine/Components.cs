// Stand-in for the Unity engine (UnityEngine): the built-in components and assets the scripts touch.
// Plain stand-ins: nothing is drawn, heard or simulated.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public float aspect = 16f / 9f;

        // The first active camera, as Unity's MainCamera tag would give it.
        public static Camera main
        {
            get
            {
                foreach (Camera c in Engine.cameras)
                {
                    if (c.isActiveAndEnabled)
                        return c;
                }
                return null;
            }
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }

        public bool LoadAudioData()
        {
            return true;
        }
    }

    // Plays from Play until Stop or until the clip's length has passed (looping clips until Stop).
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool mute;
        public bool loop;
        private bool playing;
        private float startTime;

        public bool isPlaying
        {
            // Pitch is ignored, so a clip counts as playing for its full length at any pitch,
            // where Unity plays it for that length divided by the pitch.
            get { return playing && (clip == null || loop || Time.unscaledTime < startTime + clip.length); }
        }

        public void Play()
        {
            playing = true;
            startTime = Time.unscaledTime;
        }

        public void Stop()
        {
            playing = false;
        }
    }

    public class Sprite : Object
    {
        public Bounds bounds { get; private set; }

        // Stand-in factory: a blank sprite of the given world size.
        public static Sprite Create(string name, Vector2 size)
        {
            return new Sprite { name = name, bounds = new Bounds(Vector3.zero, size) };
        }
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
    }

    public class BoxCollider2D : Behaviour
    {
        public Vector2 size = Vector2.one;
    }

    public class Mesh : Object
    {
        public Bounds bounds { get; set; }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class WindZone : Component
    {
        public float windMain;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawCube(Vector3 center, Vector3 size)
        {
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            T instance = new T();
            // Awake and OnEnable are not sent to the new instance here, unlike Unity's
            // CreateInstance, which sends both.
            Cloner.initSerialized(instance);
            return instance;
        }
    }
}
