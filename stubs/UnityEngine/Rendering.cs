// Stand-in for Unity's renderers, particles, animation, audio, colliders, textures and video player: plain state, no drawing or sound.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public string sortingLayerName = "Default";
        public int sortingOrder;

        /// <summary>No camera culling here: a renderer is visible while it is active and enabled.</summary>
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class ParticleSystemRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];

        public int positionCount
        {
            get { return positions.Length; }
            set { System.Array.Resize(ref positions, value); }
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index >= positions.Length)
                positionCount = index + 1;
            positions[index] = position;
        }

        public Vector3 GetPosition(int index) { return positions[index]; }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }
        /// <summary>How many times Play was called, since there is nothing to see.</summary>
        public int playCount { get; private set; }

        IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem p in Systems(withChildren))
            {
                p.isPlaying = true;
                p.isPaused = false;
                p.playCount++;
            }
        }

        public void Stop(bool withChildren = true)
        {
            foreach (ParticleSystem p in Systems(withChildren))
                p.isPlaying = p.isPaused = false;
        }

        public void Pause(bool withChildren = true)
        {
            foreach (ParticleSystem p in Systems(withChildren).Where(p => p.isPlaying))
            {
                p.isPlaying = false;
                p.isPaused = true;
            }
        }
    }

    /// <summary>An animation event: at its time in the clip, the function is sent to the object's scripts.</summary>
    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    /// <summary>A clip holds no curves here, only its length, looping and events.</summary>
    public class AnimationClip : Object
    {
        public float length = 1f;
        public bool isLooping;
        public readonly List<AnimationEvent> events = new List<AnimationEvent>();
    }

    public class Animator : Behaviour
    {
        /// <summary>States played and triggers set, in order, since there is no animation here.</summary>
        public readonly List<string> played = new List<string>();
        /// <summary>The states that have a clip, by name; a trigger enters the state of its name.</summary>
        public readonly Dictionary<string, AnimationClip> states = new Dictionary<string, AnimationClip>();
        /// <summary>Entered on the first frame, and again when a state that does not loop ends.</summary>
        public string defaultState;
        string current;
        float stateTime;
        bool entered;

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            played.Add(stateName);
            Enter(stateName);
        }

        public void SetTrigger(string name)
        {
            played.Add("trigger:" + name);
            Enter(name);
        }

        void Enter(string state)
        {
            entered = true;
            if (states.ContainsKey(state))
            {
                current = state;
                stateTime = 0;
            }
        }

        /// <summary>Advances the current state, sending the events passed as messages.</summary>
        internal void Tick(float deltaTime)
        {
            if (!entered)
                Enter(defaultState ?? "");
            while (current != null && states.TryGetValue(current, out AnimationClip clip))
            {
                float from = stateTime;
                stateTime = Mathf.Min(from + deltaTime, clip.length);
                deltaTime -= stateTime - from;
                bool end = stateTime >= clip.length;
                foreach (AnimationEvent e in clip.events.Where(e => e.time >= from && (e.time < stateTime || end)).ToList())
                {
                    foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>().Where(mb => mb.isActiveAndEnabled))
                        EngineLoop.Send(mb, e.functionName);
                }
                if (!end)
                    return;
                stateTime = 0;
                if (!clip.isLooping)
                    current = defaultState;
                if (deltaTime <= 0)
                    return;
            }
        }
    }

    public class AudioSource : Behaviour
    {
        public bool mute;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>Reads a PNG's size from its header; the pixels are not decoded.</summary>
        public bool LoadImage(byte[] data)
        {
            byte[] signature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
            if (data == null || data.Length < 24 || !data.Take(8).SequenceEqual(signature))
                return false;
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture?.name };
        }
    }
}

namespace UnityEngine.Video
{
    /// <summary>Prepared a frame after Prepare with a url; plays nothing.</summary>
    public class VideoPlayer : Behaviour
    {
        string urlValue;
        int prepareFrame = -1;

        public string url
        {
            get { return urlValue; }
            set { urlValue = value; prepareFrame = -1; isPlaying = false; }
        }

        public bool isPrepared { get { return prepareFrame >= 0 && Time.frameCount > prepareFrame; } }
        public bool isPlaying { get; private set; }
        public Texture texture { get { return isPrepared ? new Texture2D(16, 16) { name = url } : null; } }

        public void Prepare()
        {
            if (!string.IsNullOrEmpty(url) && prepareFrame < 0)
                prepareFrame = Time.frameCount;
        }

        public void Play()
        {
            Prepare();
            isPlaying = !string.IsNullOrEmpty(url);
        }

        public void Stop() { isPlaying = false; }
        // There is no sound here, so the audio settings are accepted and dropped; only the mute is kept.
        public void EnableAudioTrack(ushort trackIndex, bool enabled) { }
        public void SetTargetAudioSource(ushort trackIndex, AudioSource source) { }
        private bool directAudioMute;
        public void SetDirectAudioMute(ushort trackIndex, bool mute) { directAudioMute = mute; }
        public bool GetDirectAudioMute(ushort trackIndex) { return directAudioMute; }
    }
}
