// Stand-in for the Unity engine's rendering components (Camera, Light, Renderer, MeshFilter, Projector, ParticleSystem, Animation): state only, nothing renders.
using System;
using System.Linq;

namespace UnityEngine
{
    [Flags] public enum DepthTextureMode { None = 0, Depth = 1 }

    /// <summary>A camera with an orthographic projection: the screen centre is the camera's position, right/up follow its rotation,
    /// and orthographicSize world units span half the screen height.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 10f;
        public DepthTextureMode depthTextureMode { get; set; }
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);

        /// <summary>The first enabled camera on a live object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                return Engine.LiveObjects().Where(g => g.CompareTag("MainCamera"))
                    .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
            }
        }

        float PixelsPerUnit { get { return Screen.height / 2f / orthographicSize; } }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 d = position - t.position;
            return new Vector3(Screen.width / 2f + Vector3.Dot(d, t.right) * PixelsPerUnit,
                               Screen.height / 2f + Vector3.Dot(d, t.up) * PixelsPerUnit,
                               Vector3.Dot(d, t.forward));
        }

        /// <summary>A ray from the screen point's place on the camera plane along the camera's forward.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Transform t = transform;
            Vector3 origin = t.position + t.right * ((position.x - Screen.width / 2f) / PixelsPerUnit)
                                        + t.up * ((position.y - Screen.height / 2f) / PixelsPerUnit);
            return new Ray(origin, t.forward);
        }
    }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
        public Color color { get; set; } = Color.white;
    }

    public class Renderer : Component
    {
        Material[] m_Shared = new Material[0];
        [NonSerialized] Material[] m_Instances;

        public bool enabled { get; set; } = true;

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Shared.Clone(); }
            set { m_Shared = value ?? new Material[0]; m_Instances = null; }
        }

        /// <summary>This renderer's own copies of its shared materials, made on first use.</summary>
        public Material[] materials
        {
            get
            {
                if (m_Instances == null) m_Instances = m_Shared.Select(Instance).ToArray();
                return (Material[])m_Instances.Clone();
            }
            set { m_Shared = value ?? new Material[0]; m_Instances = (Material[])m_Shared.Clone(); }
        }

        public Material material
        {
            get
            {
                if (m_Shared.Length == 0) sharedMaterials = new[] { new Material { name = name } };
                return materials[0];
            }
            set { materials = new[] { value }; }
        }

        static Material Instance(Material shared)
        {
            if (shared == null) return null;
            var copy = Object.Instantiate(shared);
            copy.name = shared.name + " (Instance)";
            return copy;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Transform[] bones { get; set; } = new Transform[0];
        public Mesh sharedMesh { get; set; }
        public Transform rootBone { get; set; }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        /// <summary>The mesh; a new empty one is assigned when there is none, as the engine does.</summary>
        public Mesh mesh
        {
            get { return sharedMesh ?? (sharedMesh = new Mesh { name = name }); }
            set { sharedMesh = value; }
        }
    }

    public class Projector : Behaviour
    {
        public float orthographicSize { get; set; } = 10f;
    }

    public class ParticleSystem : Component
    {
        public void Stop() { }
        public void Clear() { }
        public void Emit(int count) { }
    }

    /// <summary>The legacy Animation component: no clips run.</summary>
    public class Animation : Behaviour
    {
        public bool Play() { return true; }
    }
}
