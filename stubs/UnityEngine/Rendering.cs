// Stand-in for Unity's rendering types (Camera, Material, Renderer, Sprite, Texture, Graphics, TextMesh)
// and ParticleSystem: nothing is drawn; they keep what the game sets.
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>A perspective camera of 60 degrees, for rays from screen points.</summary>
    public class Camera : Behaviour
    {
        const float FieldOfView = 60f;

        /// <summary>The camera rendering now, while its image effects run.</summary>
        public static Camera current { get; private set; }

        /// <summary>What the camera's image effects last put on the screen (not Unity's).</summary>
        internal string drawn;

        /// <summary>A frame's rendering: each enabled camera's image goes through the OnRenderImage of its behaviours to the screen (a null target).</summary>
        internal static void RenderAll()
        {
            foreach (Camera camera in FindObjectsOfType<Camera>().Where(c => c.isActiveAndEnabled))
            {
                current = camera;
                RenderTexture image = new RenderTexture { name = camera.name };
                foreach (MonoBehaviour b in camera.GetComponents<MonoBehaviour>().Where(b => b.isActiveAndEnabled))
                    b.GetType().GetMethod("OnRenderImage", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(b, new object[] { image, null });
            }
            current = null;
        }

        /// <summary>The first enabled camera tagged MainCamera, as in Unity.</summary>
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.CompareTag("MainCamera"));

        public float aspect => (float)Screen.width / Screen.height;

        /// <summary>The ray from the camera through a screen point; while StandIn.Pointer touches an object there, the ray carries it, so that Physics.Raycast hits it.</summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float t = (float)Math.Tan(FieldOfView * Math.PI / 360.0);
            Vector3 local = new Vector3((2 * pos.x / Screen.width - 1) * t * aspect, (2 * pos.y / Screen.height - 1) * t, 1);
            Ray ray = new Ray(transform.position, transform.rotation * local);
            GameObject over = StandIn.Pointer.Over;
            if (over != null && (new Vector2(pos.x, pos.y) - StandIn.Pointer.Position).magnitude < 0.5f) ray.pointed = over;
            return ray;
        }

        /// <summary>The screen point of a world point (the inverse of ScreenPointToRay); the stand-in's pointer uses it.</summary>
        internal Vector2 ToScreen(Vector3 world)
        {
            float t = (float)Math.Tan(FieldOfView * Math.PI / 360.0);
            Vector3 local = Quaternion.Inverse(transform.rotation) * (world - transform.position);
            if (local.z <= 1e-4f) return new Vector2(Screen.width / 2f, Screen.height / 2f);
            return new Vector2((local.x / (local.z * t * aspect) + 1) / 2 * Screen.width, (local.y / (local.z * t) + 1) / 2 * Screen.height);
        }
    }

    public class Material : Object { }

    public class Texture : Object { }

    public class RenderTexture : Texture { }

    public class Sprite : Object { }

    public static class Graphics
    {
        /// <summary>Draws nothing (the stand-in has no pixels); onto the screen, the rendering camera keeps what went through which material.</summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
            if (dest == null && Camera.current != null) Camera.current.drawn = source?.name + " through " + (mat != null ? mat.name : "no material");
        }
    }

    public class Renderer : Component { }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
    }

    public class TextMesh : Component
    {
        [SerializeField] string m_Text = "";

        public string text { get => m_Text; set => m_Text = value; }
    }

    public class ParticleSystem : Component
    {
        [SerializeField] Color m_StartColor = Color.white;
        bool _playing;

        public bool isPlaying => _playing;

        public Color startColor { get => m_StartColor; set => m_StartColor = value; }

        /// <summary>Plays this system and the systems below it, as Play(withChildren: true) does.</summary>
        public void Play() => SetPlaying(true);

        public void Stop() => SetPlaying(false);

        /// <summary>Removes the particles shown; the stand-in has none, and playing goes on.</summary>
        public void Clear() { }

        void SetPlaying(bool value)
        {
            foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>(true)) system._playing = value;
        }
    }
}
