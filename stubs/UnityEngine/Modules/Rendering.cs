// Stand-in for Unity's rendering types (engine core: Renderer, MeshRenderer, SkinnedMeshRenderer,
// SpriteRenderer, Material, Shader, MaterialPropertyBlock, Texture, Texture2D, Sprite, Mesh, MeshFilter,
// CombineInstance; UnityEngine.Rendering.ShadowCastingMode): values kept, nothing drawn. Assets have
// public parameterless constructors so Resources.Load can make blank ones.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1,
        TwoSided = 2,
        ShadowsOnly = 3
    }
}

namespace UnityEngine
{
    public class Shader : Object
    {
        public Shader()
        {
        }
    }

    public class Texture : Object
    {
        public Texture()
        {
        }
    }

    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        DXT1 = 10,
        DXT5 = 12,
        ETC_RGB4 = 34,
        ETC2_RGBA8 = 47
    }

    public class Texture2D : Texture
    {
        public TextureFormat format = TextureFormat.RGBA32;

        public Texture2D()
        {
        }

        // No pixels are held: a blank texture has no data.
        public byte[] GetRawTextureData()
        {
            return new byte[0];
        }
    }

    public class Sprite : Object
    {
        public Sprite()
        {
        }
    }

    public class Material : Object
    {
        private Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();

        public Texture mainTexture;

        public Material()
        {
        }

        public void SetColor(string name, Color value)
        {
            m_Colors[name] = value;
        }

        public Color GetColor(string name)
        {
            Color c;
            return m_Colors.TryGetValue(name, out c) ? c : new Color(0f, 0f, 0f, 0f);
        }
    }

    public class MaterialPropertyBlock
    {
        internal Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();

        public void SetColor(string name, Color value)
        {
            m_Colors[name] = value;
        }

        public Color GetColor(string name)
        {
            Color c;
            return m_Colors.TryGetValue(name, out c) ? c : new Color(0f, 0f, 0f, 0f);
        }
    }

    public class Renderer : Component
    {
        private bool m_Enabled = true;
        private Material[] m_Materials = new Material[0];
        private Dictionary<string, Color> m_Block = new Dictionary<string, Color>();

        public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;
        public bool receiveShadows = true;

        public Renderer()
        {
        }

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; }
        }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0)
                {
                    m_Materials = new Material[1];
                }
                m_Materials[0] = value;
            }
        }

        // No per-renderer copy is made: the same material as sharedMaterial.
        public Material material
        {
            get { return sharedMaterial; }
            set { sharedMaterial = value; }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            // A null block throws here, whereas Unity accepts null to clear the renderer's
            // property block.
            m_Block = new Dictionary<string, Color>(properties.m_Colors);
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest.m_Colors = new Dictionary<string, Color>(m_Block);
        }
    }

    public class MeshRenderer : Renderer
    {
        public MeshRenderer()
        {
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public SkinnedMeshRenderer()
        {
        }
    }

    /// <summary>
    /// Unlike Unity's SpriteRenderer, there is no sprite member here, only color.
    /// </summary>
    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;

        public SpriteRenderer()
        {
        }
    }

    public class Mesh : Object
    {
        private int m_VertexCount;

        public Mesh()
        {
        }

        public int vertexCount
        {
            get { return m_VertexCount; }
        }

        // Only the vertex count is kept: the sum of the parts.
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            int count = 0;
            foreach (CombineInstance c in combine)
            {
                if (c.mesh != null)
                {
                    count += c.mesh.vertexCount;
                }
            }
            m_VertexCount = count;
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh;
        public Matrix4x4 transform;
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;

        /// <summary>
        /// Both names share one field: Unity's MeshFilter.mesh hands back a per-filter copy of the
        /// shared mesh, while here it returns the very same Mesh.
        /// </summary>
        public Mesh sharedMesh { get { return mesh; } set { mesh = value; } }

        public MeshFilter()
        {
        }
    }
}
