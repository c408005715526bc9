/*
 * Caches one material per shader name so repeated requests reuse the same instance. Get finds or
 * creates the material, and Dispose destroys every cached material and empties the cache, after
 * which Get will build new ones.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine.PostProcessing
{
    /// <summary>
    /// A material cache factory used to store and request materials during
    /// execution (editor or runtime allowed).
    /// </summary>
    public sealed class MaterialFactory : IDisposable
    {
        /// <summary>
        /// All cached <see cref="Material"/> instances, keyed by shader name.
        /// </summary>
        Dictionary<string, Material> m_Materials;

        /// <summary>
        /// Creates a new <see cref="MaterialFactory"/> instance.
        /// </summary>
        public MaterialFactory()
        {
            m_Materials = new Dictionary<string, Material>();
        }

        /// <summary>
        /// Try to get a material instance given a shader name.
        /// </summary>
        /// <param name="shaderName">The name of the shader</param>
        /// <returns>A <see cref="Material"/> instance</returns>
        public Material Get(string shaderName)
        {
            Material material;

            // Only a cache miss looks up the shader and allocates, so later calls with the same
            // name return the same material object.
            if (!m_Materials.TryGetValue(shaderName, out material))
            {
                var shader = Shader.Find(shaderName);

                // An unknown shader name throws, and nothing is cached, so every later call with
                // that name throws again.
                if (shader == null)
                    throw new ArgumentException(string.Format("Shader not found ({0})", shaderName));

                // The name keeps only the text after the last slash, so "Hidden/Post FX/Bloom"
                // becomes "PostFX - Bloom". DontSave keeps the material out of scene and asset
                // saves, which is why Dispose must destroy it explicitly.
                material = new Material(shader)
                {
                    name = string.Format("PostFX - {0}", shaderName.Substring(shaderName.LastIndexOf("/") + 1)),
                    hideFlags = HideFlags.DontSave
                };

                m_Materials.Add(shaderName, material);
            }

            return material;
        }

        /// <summary>
        /// Releases all the allocated resources and destroy all the cached
        /// objects.
        /// </summary>
        public void Dispose()
        {
            // Each cached material is destroyed before the dictionary is cleared.
            foreach (var material in m_Materials.Values)
                GraphicsUtils.Destroy(material);

            m_Materials.Clear();
        }
    }
}
