// Stand-in for Unity's UnityEngine that lets the IRDS scripts run outside the engine:
// the components and assets the scripts use. The rigidbody takes forces; whatever only draws,
// plays or collides keeps its values and does nothing else.
namespace UnityEngine {
    public class Rigidbody : Component {
        public Vector3 velocity;
        public bool useGravity = true;
        public float mass = 1f;

        /// <summary>
        /// The velocity changes at once by force / mass * deltaTime, while Unity's AddForce applies
        /// the force during its next physics step.
        /// </summary>
        public void AddForce(Vector3 force) { velocity += force / mass * Time.deltaTime; }
    }

    public class Camera : Behaviour {
        public float fieldOfView = 60f;
    }

    public class GUIText : Behaviour {
        public string text = "";
        public int fontSize;
        public Font font;
        public Material material = new Material(null);
        public Vector2 pixelOffset;
        public TextAlignment alignment;
    }

    public class GUITexture : Behaviour {
        public Texture2D texture;
        public Rect pixelInset;
    }

    public class AudioSource : Behaviour {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        public float maxDistance = 500f;
        public AudioRolloffMode rolloffMode;
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class Renderer : Component {
        public bool enabled = true;
        public Material material;
        public Bounds bounds;
    }

    public class MeshRenderer : Renderer {
    }

    public class LineRenderer : Renderer {
        public void SetWidth(float start, float end) { }
        public void SetColors(Color start, Color end) { }
        public void SetVertexCount(int count) { }
        public void SetPosition(int index, Vector3 position) { }
    }

    public class MeshFilter : Component {
        public Mesh mesh;
    }

    public class Collider : Component {
        public bool isTrigger;
    }

    public class Terrain : Behaviour {
        public static Terrain activeTerrain; //! there is no terrain
        public TerrainData terrainData;
    }

    public class TerrainData : Object {
        public Vector3 size;
    }

    public class Material : Object {
        public Color color;
        public Shader shader;

        public Material(Shader shader) { this.shader = shader; }
    }

    public class Shader : Object {
        /// <summary>
        /// Every name gives a new shader here, while Unity's Shader.Find returns null for a shader
        /// it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Mesh : Object {
    }

    public class Texture2D : Object {
    }

    public class Font : Object {
    }

    public class AudioClip : Object {
    }
}
