// Stand-in for UnityEngine's rendering types (engine not available here): cameras, renderers, meshes, materials,
// textures and sprites that keep the values set on them and draw nothing; bounds and camera mapping are computed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Default = 7,
    }

    public class Camera : Behaviour
    {
        static Camera mainOverride;

        // The camera set by the host, else the first live camera tagged "MainCamera".
        public static Camera main
        {
            get { return mainOverride != null ? mainOverride : FindObjectsOfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.CompareTag("MainCamera")); }
            // Unity's Camera.main can only be read, so this setter is the stub's own.
            set { mainOverride = value; }
        }

        float? aspectOverride;
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public int cullingMask = -1;
        public Color backgroundColor;
        public RenderTexture targetTexture;

        public float aspect
        {
            // Unless set, the aspect here comes from the screen size even when a target texture is
            // set; Unity takes it from the camera's pixel rect, which follows the target texture.
            get { return aspectOverride ?? (float)Screen.width / Screen.height; }
            set { aspectOverride = value; }
        }

        // Orthographic mapping: the screen's height spans 2 * orthographicSize world units around the camera.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            // This mapping and WorldToScreenPoint hold only for an unrotated orthographic camera
            // that covers the whole screen. They ignore the orthographic flag, the camera's
            // rotation and its viewport rect, while Unity uses the camera's full projection.
            float k = 2f * orthographicSize / Screen.height;
            Vector3 c = transform.position;
            return new Vector3(c.x + (position.x - Screen.width / 2f) * k, c.y + (position.y - Screen.height / 2f) * k, c.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            float k = Screen.height / (2f * orthographicSize);
            Vector3 c = transform.position;
            return new Vector3(Screen.width / 2f + (position.x - c.x) * k, Screen.height / 2f + (position.y - c.y) * k, position.z - c.z);
        }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingOrder;
        public string sortingLayerName = "Default";
        public Material[] sharedMaterials = new Material[0];
        MaterialPropertyBlock propertyBlock;
        // The material instances this renderer made for itself; kept outside the object so a copy does not own them.
        static readonly ConditionalWeakTable<Renderer, Material[]> ownMaterials = new ConditionalWeakTable<Renderer, Material[]>();

        /// <summary>
        /// Here visible just means enabled on an object that is active in the hierarchy; in Unity
        /// it means that some camera, the scene view included, currently renders it.
        /// </summary>
        public bool isVisible => enabled && gameObject.activeInHierarchy;

        public Material sharedMaterial
        {
            get { return sharedMaterials != null && sharedMaterials.Length > 0 ? sharedMaterials[0] : null; }
            set { sharedMaterials = new[] { value }; }
        }

        // Like the engine: the first read gives this renderer its own copies of the shared materials.
        public Material[] materials
        {
            get
            {
                if (!ownMaterials.TryGetValue(this, out var own) || own != sharedMaterials)
                {
                    sharedMaterials = (sharedMaterials != null && sharedMaterials.Length > 0 ? sharedMaterials : new Material[] { null }).Select(m => m != null ? new Material(m) : new Material((Shader)null)).ToArray();
                    ownMaterials.AddOrUpdate(this, sharedMaterials);
                }
                return sharedMaterials.ToArray();
            }
            set { sharedMaterials = value.ToArray(); ownMaterials.AddOrUpdate(this, sharedMaterials); }
        }

        public Material material
        {
            get { return materials[0]; }
            set { sharedMaterial = value; ownMaterials.AddOrUpdate(this, sharedMaterials); }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties) { propertyBlock = properties == null ? null : new MaterialPropertyBlock(properties); }
        public void GetPropertyBlock(MaterialPropertyBlock dest) { dest.CopyFrom(propertyBlock); }

        // World-space box around the local bounds.
        public Bounds bounds
        {
            get
            {
                Bounds local = localBounds;
                Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
                for (int i = 0; i < 8; i++)
                {
                    Vector3 p = transform.TransformPoint(new Vector3((i & 1) == 0 ? local.min.x : local.max.x, (i & 2) == 0 ? local.min.y : local.max.y, (i & 4) == 0 ? local.min.z : local.max.z));
                    min = Vector3.Min(min, p);
                    max = Vector3.Max(max, p);
                }
                return new Bounds((min + max) / 2f, max - min);
            }
        }

        /// <summary>
        /// A subtype without an override, such as LineRenderer here, gets a zero-size box at its
        /// pivot; Unity bounds a line renderer by its points.
        /// </summary>
        internal virtual Bounds localBounds => new Bounds(Vector3.zero, Vector3.zero);
    }

    public class MeshRenderer : Renderer
    {
        public Mesh additionalVertexStreams;

        internal override Bounds localBounds
        {
            get
            {
                var filter = GetComponent<MeshFilter>();
                return filter != null && filter.sharedMesh != null ? filter.sharedMesh.bounds : base.localBounds;
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
        public bool flipY;

        internal override Bounds localBounds => sprite != null ? sprite.bounds : base.localBounds;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];
        public float startWidth = 1f;
        public float endWidth = 1f;
        public Color startColor = Color.white;
        public Color endColor = Color.white;
        public bool useWorldSpace = true;

        public int positionCount
        {
            get { return positions.Length; }
            set { Array.Resize(ref positions, value); }
        }

        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
        public Vector3 GetPosition(int index) { return positions[index]; }
        /// <summary>
        /// This replaces the whole list and so changes positionCount; Unity's SetPositions writes
        /// at most positionCount points and leaves the count as it was.
        /// </summary>
        public void SetPositions(Vector3[] newPositions) { positions = newPositions.ToArray(); }
        public int GetPositions(Vector3[] dest) { int n = Math.Min(dest.Length, positions.Length); Array.Copy(positions, dest, n); return n; }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        static readonly ConditionalWeakTable<MeshFilter, Mesh> ownMesh = new ConditionalWeakTable<MeshFilter, Mesh>();

        // Like the engine: the first read gives this filter its own copy of the shared mesh.
        public Mesh mesh
        {
            get
            {
                // With no shared mesh this returns null; Unity creates a new empty mesh and
                // assigns it instead.
                if (sharedMesh != null && (!ownMesh.TryGetValue(this, out var own) || own != sharedMesh))
                {
                    sharedMesh = new Mesh(sharedMesh);
                    ownMesh.AddOrUpdate(this, sharedMesh);
                }
                return sharedMesh;
            }
            set { sharedMesh = value; ownMesh.AddOrUpdate(this, value); }
        }
    }

    public class Mesh : Object
    {
        Vector3[] _vertices = new Vector3[0];
        Vector3[] _normals = new Vector3[0];
        Vector2[] _uv = new Vector2[0];
        Color[] _colors = new Color[0];
        int[] _triangles = new int[0];

        public Mesh() { }

        internal Mesh(Mesh source)
        {
            name = source.name;
            _vertices = source._vertices.ToArray();
            _normals = source._normals.ToArray();
            _uv = source._uv.ToArray();
            _colors = source._colors.ToArray();
            _triangles = source._triangles.ToArray();
        }

        public Vector3[] vertices { get { return _vertices.ToArray(); } set { _vertices = value.ToArray(); } }
        public Vector3[] normals { get { return _normals.ToArray(); } set { _normals = value.ToArray(); } }
        public Vector2[] uv { get { return _uv.ToArray(); } set { _uv = value.ToArray(); } }
        public Color[] colors { get { return _colors.ToArray(); } set { _colors = value.ToArray(); } }
        public int[] triangles { get { return _triangles.ToArray(); } set { _triangles = value.ToArray(); } }
        public int vertexCount => _vertices.Length;

        public Bounds bounds
        {
            get
            {
                if (_vertices.Length == 0)
                {
                    return new Bounds(Vector3.zero, Vector3.zero);
                }
                Vector3 min = _vertices[0], max = _vertices[0];
                foreach (var v in _vertices)
                {
                    min = Vector3.Min(min, v);
                    max = Vector3.Max(max, v);
                }
                return new Bounds((min + max) / 2f, max - min);
            }
        }

        public void Clear()
        {
            _vertices = new Vector3[0];
            _normals = new Vector3[0];
            _uv = new Vector2[0];
            _colors = new Color[0];
            _triangles = new int[0];
        }

        public void SetVertices(List<Vector3> inVertices) { _vertices = inVertices.ToArray(); }
        /// <summary>
        /// The submesh index is ignored here and there is only one triangle list; Unity keeps one
        /// list per submesh.
        /// </summary>
        public void SetTriangles(int[] inTriangles, int submesh) { _triangles = inTriangles.ToArray(); }
        public void SetTriangles(List<int> inTriangles, int submesh) { _triangles = inTriangles.ToArray(); }

        // Bounds are always computed from the vertices.
        public void RecalculateBounds() { }

        public void RecalculateNormals()
        {
            var n = new Vector3[_vertices.Length];
            for (int i = 0; i + 2 < _triangles.Length; i += 3)
            {
                Vector3 a = _vertices[_triangles[i]], b = _vertices[_triangles[i + 1]], c = _vertices[_triangles[i + 2]];
                Vector3 f = Vector3.Cross(b - a, c - a);
                n[_triangles[i]] += f;
                n[_triangles[i + 1]] += f;
                n[_triangles[i + 2]] += f;
            }
            _normals = n.Select(v => v.normalized).ToArray();
        }

        /// <summary>
        /// This does nothing here; in Unity, passing true frees the CPU copy, so scripts can no
        /// longer read the mesh data.
        /// </summary>
        public void UploadMeshData(bool markNoLongerReadable) { }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        public static int PropertyToID(string name)
        {
            // IDs here count up from 1 in the order of first use; Unity's IDs are other numbers,
            // so only the equality of IDs within a run carries over.
            if (!ids.TryGetValue(name, out int id))
            {
                ids[name] = id = ids.Count + 1;
            }
            return id;
        }

        public static Shader Find(string name)
        {
            // Any name gives a shader here, made on first use; Unity's Shader.Find returns null
            // for a name that matches no shader.
            if (!shaders.TryGetValue(name, out var shader))
            {
                shaders[name] = shader = new Shader { name = name };
            }
            return shader;
        }
    }

    // Property values keyed by Shader.PropertyToID.
    public class MaterialPropertyBlock
    {
        internal Dictionary<int, object> values = new Dictionary<int, object>();

        public MaterialPropertyBlock() { }
        internal MaterialPropertyBlock(MaterialPropertyBlock source) { CopyFrom(source); }
        internal void CopyFrom(MaterialPropertyBlock source) { values = source == null ? new Dictionary<int, object>() : new Dictionary<int, object>(source.values); }

        public bool isEmpty => values.Count == 0;
        public void Clear() { values.Clear(); }
        T Get<T>(int id) { return values.TryGetValue(id, out var v) && v is T t ? t : default; }

        public void SetFloat(string name, float value) { values[Shader.PropertyToID(name)] = value; }
        public void SetFloat(int id, float value) { values[id] = value; }
        public float GetFloat(string name) { return Get<float>(Shader.PropertyToID(name)); }
        public float GetFloat(int id) { return Get<float>(id); }
        public void SetColor(string name, Color value) { values[Shader.PropertyToID(name)] = value; }
        public void SetColor(int id, Color value) { values[id] = value; }
        public Color GetColor(string name) { return Get<Color>(Shader.PropertyToID(name)); }
        public Color GetColor(int id) { return Get<Color>(id); }
        public void SetVector(string name, Vector4 value) { values[Shader.PropertyToID(name)] = value; }
        public void SetVector(int id, Vector4 value) { values[id] = value; }
        public Vector4 GetVector(string name) { return Get<Vector4>(Shader.PropertyToID(name)); }
        public Vector4 GetVector(int id) { return Get<Vector4>(id); }
        public void SetTexture(string name, Texture value) { values[Shader.PropertyToID(name)] = value; }
        public void SetTexture(int id, Texture value) { values[id] = value; }
        public Texture GetTexture(string name) { return Get<Texture>(Shader.PropertyToID(name)); }
        public Texture GetTexture(int id) { return Get<Texture>(id); }
    }

    public class Material : Object
    {
        public Shader shader;
        MaterialPropertyBlock properties = new MaterialPropertyBlock();

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            properties = new MaterialPropertyBlock(source.properties);
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        /// <summary>
        /// This is true here only once a value has been set on the material. Unity answers from the
        /// shader's declared properties, and getting an unset property gives the shader's default,
        /// not the type's default as here.
        /// </summary>
        public bool HasProperty(string name) { return properties.values.ContainsKey(Shader.PropertyToID(name)); }
        public bool HasProperty(int id) { return properties.values.ContainsKey(id); }

        public void SetFloat(string name, float value) { properties.SetFloat(name, value); }
        public void SetFloat(int id, float value) { properties.SetFloat(id, value); }
        public float GetFloat(string name) { return properties.GetFloat(name); }
        public float GetFloat(int id) { return properties.GetFloat(id); }
        public void SetInt(string name, int value) { properties.SetFloat(name, value); }
        public int GetInt(string name) { return (int)properties.GetFloat(name); }
        public void SetColor(string name, Color value) { properties.SetColor(name, value); }
        public void SetColor(int id, Color value) { properties.SetColor(id, value); }
        public Color GetColor(string name) { return properties.GetColor(name); }
        public Color GetColor(int id) { return properties.GetColor(id); }
        public void SetVector(string name, Vector4 value) { properties.SetVector(name, value); }
        public void SetVector(int id, Vector4 value) { properties.SetVector(id, value); }
        public Vector4 GetVector(string name) { return properties.GetVector(name); }
        public Vector4 GetVector(int id) { return properties.GetVector(id); }
        public void SetTexture(string name, Texture value) { properties.SetTexture(name, value); }
        public void SetTexture(int id, Texture value) { properties.SetTexture(id, value); }
        public Texture GetTexture(string name) { return properties.GetTexture(name); }
        public Texture GetTexture(int id) { return properties.GetTexture(id); }
    }

    public class Texture : Object
    {
        public int width;
        public int height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class RenderTexture : Texture
    {
        public int depth;
        public RenderTextureFormat format;

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            this.format = format;
        }

        public void Release() { }
    }

    // A sprite: rect and pivot in texture pixels, pixelsPerUnit to world units.
    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;
        public Vector2 pivot;
        public float pixelsPerUnit = 100f;

        /// <summary>
        /// The box here spans the whole rect; Unity takes a sprite's bounds from its generated
        /// mesh, which can be smaller than the rect when the mesh is tight.
        /// </summary>
        public Bounds bounds => new Bounds(new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit, 0f), new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f));
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }
        public int particleCount { get; private set; }
        float duration = 5f;
        bool loop = true;

        // Like the engine's modules: a handle whose settings write through to the system.
        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            /// <summary>
            /// The stub accepts a new duration at any time; Unity rejects setting the duration
            /// while the system is playing.
            /// </summary>
            public float duration { get { return system.duration; } set { system.duration = value; } }
            public bool loop { get { return system.loop; } set { system.loop = value; } }
        }

        public MainModule main => new MainModule(this);

        /// <summary>
        /// Nothing is simulated here. Play emits no particles, and the count only grows through
        /// Emit until Clear, since no particle ages or dies as in Unity.
        /// </summary>
        public void Play() { isPlaying = true; isPaused = false; }
        public void Stop() { isPlaying = false; isPaused = false; }
        public void Pause() { isPlaying = false; isPaused = true; }
        public void Clear() { particleCount = 0; }
        public void Emit(int count) { particleCount += count; }
    }

    public class Canvas : Behaviour
    {
        public int sortingOrder;
        public Camera worldCamera;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;
    }
}
