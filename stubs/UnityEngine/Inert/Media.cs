// Stand-in for UnityEngine's image and sound assets and players (Texture, Texture2D, Sprite, AudioClip, AudioSource, AudioListener): inert state.
namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; } = 100;
        public virtual int height { get; set; } = 100;
    }

    public class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    // Placeholder art: the asset loader makes one per address (name = address).
    public sealed class Sprite : Object
    {
        public Texture2D texture { get; set; } = new Texture2D();
        public Sprite() { }
        public Sprite(string name) { this.name = name; }
    }

    public class AudioClip : Object
    {
        public float length { get; set; } = 1f;
        public AudioClip() { }
        public AudioClip(string name) { this.name = name; }
    }

    public sealed class AudioListener : Behaviour { }

    // Remembers what it plays. A non-looping clip "ends" on the next frame.
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool mute;
        public bool loop;
        bool playing;
        int playId;
        public bool isPlaying => playing;

        public void Play()
        {
            if (clip == null) { playing = false; return; }
            playing = true;
            int id = ++playId;
            if (!loop) EngineLoop.NextFrame(() => { if (playId == id && !loop) playing = false; });
        }

        public void PlayOneShot(AudioClip c) { }
        public void Stop() { playing = false; playId++; }
        public void Pause() { playing = false; playId++; }
    }
}
