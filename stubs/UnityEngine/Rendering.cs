// Part of the Unity engine stand-in: renderers, colliders, layers and canvases hold their values; nothing is drawn or collides.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] bool isEnabled = true;
        [SerializeField] Material[] sharedMaterialList = new Material[0];
        bool ownMaterial;
        public int sortingOrder;
        public int sortingLayerID;
        public string sortingLayerName = "Default";

        public bool enabled { get => isEnabled; set => isEnabled = value; }
        /// <summary>
        /// True when the renderer is enabled and its object is active; in Unity it means some
        /// camera sees the renderer.
        /// </summary>
        public bool isVisible => isEnabled && gameObject.activeInHierarchy;
        /// <summary>
        /// A zero-size box at the transform's position, since no geometry is measured; Unity gives
        /// the world bounds of what is drawn.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, Vector3.zero);
        public Material sharedMaterial { get => sharedMaterialList.Length > 0 ? sharedMaterialList[0] : null; set { sharedMaterialList = new[] { value }; ownMaterial = false; } }
        public Material[] sharedMaterials { get => sharedMaterialList; set => sharedMaterialList = value; }
        /// <summary>
        /// Returns the shared array itself; in Unity, reading materials gives this renderer its own
        /// copies.
        /// </summary>
        public Material[] materials { get => sharedMaterialList; set => sharedMaterialList = value; }

        // Like the engine, reading material gives this renderer its own copy.
        public Material material
        {
            get
            {
                if (sharedMaterial != null && !ownMaterial)
                {
                    sharedMaterial = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" };
                    ownMaterial = true;
                }
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                ownMaterial = true;
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX, flipY;
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        /// <summary>
        /// Gives the shared mesh itself; in Unity the mesh getter hands out a copy owned by this
        /// filter.
        /// </summary>
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }

    public class Collider : Component
    {
        [SerializeField] bool isEnabled = true;
        public bool isTrigger;
        public bool enabled { get => isEnabled; set => isEnabled = value; }
        /// <summary>
        /// Zero-size here as well; in Unity a collider's bounds enclose its shape.
        /// </summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        public Vector3 ClosestPointOnBounds(Vector3 position) => bounds.ClosestPoint(position);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale));
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
    }

    [Serializable]
    public struct LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        [SerializeField] int mask;

        public int value { get => mask; set => mask = value; }

        public static implicit operator int(LayerMask m) => m.mask;
        public static implicit operator LayerMask(int i) => new LayerMask { mask = i };

        public static int NameToLayer(string layerName) => layerName == "" ? -1 : Array.IndexOf(names, layerName);
        public static string LayerToName(int layer) => layer >= 0 && layer < names.Length ? names[layer] : "";

        public static int GetMask(params string[] layerNames)
        {
            int m = 0;
            foreach (var n in layerNames)
                if (NameToLayer(n) >= 0)
                    m |= 1 << NameToLayer(n);
            return m;
        }
    }

    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
        public int sortingOrder;
        public bool overrideSorting;
        public string sortingLayerName = "Default";
        public int sortingLayerID;
        public float planeDistance = 100f;
        public bool pixelPerfect;
        public float scaleFactor = 1f;

        public bool isRootCanvas => rootCanvas == this;

        public Canvas rootCanvas
        {
            get
            {
                Canvas top = this;
                for (var t = transform.parent; t != null; t = t.parent)
                    if (t.GetComponent<Canvas>() is Canvas c)
                        top = c;
                return top;
            }
        }

        public static void ForceUpdateCanvases() { }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;
    }

    public class CanvasRenderer : Component
    {
        [SerializeField] float alpha = 1f;
        public bool cull;
        public Color color = Color.white;
        public void SetAlpha(float value) => alpha = value;
        public float GetAlpha() => alpha;
        public void SetColor(Color value) => color = value;
        public Color GetColor() => color;
    }
}
