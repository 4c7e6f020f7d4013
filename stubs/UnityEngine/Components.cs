// Stand-in for UnityEngine's built-in components (Renderer, MeshRenderer, Rigidbody, Camera, Animator, CanvasGroup, TextMesh): plain state, no rendering or physics.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        private Material[] _materials = new Material[0];
        [NonSerialized] private bool _instanced;

        public Material sharedMaterial
        {
            get => _materials.Length > 0 ? _materials[0] : null;
            set => sharedMaterials = new[] { value };
        }

        public Material[] sharedMaterials
        {
            get => (Material[])_materials.Clone();
            set
            {
                _materials = (Material[])value.Clone();
                _instanced = false;
            }
        }

        /// <summary>As Unity: the first read gives this renderer its own copies of the shared materials.</summary>
        public Material material
        {
            get
            {
                Instance();
                return _materials.Length > 0 ? _materials[0] : null;
            }
            set
            {
                Instance();
                if (_materials.Length == 0)
                {
                    _materials = new Material[1];
                }
                _materials[0] = value;
            }
        }

        public Material[] materials
        {
            get
            {
                Instance();
                return (Material[])_materials.Clone();
            }
            set
            {
                _materials = (Material[])value.Clone();
                _instanced = true;
            }
        }

        private void Instance()
        {
            if (_instanced)
            {
                return;
            }
            _instanced = true;
            for (int i = 0; i < _materials.Length; i++)
            {
                if (_materials[i] != null)
                {
                    _materials[i] = new Material(_materials[i]) { name = _materials[i].name + " (Instance)" };
                }
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Rigidbody : Component
    {
        /// <summary>
        /// This is only stored, and nothing turns velocity into motion as Unity's physics does.
        /// </summary>
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public bool isKinematic;
        public RigidbodyInterpolation interpolation;
    }

    public class Camera : Behaviour
    {
        public float nearClipPlane = 0.3f;

        /// <summary>The first enabled camera of an active object tagged "MainCamera", else the first enabled camera.</summary>
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Object o in Engine.FindActive(typeof(Camera)))
                {
                    var camera = (Camera)o;
                    if (camera.enabled)
                    {
                        if (camera.gameObject.tag == "MainCamera")
                        {
                            return camera;
                        }
                        first = first ?? camera;
                    }
                }
                // When no enabled camera is tagged MainCamera, this falls back to the first
                // enabled one, whereas Unity's Camera.main returns null then.
                return first;
            }
        }
    }

    public class Animator : Behaviour
    {
        public void SetBool(string name, bool value)
        {
            // No animation runs here, so nothing reads the parameter.
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;
    }

    public class TextMesh : Component
    {
        public string text = "";
    }
}
