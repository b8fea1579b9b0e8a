// Stand-in for Unity's assets and rendering (UnityEngine, .Rendering, .Rendering.PostProcessing):
// plain holders that record the values set on them and draw nothing.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Texture : Object { }

    public class Texture2D : Texture { }

    public class Sprite : Object
    {
    }

    public class TextAsset : Object
    {
        public string text { get; }

        public TextAsset(string text) { this.text = text; }
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        /// <summary>
        /// Unknown names give a new cached shader here, where Unity returns null for a shader it
        /// cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            if (!shaders.TryGetValue(name, out Shader shader)) shaders[name] = shader = new Shader { name = name };
            return shader;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public Shader shader;

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            properties = new Dictionary<string, object>(source.properties);
        }

        public void SetColor(string property, Color value) => properties[property] = value;
        public void SetFloat(string property, float value) => properties[property] = value;
    }

    public class MaterialPropertyBlock
    {
        public readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public void SetColor(string property, Color value) => colors[property] = value;
    }

    public class Mesh : Object { }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
        public ShadowCastingMode shadowCastingMode;
        public bool receiveShadows = true;
        public MaterialPropertyBlock propertyBlock;

        /// <summary>
        /// Keeps the block itself, so later changes to it show; Unity copies the values when this
        /// is called.
        /// </summary>
        public void SetPropertyBlock(MaterialPropertyBlock block) => propertyBlock = block;
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;

        /// <summary>A snapshot of the current pose: the plain mesh has no pose, so it is named after the source.</summary>
        public void BakeMesh(Mesh mesh, bool useScale) => mesh.name = sharedMesh.name + " (baked)";
    }

    public class TrailRenderer : Renderer
    {
        public float time;
        public float startWidth;
        public float endWidth;
        public float minVertexDistance;
        public Color startColor;
        public Color endColor;
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off }
}

namespace UnityEngine.Rendering.PostProcessing
{
    public class ParameterOverride<T>
    {
        public T value;
        public bool overrideState;

        public void Override(T x)
        {
            overrideState = true;
            value = x;
        }
    }

    public class BoolParameter : ParameterOverride<bool> { }
    public class FloatParameter : ParameterOverride<float> { }
    public class ColorParameter : ParameterOverride<Color> { }

    public class PostProcessEffectSettings : ScriptableObject
    {
        public BoolParameter enabled = new BoolParameter();
    }

    public class ColorGrading : PostProcessEffectSettings
    {
        public FloatParameter saturation = new FloatParameter();
        public FloatParameter contrast = new FloatParameter();
        public ColorParameter colorFilter = new ColorParameter();
        public FloatParameter postExposure = new FloatParameter();
        public FloatParameter hueShift = new FloatParameter();
    }

    public class Vignette : PostProcessEffectSettings
    {
        public ColorParameter color = new ColorParameter();
        public FloatParameter intensity = new FloatParameter();
        public FloatParameter smoothness = new FloatParameter();
    }

    public class ChromaticAberration : PostProcessEffectSettings
    {
        public FloatParameter intensity = new FloatParameter();
    }

    public class PostProcessProfile : ScriptableObject
    {
        public readonly List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();

        public T AddSettings<T>() where T : PostProcessEffectSettings
        {
            // A second effect of one type is added again; the Post Processing package throws when
            // the profile already holds that type.
            T effect = CreateInstance<T>();
            settings.Add(effect);
            return effect;
        }
    }

    public class PostProcessVolume : MonoBehaviour
    {
        public bool isGlobal;
        public float priority;
        /// <summary>
        /// Starts at 0 here; the package's volume defaults to a weight of 1.
        /// </summary>
        public float weight;
        public PostProcessProfile sharedProfile;
    }
}

namespace UnityEngine
{
    /// <summary>Records the animation states played on it.</summary>
    public class Animator : Behaviour
    {
        public string lastPlayed;

        public void Play(string stateName, string layerName = null) => lastPlayed = stateName;
    }
}
