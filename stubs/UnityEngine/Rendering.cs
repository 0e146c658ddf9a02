// Stand-in for the game engine's rendering, audio and effects: materials, textures, renderers,
// cameras, lights, text meshes, audio sources and particle emitters keep the state the scripts
// set and read; nothing is drawn or heard.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;

        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            mainTexture = source.mainTexture;
        }

        public void SetColor(string propertyName, Color value)
        {
            // The property name is ignored and the one color field is set whatever it names; Unity
            // sets only the named shader property.
            color = value;
        }

        public override string ToString()
        {
            return "Material " + color + (mainTexture != null ? ", " + mainTexture : "");
        }
    }

    public class Texture : Object
    {
        public int width;
        public int height;
    }

    public class Texture2D : Texture
    {
        Color[] pixels;
        public int applied;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = Enumerable.Repeat(Color.white, width * height).ToArray();
        }

        // A pixel outside the texture is left alone.
        public void SetPixel(int x, int y, Color color)
        {
            // Unity does not drop an out-of-range pixel but clamps or repeats its coordinates by
            // the texture's wrap mode.
            if (x >= 0 && y >= 0 && x < width && y < height)
                pixels[y * width + x] = color;
        }

        public Color GetPixel(int x, int y)
        {
            return pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        }

        public void Apply() { applied++; }

        public int painted { get { return pixels.Count(p => p != Color.white); } }

        public override string ToString()
        {
            return string.Format("Texture2D {0}x{1}: {2} painted pixels, applied {3} times", width, height, painted, applied);
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] materials = { new Material() };

        public Material material
        {
            // Returns the shared first material itself, whereas Unity's Renderer.material gives a
            // copy made for this renderer on first access.
            get { return materials[0]; }
            set { materials[0] = value; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class TrailRenderer : Renderer { }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;

        public static Camera main
        {
            get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera"); }
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            float t = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float x = (position.x / Screen.width * 2 - 1) * t * Screen.width / Screen.height;
            float y = (position.y / Screen.height * 2 - 1) * t;
            return new Ray(transform.position, transform.rotation * new Vector3(x, y, 1));
        }
    }

    public class Light : Behaviour
    {
        public float intensity = 1;
        public Color color = Color.white;
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Animator : Behaviour { }

    public class AudioClip : Object
    {
        public float length;

        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float pitch = 1;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        float playedAt = -1;

        public bool isPlaying
        {
            get { return playedAt >= 0 && clip != null && (loop || Time.time - playedAt < clip.length); }
        }

        public void Play() { playedAt = Time.time; }

        public void Stop() { playedAt = -1; }
    }

    public class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency = 5000;
    }

    // Counts what it is asked to emit.
    public class ParticleEmitter : Component
    {
        public int emitted;

        public void Emit() { emitted++; }
    }

    public class EllipsoidParticleEmitter : ParticleEmitter { }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color = Color.white;
    }
}

namespace UnityStandardAssets.ImageEffects
{
    public class Blur : UnityEngine.MonoBehaviour
    {
        public int iterations;
    }
}
