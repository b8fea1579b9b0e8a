// Stand-in for Unity's asset bundles and Addressables (UnityEngine, .AddressableAssets). A bundle
// here is a plain text file, one asset a line (the format Tools/build_bundle.sh writes):
//   texture <name>                 a Texture2D and its Sprite
//   material <name>                a material
//   prefab <name>                  a prefab with a ChildLocator; each following
//     child <name> <material|->    line adds a child, with a renderer when a material is given,
//           [<x,y,z> <sx,sy,sz>]   at a local position and scale
//   text <name>                    a TextAsset holding the lines up to "end"
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RoR2;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private readonly List<Object> assets = new List<Object>();

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) return null;
            AssetBundle bundle = new AssetBundle { name = Path.GetFileName(path) };
            string[] lines = File.ReadAllLines(path);
            GameObject prefab = null;
            for (int i = 0; i < lines.Length; i++)
            {
                string[] words = lines[i].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length < 2 || words[0].StartsWith("#")) continue;
                string name = words[1];
                switch (words[0])
                {
                    case "texture":
                        bundle.assets.Add(new Texture2D { name = name });
                        bundle.assets.Add(new Sprite { name = name });
                        break;
                    case "material":
                        bundle.assets.Add(new Material(Shader.Find("Standard")) { name = name });
                        break;
                    case "prefab":
                        prefab = new GameObject(name, false);
                        prefab.AddComponent<ChildLocator>().transformPairs = new ChildLocator.NameTransformPair[0];
                        bundle.assets.Add(prefab);
                        break;
                    case "child":
                        GameObject child = new GameObject(name, false);
                        child.transform.SetParent(prefab.transform, false);
                        if (words.Length > 4)
                        {
                            child.transform.localPosition = ParseVector(words[3]);
                            child.transform.localScale = ParseVector(words[4]);
                        }
                        if (words.Length > 2 && words[2] != "-")
                        {
                            SkinnedMeshRenderer renderer = child.AddComponent<SkinnedMeshRenderer>();
                            renderer.sharedMesh = new Mesh { name = name };
                            renderer.sharedMaterial = bundle.LoadAsset<Material>(words[2]);
                        }
                        ChildLocator locator = prefab.GetComponent<ChildLocator>();
                        locator.transformPairs = locator.transformPairs.Append(new ChildLocator.NameTransformPair { name = name, transform = child.transform }).ToArray();
                        break;
                    case "text":
                        int end = Array.IndexOf(lines, "end", i + 1);
                        bundle.assets.Add(new TextAsset(string.Join("\n", lines, i + 1, end - i - 1)) { name = name });
                        i = end;
                        break;
                }
            }
            return bundle;
        }

        private static Vector3 ParseVector(string text)
        {
            float[] v = text.Split(',').Select(x => float.Parse(x, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
            return new Vector3(v[0], v[1], v[2]);
        }

        public bool Contains(string name) => assets.Any(a => a.name == name);

        public T LoadAsset<T>(string name) where T : Object => assets.OfType<T>().FirstOrDefault(a => a.name == name);
    }
}

namespace UnityEngine.AddressableAssets
{
    public struct AsyncOperationHandle<T>
    {
        public T Result { get; internal set; }

        public T WaitForCompletion() => Result;
    }

    public static class Addressables
    {
        /// <summary>The game's content by address; an unknown address gives null.</summary>
        public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key) where T : Object =>
            new AsyncOperationHandle<T> { Result = LegacyResourcesAPI.Load<T>(key.ToString()) };
    }
}
