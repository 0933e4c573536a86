// Engine stand-in: renderers, materials, shaders and meshes keep what they are given; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();

        internal Shader()
        {
            name = string.Empty;
        }

        /// <summary>A shader named after the argument (the same object for the same name): every shader is there.</summary>
        public static Shader Find(string name)
        {
            var key = name ?? string.Empty;
            if (!_shaders.TryGetValue(key, out var shader) || !shader)
            {
                shader = new Shader { name = key };
                _shaders[key] = shader;
            }

            return shader;
        }
    }

    /// <summary>Keeps the property values it is given, by name. HasProperty answers true for a name once a value was set.</summary>
    public class Material : Object
    {
        // Immutable maps: a copy made by Object.Instantiate (a memberwise clone) does not share later changes.
        private ImmutableDictionary<string, Color> _colors = ImmutableDictionary<string, Color>.Empty;
        private ImmutableDictionary<string, float> _floats = ImmutableDictionary<string, float>.Empty;
        private ImmutableDictionary<string, Texture> _textures = ImmutableDictionary<string, Texture>.Empty;
        private ImmutableDictionary<string, Vector4> _vectors = ImmutableDictionary<string, Vector4>.Empty;

        internal Material()
        {
            name = string.Empty;
        }

        /// <summary>A copy of the source's shader and values (a renderer's own instance of a shared material).</summary>
        internal Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            mainTextureOffset = source.mainTextureOffset;
            _colors = source._colors;
            _floats = source._floats;
            _textures = source._textures;
            _vectors = source._vectors;
        }

        public Shader shader { get; set; }

        public Vector2 mainTextureOffset { get; set; }

        public bool HasProperty(string name)
        {
            return name != null
                && (_colors.ContainsKey(name) || _floats.ContainsKey(name) || _textures.ContainsKey(name) || _vectors.ContainsKey(name));
        }

        public float GetFloat(string name)
        {
            return _floats.TryGetValue(name, out var value) ? value : 0f;
        }

        public void SetFloat(string name, float value)
        {
            _floats = _floats.SetItem(name, value);
        }

        public void SetColor(string name, Color value)
        {
            _colors = _colors.SetItem(name, value);
        }

        public void SetTexture(string name, Texture value)
        {
            _textures = _textures.SetItem(name, value);
        }

        public void SetVector(string name, Vector4 value)
        {
            _vectors = _vectors.SetItem(name, value);
        }
    }

    /// <summary>Keeps its materials. Reading material (or materials) gives the renderer its own copy of the shared
    /// material the first time, named "... (Instance)", as Unity does; with no material it makes a blank one.</summary>
    public class Renderer : Component
    {
        /// <summary>The material slots (a prefab may give them).</summary>
        [SerializeField]
        private Material[] _sharedMaterials = new Material[0];

        /// <summary>The copies this renderer made of its slots' materials: a clone makes its own again.</summary>
        [NonSerialized]
        private Material[] _instances;

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get { return _sharedMaterials != null && _sharedMaterials.Length > 0 ? _sharedMaterials[0] : null; }
            set { SetSlot(value); }
        }

        public Material material
        {
            get { return Instance(0); }
            set { SetSlot(value); }
        }

        public Material[] materials
        {
            get
            {
                var count = Math.Max(1, _sharedMaterials?.Length ?? 0);
                var result = new Material[count];
                for (var i = 0; i < count; i++)
                {
                    result[i] = Instance(i);
                }

                return result;
            }
        }

        private void SetSlot(Material value)
        {
            var slots = _sharedMaterials == null || _sharedMaterials.Length == 0
                ? new Material[1]
                : (Material[])_sharedMaterials.Clone();
            slots[0] = value;
            _sharedMaterials = slots;
        }

        private Material Instance(int index)
        {
            if (_sharedMaterials == null || _sharedMaterials.Length <= index)
            {
                var grown = new Material[index + 1];
                _sharedMaterials?.CopyTo(grown, 0);
                _sharedMaterials = grown;
            }

            if (_instances == null || _instances.Length != _sharedMaterials.Length)
            {
                var instances = new Material[_sharedMaterials.Length];
                if (_instances != null)
                {
                    Array.Copy(_instances, instances, Math.Min(_instances.Length, instances.Length));
                }

                _instances = instances;
            }

            var shared = _sharedMaterials[index];
            if (shared == null || !ReferenceEquals(shared, _instances[index]))
            {
                var copy = shared == null ? new Material { name = "Default-Material" } : new Material(shared);
                copy.name += " (Instance)";
                _sharedMaterials = (Material[])_sharedMaterials.Clone();
                _sharedMaterials[index] = copy;
                _instances[index] = copy;
            }

            return _instances[index];
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    /// <summary>Keeps its positions.</summary>
    public class LineRenderer : Renderer
    {
        private Vector3[] _positions = new Vector3[0];

        public int positionCount
        {
            get { return _positions.Length; }
            set
            {
                var positions = new Vector3[Math.Max(0, value)];
                Array.Copy(_positions, positions, Math.Min(_positions.Length, positions.Length));
                _positions = positions;
            }
        }

        public Vector3 GetPosition(int index)
        {
            if (index < 0 || index >= _positions.Length)
            {
                Debug.LogError($"LineRenderer.GetPosition index out of bounds: {index} (positionCount {_positions.Length})");
                return Vector3.zero;
            }

            return _positions[index];
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= _positions.Length)
            {
                Debug.LogError($"LineRenderer.SetPosition index out of bounds: {index} (positionCount {_positions.Length})");
                return;
            }

            _positions[index] = position;
        }

        /// <summary>Sets the first positionCount positions (or fewer, if the array is shorter).</summary>
        public void SetPositions(Vector3[] positions)
        {
            if (positions == null)
            {
                return;
            }

            Array.Copy(positions, _positions, Math.Min(positions.Length, _positions.Length));
        }
    }

    /// <summary>Keeps its mesh. Reading mesh gives the filter its own copy of a mesh it was not given through the setter
    /// (a shared asset), named "... Instance", as Unity does; with no mesh it makes an empty one.</summary>
    public class MeshFilter : Component
    {
        [SerializeField]
        private Mesh _mesh;

        [NonSerialized]
        private Mesh _ownMesh;

        public Mesh mesh
        {
            get
            {
                if (_mesh == null || !ReferenceEquals(_mesh, _ownMesh))
                {
                    _ownMesh = _mesh == null ? new Mesh() : _mesh.Copy();
                    if (_mesh != null)
                    {
                        _ownMesh.name = _mesh.name + " Instance";
                    }

                    _mesh = _ownMesh;
                }

                return _mesh;
            }
            set
            {
                _mesh = value;
                _ownMesh = value;
            }
        }
    }

    /// <summary>Keeps vertices, normals, uv and the triangles of each submesh; the arrays go in and out as copies.</summary>
    public class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];
        private Vector3[] _normals = new Vector3[0];
        private Vector2[] _uv = new Vector2[0];
        private int[][] _subMeshes = { new int[0] };
        private TriangleTree _tree;
        private int[][] _treeOf;

        public Mesh()
        {
            name = string.Empty;
        }

        public Vector3[] vertices
        {
            get { return (Vector3[])_vertices.Clone(); }
            set { _vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
        }

        public Vector3[] normals
        {
            get { return (Vector3[])_normals.Clone(); }
            set { _normals = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])_uv.Clone(); }
            set { _uv = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
        }

        /// <summary>Sets the mesh to a single submesh with these triangles.</summary>
        public int[] triangles
        {
            set { _subMeshes = new[] { value == null ? new int[0] : (int[])value.Clone() }; }
        }

        public int subMeshCount => _subMeshes.Length;

        /// <summary>The triangles sorted into nested boxes for Physics, sorted again once vertices or triangles change.</summary>
        internal TriangleTree Tree
        {
            get
            {
                if (_tree == null || !ReferenceEquals(_tree.Vertices, _vertices) || !ReferenceEquals(_treeOf, _subMeshes))
                {
                    _tree = new TriangleTree(_vertices, _subMeshes);
                    _treeOf = _subMeshes;
                }

                return _tree;
            }
        }

        public int[] GetTriangles(int submesh)
        {
            if (submesh < 0 || submesh >= _subMeshes.Length)
            {
                Debug.LogError($"Failed getting triangles. Submesh index {submesh} is out of bounds.");
                return new int[0];
            }

            return (int[])_subMeshes[submesh].Clone();
        }

        public void SetTriangles(int[] triangles, int submesh)
        {
            if (submesh < 0 || submesh >= _subMeshes.Length)
            {
                Debug.LogError($"Failed setting triangles. Submesh index {submesh} is out of bounds.");
                return;
            }

            var subMeshes = (int[][])_subMeshes.Clone();
            subMeshes[submesh] = triangles == null ? new int[0] : (int[])triangles.Clone();
            _subMeshes = subMeshes;
        }

        /// <summary>The mesh keeps no bounds: nothing to do.</summary>
        public void RecalculateBounds()
        {
        }

        /// <summary>Each vertex normal is the normalized sum of the (area-weighted) normals of the triangles that use it.</summary>
        public void RecalculateNormals()
        {
            var sums = new Vector3[_vertices.Length];
            foreach (var triangles in _subMeshes)
            {
                for (var i = 0; i + 2 < triangles.Length; i += 3)
                {
                    int a = triangles[i], b = triangles[i + 1], c = triangles[i + 2];
                    if (a < 0 || b < 0 || c < 0 || a >= sums.Length || b >= sums.Length || c >= sums.Length)
                    {
                        continue;
                    }

                    var face = Vector3.Cross(_vertices[b] - _vertices[a], _vertices[c] - _vertices[a]);
                    sums[a] += face;
                    sums[b] += face;
                    sums[c] += face;
                }
            }

            _normals = sums.Select(n => n.normalized).ToArray();
        }

        internal Mesh Copy()
        {
            return new Mesh
            {
                name = name,
                _vertices = _vertices,
                _normals = _normals,
                _uv = _uv,
                _subMeshes = _subMeshes
            };
        }
    }
}
