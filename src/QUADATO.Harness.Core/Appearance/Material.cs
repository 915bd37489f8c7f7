using System;
using System.Collections.Generic;
using System.Drawing;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.Core.Appearance
{
    /// <summary>
    /// A material of the library: colours and light reflection of a surface, and its texture maps.
    /// Unset values are null.
    /// </summary>
    [SerializedClass("material")]
    [Serializable]
    public class Material : AppearanceBase
    {
        private static readonly List<Material> _predefined = new List<Material>
        {
            new Material(new Guid("6f1c3c7e-5a51-4b1e-9c55-0d6a52b1a001"), "Plastic", new Color3(0.6f, 0.6f, 0.6f), 0.2f, 20f),
            new Material(new Guid("6f1c3c7e-5a51-4b1e-9c55-0d6a52b1a002"), "Copper", new Color3(0.72f, 0.45f, 0.2f), 0.5f, 60f),
            new Material(new Guid("6f1c3c7e-5a51-4b1e-9c55-0d6a52b1a003"), "Tin", new Color3(0.8f, 0.8f, 0.82f), 0.5f, 60f),
            new Material(new Guid("6f1c3c7e-5a51-4b1e-9c55-0d6a52b1a004"), "Gold", new Color3(0.83f, 0.69f, 0.22f), 0.6f, 80f),
            new Material(new Guid("6f1c3c7e-5a51-4b1e-9c55-0d6a52b1a005"), "Steel", new Color3(0.55f, 0.56f, 0.58f), 0.4f, 50f)
        };

        /// <summary>
        /// Creates a material with a new identity and no values set.
        /// </summary>
        public Material()
        {
        }

        private Material(Guid id, string name, Color3 diffuse, float reflectivity, float specularExponent)
            : base(id, 1, name)
        {
            Diffuse = diffuse;
            Ambient = new Color3(diffuse.R * 0.2f, diffuse.G * 0.2f, diffuse.B * 0.2f);
            Specular = new Color3(reflectivity, reflectivity, reflectivity);
            SpecularExponent = specularExponent;
            Reflectivity = reflectivity;
        }

        /// <summary>Diffuse colour.</summary>
        [Serialized("dif")]
        public Color3? Diffuse { get; set; }

        /// <summary>Ambient colour.</summary>
        [Serialized("amb")]
        public Color3? Ambient { get; set; }

        /// <summary>Specular colour.</summary>
        [Serialized("spec")]
        public Color3? Specular { get; set; }

        /// <summary>Emissive colour.</summary>
        [Serialized("emi")]
        public Color3? Emissive { get; set; }

        /// <summary>Exponent of the specular highlight (gloss).</summary>
        [Serialized("specexp")]
        public float? SpecularExponent { get; set; }

        /// <summary>Reflectivity (mirror), 0 to 1.</summary>
        [Serialized("refl")]
        public float? Reflectivity { get; set; }

        /// <summary>Transparency, 0 (opaque) to 1.</summary>
        [Serialized("transp")]
        public float? Transparency { get; set; }

        /// <summary>Texture of the diffuse colour.</summary>
        [Serialized("difmap")]
        public Image DiffuseMap { get; set; }

        /// <summary>Normal (bump) map.</summary>
        [Serialized("normmap")]
        public Image NormalMap { get; set; }

        /// <summary>Environment (reflection) map.</summary>
        [Serialized("reflmap")]
        public Image ReflectionMap { get; set; }

        /// <summary>
        /// The materials that are always available, without a library.
        /// </summary>
        public static IEnumerable<Material> GetPredefinedMaterials()
        {
            return _predefined;
        }
    }
}
