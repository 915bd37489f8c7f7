/*
 * Holds an appearance definition: a named set of optional material colors, line, edge and fill
 * patterns, a font and three textures, carrying an ID and a StyleContent bitmask that records
 * which parts are set. Every part setter goes through ChangeContent, which sets or clears the
 * matching bit and raises a change notification, so Content stays in step with the stored values.
 * Copying, comparing and the fluent Change methods take a StyleContent mask and act only on the
 * parts it selects. Textures are kept as IDs and resolved lazily from the loading context's
 * texture cache. Predefined styles with fixed IDs and a lazily built per-color table supply shared
 * defaults.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Interfaces;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.Appearance;
using QUADATO.Harness.Core.Common;
using QUADATO.Harness.Core.Settings;
using QUADATO.Harness.Core.Utils;
using QUADATO.Harness.Graphics.LoadContext;
using QUADATO.Harness.Graphics.Serializers;
using QUADATO.Harness.Graphics.Textures;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Extensions;
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.Graphics.Geometrics
{
    /// <summary>
    /// A bit in Content means the part holds a value, not merely that it was touched: assigning
    /// null to a part clears its bit again.
    /// </summary>
    [SerializedClass("style")]
    [DebuggerDisplay("{DebuggerDisplay}")]
    public class Style : AutoDisposableIdentifiable, INameable, IDebuggerDisplayable
    {
        //default colors
        public static IEnumerable<Style> GetDefaultStyles()
        {
            // The color table is built on the first call and kept in a static field. Later calls
            // return the same Style instances, so a change to a returned style is seen by every
            // caller.
            if (_stylesByFlexColor == null)
            {
                _stylesByFlexColor = new Dictionary<FlexNamedColor, Style>(50);
                // i indexes _flexColorGuids and advances only for colors that get a style, so the
                // Empty entry uses up no ID. The n-th non-empty color in FlexColor.Colors order
                // gets the n-th GUID, which keeps each color's style ID stable only while both
                // orders stay unchanged.
                int i = 0;
                foreach (var c in FlexColor.Colors)
                {
                    // Empty gets no style, so GetStyleByFlexNamedColor returns null for it.
                    if (c.Key == FlexNamedColor.Empty) continue;
                    // The initializer replaces the constructor's random ID with the fixed one.
                    // Assigning Diffuse and Alpha sets their Content bits.
                    var s = new Style(FlexColors.GetName(c.Value))
                    {
                        ID = Guid.Parse(_flexColorGuids[i++]),
                        Diffuse = c.Value,
                        IsPredefinedStyle = true,
                        IsSaved = true,
                        Alpha = 1
                    };
                    _stylesByFlexColor[c.Key] = s;
                }
            }

            // Union appends the predefined CenterPlanes and Glass to the per-color styles. The
            // sequence is built lazily when enumerated, and duplicates are dropped under Style's
            // equality.
            return _stylesByFlexColor.Values.Union(new[] { CenterPlanes, Glass });
        }

        public static Style GetStyleByFlexNamedColor(FlexNamedColor c)
        {
            Style s = null;
            // Builds the table if no earlier call has; the return value of GetDefaultStyles is not
            // needed here.
            if (_stylesByFlexColor == null) GetDefaultStyles();
            // TryGetValue leaves s null when the color has no entry, so Empty or an unmapped color
            // returns null instead of throwing.
            _stylesByFlexColor.TryGetValue(c, out s);
            return s;
        }

        /// <summary>
        /// Sets only the name, in the same "material_{Id}_{Version}" form that CreateFromMaterial
        /// uses. The ID is new, and no colors or textures are taken from the material.
        /// </summary>
        public static Style CreateFromMaterialNameOnly(Material mat)
        {
            return new Style("material_" + mat.Id + "_" + mat.Version);
        }
        /// <summary>
        /// Same name form, built from the GUID and Version of a GUIDVer instead of a material's Id
        /// and Version.
        /// </summary>
        public static Style CreateFromMaterialNameOnlyGV(GUIDVer gv)
        {
            return new Style("material_" + gv.GUID + "_" + gv.Version);
        }

        /// <summary>
        /// Builds an internal style from a material. The four colors map one to one,
        /// SpecularExponent becomes Gloss and Reflectivity becomes Mirror. Each map that is present
        /// becomes a repeat-wrapped texture with bilinear magnification and anisotropic
        /// minification. Any material value that is null leaves its Content bit cleared.
        /// </summary>
        public static Style CreateFromMaterial(Material mat, Guid? forcedStyleGuid = null, LoadingContext loadingContext = null)
        {
            var s = new Style("material_" + mat.Id + "_" + mat.Version) { Diffuse = mat.Diffuse, Ambient = mat.Ambient, Specular = mat.Specular, Emissive = mat.Emissive, Gloss = mat.SpecularExponent, Mirror = mat.Reflectivity, IsSaved = true, IsInternalStyle = true };
            // The material stores transparency and the style stores opacity: a Transparency of
            // 0.25 gives Alpha 0.75. With no transparency, Alpha stays unset and IsSimilar treats
            // it as 1.
            if (mat.Transparency != null) s.Alpha = 1 - mat.Transparency;
            // Overrides the constructor's random ID, so a caller that passes the same GUID each
            // time gets styles with one identity.
            if (forcedStyleGuid != null) s.ID = forcedStyleGuid.Value;
            // Each map is wrapped in a new Bitmap and BitmapImage. The texture setters record the
            // new texture's ID and set the matching texture bit.
            if (mat.DiffuseMap != null)
            {
                s.DiffuseTexture = new Texture()
                {
                    IsInternalTexture = true,
                    IsSaved = true,
                    Image = new BitmapImage(new Bitmap(mat.DiffuseMap)) { IsInternalImage = true, IsSaved = true },
                    Wrap = TextureWrap.Repeat,
                    MagFilter = TextureMagFilter.Bilinear,
                    MinFilter = TextureMinFilter.Anisotropic
                };
            }
            if (mat.NormalMap != null)
            {
                s.BumpTexture = new Texture()
                {
                    IsInternalTexture = true,
                    IsSaved = true,
                    Image = new BitmapImage(new Bitmap(mat.NormalMap)) { IsInternalImage = true, IsSaved = true },
                    Wrap = TextureWrap.Repeat,
                    MagFilter = TextureMagFilter.Bilinear,
                    MinFilter = TextureMinFilter.Anisotropic
                };
            }
            if (mat.ReflectionMap != null)
            {
                s.EnvTexture = new Texture()
                {
                    IsInternalTexture = true,
                    IsSaved = true,
                    Image = new BitmapImage(new Bitmap(mat.ReflectionMap)) { IsInternalImage = true, IsSaved = true },
                    Wrap = TextureWrap.Repeat,
                    MagFilter = TextureMagFilter.Bilinear,
                    MinFilter = TextureMinFilter.Anisotropic
                };
            }
            // When a loading context is given, the new style is also added to its StyleCache;
            // without one, the style is only returned.
            if (loadingContext != null) loadingContext.StyleCache.Add(s);
            return s;
        }

        /// <summary>
        /// Set ORs the flag into Content and clear ANDs Content with the flag's complement. For
        /// example, Content = Color_Diffuse | Color_Alpha with Alpha set to null leaves
        /// Color_Diffuse. The notification carries the flag's enum name, such as "Color_Alpha", not
        /// the property name "Alpha".
        /// </summary>
        private void ChangeContent(StyleContent val, bool set)
        {
            if (set) Content |= val;
            else Content &= ~val;
            OnPropertyChanged(val.ToString());
        }

        #region properties
        [SerializedAttribute("name", true)]
        public string Name { get; set; }

        /// <summary>
        /// Alias of Diffuse: reading or writing either touches the same field and the Color_Diffuse
        /// bit.
        /// </summary>
        public Color3? Color
        {
            get { return Diffuse; }
            set { Diffuse = value; }
        }

        /// <summary>
        /// This setter and those below store the value, then call ChangeContent with
        /// value.HasValue. Assigning null therefore both clears the value and removes the part from
        /// Content.
        /// </summary>
        public Color3? Ambient
        {
            get { return _ambient; }
            set { _ambient = value; ChangeContent(StyleContent.Color_Ambient, value.HasValue); }
        }

        public Color3? Diffuse
        {
            get { return _diffuse; }
            set { _diffuse = value; ChangeContent(StyleContent.Color_Diffuse, value.HasValue); }
        }

        public Color3? Specular
        {
            get { return _specular; }
            set { _specular = value; ChangeContent(StyleContent.Color_Specular, value.HasValue); }
        }

        public Color3? Emissive
        {
            get { return _emissive; }
            set { _emissive = value; ChangeContent(StyleContent.Color_Emissive, value.HasValue); }
        }

        public float? Gloss
        {
            get { return _gloss; }
            set { _gloss = value; ChangeContent(StyleContent.Color_Gloss, value.HasValue); }
        }

        public float? Mirror
        {
            get { return _mirror; }
            set { _mirror = value; ChangeContent(StyleContent.Color_Mirror, value.HasValue); }
        }

        public float? Alpha
        {
            get { return _alpha; }
            set { _alpha = value; ChangeContent(StyleContent.Color_Alpha, value.HasValue); }
        }

        /// <summary>
        /// True when any of the seven material values (ambient, diffuse, specular, emissive, gloss,
        /// alpha, mirror) is set. Line, edge, fill, font and textures do not count.
        /// </summary>
        public bool HasMainColor
        {
            get { return Ambient != null || Diffuse != null || Specular != null || Emissive != null || Gloss != null || Alpha != null || Mirror != null; }
        }

        public Color3? OutlineColor
        {
            // Returns a color only when line and edge colors are both set and compare equal with
            // ==, without the epsilon used by Cmp. For example, a red line with a blue edge gives
            // null even though both exist.
            get { return (LineColor != null && EdgeColor != null && LineColor == EdgeColor) ? LineColor : (Color3?)null; }
            // Writes both colors; null clears both values and both bits.
            set { LineColor = EdgeColor = value; }
        }

        public EPattern? EdgePattern
        {
            get { return _edgePattern; }
            set { _edgePattern = value; ChangeContent(StyleContent.EdgePattern, value.HasValue); }
        }

        public Color3? EdgeColor
        {
            get { return _edgeColor; }
            set { _edgeColor = value; ChangeContent(StyleContent.Color_Edge, value.HasValue); }
        }

        public LPattern? LinePattern
        {
            get { return _linePattern; }
            set { _linePattern = value; ChangeContent(StyleContent.LinePattern, value.HasValue); }
        }

        public Color3? LineColor
        {
            get { return _lineColor; }
            set { _lineColor = value; ChangeContent(StyleContent.Color_Line, value.HasValue); }
        }

        public FPattern? FillPattern
        {
            get { return _fillPattern; }
            set { _fillPattern = value; ChangeContent(StyleContent.FillPattern, value.HasValue); }
        }

        public Color3? FillColor
        {
            get { return _fillColor; }
            set { _fillColor = value; ChangeContent(StyleContent.Color_Fill, value.HasValue); }
        }

        public FlexFont? Font
        {
            get { return _font; }
            set { _font = value; ChangeContent(StyleContent.Font, value.HasValue); }
        }

        public Color3? FontColor
        {
            get { return _fontColor; }
            set { _fontColor = value; ChangeContent(StyleContent.Color_Font, value.HasValue); }
        }

        /// <summary>
        /// Bitmask of the parts this style specifies. It is persisted as "cont", and the
        /// parameterless Clone, CopyStyle and IsSimilar overloads use it as their mask.
        /// </summary>
        [SerializedAttribute("cont")]
        public StyleContent Content { get; set; }

        /// <summary>
        /// Assignable only within the assembly. InitializeTextures reads its TextureCache, so it
        /// must be set before a style with unresolved texture IDs reads a texture.
        /// </summary>
        public LoadingContext LoadingContext
        {
            get { return _loadingContext; }
            internal set { _loadingContext = value; }
        }

        #endregion  properties

        #region ctors

        /// <summary>
        /// Private constructor: it marks only diffuse as present and assigns neither a name nor an
        /// ID, unlike the public constructors.
        /// </summary>
        private Style()
        {
            Content = StyleContent.Color_Diffuse;
        }

        public string DebuggerDisplay
        {
            get
            {
                // FormatMe fills the numbered placeholders with name, internal ID, ID, diffuse
                // color and alpha.
                return "Style: {0} [{1}] Id={2} Color={3} A={4}"
                    .FormatMe(Name, InternalId, ID, Color, Alpha);
            }
        }

        /// <summary>
        /// Gives the style a fresh random ID and leaves Content at its default. Content gains bits
        /// only as an object initializer or later setters assign parts.
        /// </summary>
        public Style(string name)
        {
            Name = name;
            ID = Guid.NewGuid();
            this.LogConstructor();
        }

        /// <summary>
        /// Content is set before any part is assigned, so the style can claim parts it holds no
        /// value for. CopyStyle relies on this, letting CopyFrom's setters clear the bits whose
        /// source value is null.
        /// </summary>
        public Style(string name, StyleContent content)
        {
            Name = name;
            ID = Guid.NewGuid();
            Content = content;
            this.LogConstructor();
        }

        #endregion ctors

        #region texture

        /// <summary>
        /// The getter resolves lazily: when only the ID is known, for example after _diffTextureId
        /// was filled by deserialization, it calls InitializeTextures without a deserializer. The
        /// setter stores the object and its ID together; null clears both and the Texture_Diff bit.
        /// </summary>
        public Texture DiffuseTexture
        {
            get
            {
                if (_diff == null && _diffTextureId.HasValue) InitializeTextures(null);
                return _diff;
            }
            set
            {
                _diff = value;
                _diffTextureId = value?.ID;
                ChangeContent(StyleContent.Texture_Diff, value != null);
            }
        }

        /// <summary>
        /// Same lazy pattern as DiffuseTexture, using the bump ID and Texture_Bump;
        /// CreateFromMaterial fills it from the material's NormalMap.
        /// </summary>
        public Texture BumpTexture
        {
            get
            {
                if (_bump == null && _bumpTextureId.HasValue) InitializeTextures(null);
                return _bump;
            }
            set
            {
                _bump = value;
                _bumpTextureId = value?.ID;
                ChangeContent(StyleContent.Texture_Bump, value != null);
            }
        }

        /// <summary>
        /// Same lazy pattern for the environment texture; CreateFromMaterial fills it from the
        /// material's ReflectionMap.
        /// </summary>
        public Texture EnvTexture
        {
            get
            {
                if (_env == null && _envTextureId.HasValue) InitializeTextures(null);
                return _env;
            }
            set
            {
                _env = value;
                _envTextureId = value?.ID;
                ChangeContent(StyleContent.Texture_Env, value != null);
            }
        }

        /// <summary>
        /// Resolved texture objects; each can be null while its ID field already holds a value that
        /// has not been looked up.
        /// </summary>
        private Texture _bump;
        private Texture _env;
        private Texture _diff;

        /// <summary>
        /// Yields by ID presence in the fixed order diffuse, environment, bump. Each value comes
        /// through its getter, so enumerating can trigger lazy resolution.
        /// </summary>
        public IEnumerable<Texture> Textures
        {
            get
            {
                if (_diffTextureId != null) yield return DiffuseTexture;
                if (_envTextureId != null) yield return EnvTexture;
                if (_bumpTextureId != null) yield return BumpTexture;
            }
        }

        /// <summary>
        /// Looks up, in LoadingContext.TextureCache, each texture whose ID is known but whose
        /// object is missing. It passes Find a delegate that returns ser, which is null when called
        /// from a getter. Textures already resolved are left untouched. LoadingContext must be set
        /// whenever an unresolved ID exists.
        /// </summary>
        internal void InitializeTextures(ISceneNodeDeSerializer ser)
        {
            if (_diff == null && _diffTextureId != null)
                _diff = LoadingContext.TextureCache.Find(_diffTextureId, () => ser);

            if (_env == null && _envTextureId != null)
                _env = LoadingContext.TextureCache.Find(_envTextureId, () => ser);

            if (_bump == null && _bumpTextureId != null)
                _bump = LoadingContext.TextureCache.Find(_bumpTextureId, () => ser);
        }

        #endregion texture

        public Style Clone()
        {
            // Copy with a new ID, the same name and every part named in this style's Content.
            return CopyStyle(false);
        }

        /// <summary>
        /// With preserveID true, the copy keeps the ID, so IsSimilar reports the copy and the
        /// original as matching regardless of later value changes.
        /// </summary>
        public Style CopyStyle(bool preserveID)
        {
            return CopyStyle(preserveID, this.Content);
        }

        /// <summary>Copy with a new ID of the given part of the style.</summary>
        public Style CopyStyle(StyleContent content)
        {
            return CopyStyle(false, content);
        }

        public Style CopyStyle(bool preserveID, StyleContent coppiedContent)
        {
            // Logs the call with its arguments before copying.
            this.LogMethodCall("CopyStyle", preserveID, coppiedContent);
            // The copy starts with Content equal to the requested mask, and CopyFrom then assigns
            // each selected part. A part whose source value is null clears its bit, so Content
            // ends up as the mask minus the unset parts. For example, mask Color_Diffuse |
            // Color_Alpha with a null source Alpha gives Color_Diffuse. Bits without a matching
            // property, such as Name, stay as given.
            var cs = new Style(Name, coppiedContent);
            if (preserveID) cs.ID = ID;
            cs.CopyFrom(this, coppiedContent);
            return cs;
        }

        public void CopyFrom(Style s, StyleContent cont)
        {
            // An empty mask copies nothing, not even the name.
            if ((int)cont == 0) return;
            // The name, and below the IsPredefinedStyle and IsInternalStyle flags, are always
            // taken from s when the mask is non-empty; ID and IsSaved are left as they are. Parts
            // outside cont keep their current values and bits.
            Name = s.Name;
            if ((cont & StyleContent.Color_Ambient) != 0) Ambient = s.Ambient;
            if ((cont & StyleContent.Color_Diffuse) != 0) Diffuse = s.Diffuse;
            if ((cont & StyleContent.Color_Emissive) != 0) Emissive = s.Emissive;
            if ((cont & StyleContent.Color_Specular) != 0) Specular = s.Specular;
            if ((cont & StyleContent.Color_Font) != 0) FontColor = s.FontColor;

            if ((cont & StyleContent.Color_Alpha) != 0) Alpha = s.Alpha;
            if ((cont & StyleContent.Color_Gloss) != 0) Gloss = s.Gloss;
            if ((cont & StyleContent.Color_Mirror) != 0) Mirror = s.Mirror;
            if ((cont & StyleContent.EdgePattern) != 0) EdgePattern = s.EdgePattern;
            if ((cont & StyleContent.Color_Edge) != 0) EdgeColor = s.EdgeColor;

            if ((cont & StyleContent.LinePattern) != 0) LinePattern = s.LinePattern;
            if ((cont & StyleContent.Color_Line) != 0) LineColor = s.LineColor;
            if ((cont & StyleContent.FillPattern) != 0) FillPattern = s.FillPattern;
            if ((cont & StyleContent.Color_Fill) != 0) FillColor = s.FillColor;

            if ((cont & StyleContent.Font) != 0) Font = s.Font;
            if ((cont & StyleContent.Color_Font) != 0) FontColor = s.FontColor;

            // Reading s's texture properties can first resolve them through s's loading context.
            // The setters then store the resolved object and its ID on this style.
            if ((cont & StyleContent.Texture_Env) != 0) EnvTexture = s.EnvTexture;
            if ((cont & StyleContent.Texture_Diff) != 0) DiffuseTexture = s.DiffuseTexture;
            if ((cont & StyleContent.Texture_Bump) != 0) BumpTexture = s.BumpTexture;

            IsPredefinedStyle = s.IsPredefinedStyle;
            IsInternalStyle = s.IsInternalStyle;
        }

        public bool IsSimilar(Style s)
        {
            // Uses this style's Content as the mask, so a.IsSimilar(b) can differ from
            // b.IsSimilar(a) when the two have different Content.
            return IsSimilar(s, this.Content);
        }

        public bool IsSimilar(Style s, StyleContent matchContent)
        {
            // An empty mask or a shared ID counts as a match before any value is compared, so two
            // styles with one ID are similar even when their colors differ.
            if ((int)matchContent == 0 || ID == s.ID) return true; //=> is the same

            // Names match ignoring case under the invariant culture; for example, "Glass" matches
            // "GLASS".
            if ((matchContent & StyleContent.Name) != 0 && !string.Equals(Name, s.Name, StringComparison.InvariantCultureIgnoreCase))
                return false;
            if ((matchContent & StyleContent.Color_Ambient) != 0 && !Cmp(Ambient, s.Ambient))
                return false;
            if ((matchContent & StyleContent.Color_Diffuse) != 0 && !Cmp(Diffuse, s.Diffuse))
                return false;
            if ((matchContent & StyleContent.Color_Emissive) != 0 && !Cmp(Emissive, s.Emissive))
                return false;
            if ((matchContent & StyleContent.Color_Specular) != 0 && !Cmp(Specular, s.Specular))
                return false;

            // An unset alpha is treated as fully opaque: null on one side matches 1 on the other,
            // compared within the EqualsWithEps tolerance.
            if ((matchContent & StyleContent.Color_Alpha) != 0 && ((Alpha ?? 1).EqualsWithEps((s.Alpha ?? 1))) == false)
                return false;
            // Gloss, Mirror and the three patterns use exact nullable equality with no tolerance.
            // Two nulls match; null and a value do not.
            if ((matchContent & StyleContent.Color_Gloss) != 0 && Gloss != s.Gloss)
                return false;
            if ((matchContent & StyleContent.Color_Mirror) != 0 && Mirror != s.Mirror)
                return false;

            if ((matchContent & StyleContent.Color_Edge) != 0 && !Cmp(EdgeColor, s.EdgeColor))
                return false;
            if ((matchContent & StyleContent.EdgePattern) != 0 && EdgePattern != s.EdgePattern)
                return false;
            if ((matchContent & StyleContent.Color_Line) != 0 && !Cmp(LineColor, s.LineColor))
                return false;
            if ((matchContent & StyleContent.LinePattern) != 0 && LinePattern != s.LinePattern)
                return false;
            if ((matchContent & StyleContent.FillPattern) != 0 && FillPattern != s.FillPattern)
                return false;
            if ((matchContent & StyleContent.Color_Fill) != 0 && !Cmp(FillColor, s.FillColor))
                return false;

            // Nullable Equals does not throw when Font is unset. Two unset fonts match, and an
            // unset font never matches a set one.
            if ((matchContent & StyleContent.Font) != 0 && !Font.Equals(s.Font))
                return false;
            if ((matchContent & StyleContent.Color_Font) != 0 && !Cmp(FontColor, s.FontColor))
                return false;

            // Textures are compared through their getters, which can trigger lazy loading on
            // either style.
            if ((matchContent & StyleContent.Texture_Env) != 0 && !Cmp(EnvTexture, s.EnvTexture))
                return false;
            if ((matchContent & StyleContent.Texture_Diff) != 0 && !Cmp(DiffuseTexture, s.DiffuseTexture))
                return false;
            if ((matchContent & StyleContent.Texture_Bump) != 0 && !Cmp(BumpTexture, s.BumpTexture))
                return false;
            return true;
        }

        /// <summary>
        /// Colors match when both are null, or when both are set and R, G and B are each equal
        /// within EqualsWithEps. One null and one set never match.
        /// </summary>
        private bool Cmp(Color3? color1, Color3? color2)
        {
            if (color1 == null && color2 == null) return true;
            if (color1 != null && color2 != null)
            {
                var c1 = color1.Value;
                var c2 = color2.Value;
                return c1.R.EqualsWithEps(c2.R) && c1.G.EqualsWithEps(c2.G) && c1.B.EqualsWithEps(c2.B);
            }
            return false;
        }

        private bool Cmp(Texture t1, Texture t2)
        {
            // The same reference or two nulls match. Otherwise both must be present with equal
            // IDs, so two distinct texture objects with one ID count as equal.
            return (t1 == t2 || (t1 == null && t2 == null) || (t1 != null && t2 != null && t1.ID == t2.ID));
        }

        //functional
        public Style ChangeID(Guid newID)
        {
            // Returns a clone under the given ID and renames it to that ID's string form,
            // overwriting any earlier name.
            var s = Clone();
            s.ID = newID;
            s.Name = s.ID.ToString();
            return s;
        }

        public Style ChangeName(string name, bool clone = true)
        {
            // Pattern shared by the Change methods: with clone true, the change goes to a copy
            // with a new ID and this style is untouched. With clone false, this style is changed
            // and returned, which lets calls chain on one object.
            var s = clone ? Clone() : this;
            s.Name = name; return s;
        }

        public Style ChangeAmbient(Color3? col, bool clone = true)
        {
            var s = clone ? Clone() : this;
            s.Ambient = col; return s;
        }

        public Style ChangeDiffuse(Color3? col, bool clone = true)
        {
            var s = clone ? Clone() : this;
            s.Diffuse = col; return s;
        }

        public Style ChangeSpecular(Color3? col, bool clone = true)
        {
            var s = clone ? Clone() : this;
            s.Specular = col; return s;
        }

        public Style ChangeEmissive(Color3? col, bool clone = true)
        {
            var s = clone ? Clone() : this;
            s.Emissive = col; return s;
        }

        public Style ChangeGloss(float? gloss, bool clone = true)
        {
            var s = clone ? Clone() : this;
            s.Gloss = gloss; return s;
        }

        public Style ChangeMirror(float? mirror, bool clone = true)
        {
            var s = clone ? Clone() : this;
            s.Mirror = mirror; return s;
        }

        public Style ChangeAlpha(float? alpha, bool clone = true)
        {
            var s = clone ? Clone() : this;
            s.Alpha = alpha; return s;
        }

        public Style ChangeEdgePattern(EPattern? pat, bool clone = true)
        {
            var s = clone ? Clone() : this;
            s.EdgePattern = pat; return s;
        }

        public Style ChangeEdgeColor(Color3? col, bool clone = true)
        {
            var s = clone ? Clone() : this;
            s.EdgeColor = col; return s;
        }

        public Style ChangeLinePattern(LPattern? pat, bool clone = true)
        {
            var s = clone ? Clone() : this;
            s.LinePattern = pat; return s;
        }

        public Style ChangeLineColor(Color3? col, bool clone = true)
        {
            var s = clone ? Clone() : this;
            s.LineColor = col; return s;
        }

        public Style ChangeOutlineColor(Color3? col, bool clone = true)
        {
            // Only the first call may clone; the edge color is then set on that same result. At
            // most one copy is made, and both colors end up equal.
            return ChangeLineColor(col, clone).ChangeEdgeColor(col, false);
        }

        public Style ChangeFillPattern(FPattern? pat, bool clone = true)
        {
            var s = clone ? Clone() : this;
            s.FillPattern = pat; return s;
        }

        public Style ChangeFillColor(Color3? col, bool clone = true)
        {
            var s = clone ? Clone() : this;
            s.FillColor = col; return s;
        }

        public Style ChangeFont(FlexFont? font, bool clone = true)
        {
            var s = clone ? Clone() : this;
            s.Font = font; return s;
        }

        public Style ChangeFontColor(Color3? col, bool clone = true)
        {
            var s = clone ? Clone() : this;
            s.FontColor = col; return s;
        }

        public Style ChangeDiffuseTexture(Texture tex, bool clone = true)
        {
            var s = clone ? Clone() : this;
            s.DiffuseTexture = tex; return s;
        }

        public Style ChangeBumpTexture(Texture tex, bool clone = true)
        {
            var s = clone ? Clone() : this;
            s.BumpTexture = tex; return s;
        }

        public Style ChangeEnvTexture(Texture tex, bool clone = true)
        {
            var s = clone ? Clone() : this;
            s.EnvTexture = tex; return s;
        }


        public override string ToString()
        {
            // Formats as the name followed by "id:" and the GUID.
            return string.Format("{0} id:{1}", Name, ID);
        }

        //predefined colors
        public static readonly Style CenterPlanes = new Style("CenterPlanes")
        {
            ID = new Guid("{911A1015-332F-4920-AC5A-FF4AF220B0DE}"),
            Diffuse = FlexColor.Blue,
            OutlineColor = FlexColor.Blue,
            Alpha = 0.1f,
            IsInternalStyle = true,
            IsPredefinedStyle = true,
            IsSaved = true
        };


        /// <summary>
        /// Predefined styles are created once during static initialization with fixed IDs, so each
        /// is one shared object recognizable by ID across runs. A Change call with clone false on
        /// one of them alters it for every user. Here OutlineColor sets both line and edge to red
        /// while diffuse is orange.
        /// </summary>
        public static readonly Style SelectionPlane = new Style("SelectionPlane")
        {
            ID = new Guid("{561F1374-DE28-47F9-890E-8D1F12450734}"),
            Diffuse = FlexColor.Orange,
            OutlineColor = FlexColor.Red,
            Alpha = 0.1f,
            IsInternalStyle = true,
            IsPredefinedStyle = true,
            IsSaved = true
        };

        /// <summary>
        /// Sets no Alpha, so IsSimilar treats it as opaque and HasMainColor still holds through
        /// Diffuse.
        /// </summary>
        public static readonly Style SelectionPrism = new Style("SelectionPrism")
        {
            ID = new Guid("{CEF32ED7-A39A-44D4-A0B0-A70D4ED52469}"),
            Diffuse = FlexColor.Red,
            OutlineColor = FlexColor.Red,
            IsInternalStyle = true,
            IsPredefinedStyle = true,
            IsSaved = true
        };

        /// <summary>
        /// Unlike CenterPlanes and the selection styles, this one is not marked internal. It and
        /// CenterPlanes are the two extras GetDefaultStyles appends.
        /// </summary>
        public static readonly Style Glass = new Style("Glass")
        {
            ID = new Guid("{87B6A39D-BFDD-4AF5-9CB0-3309A1CFD566}"),
            Diffuse = FlexColor.Gray25,
            OutlineColor = FlexColor.Gray25,
            Alpha = 0.2f,
            IsPredefinedStyle = true,
            IsSaved = true
        };

        /// <summary>
        /// Font reads Settings.Common.MeasureFont3D once, when the class initializes. The value is
        /// stored as a nullable struct copy, so later changes to that setting do not reach this
        /// style.
        /// </summary>
        public static readonly Style WorkdeskDimensionHelper = new Style("WdskDimHelper")
        {
            ID = new Guid("{365309FD-89E5-4D11-83C6-EC24F29E193C}"),
            FontColor = new Color3(0.325, 0.325, 0.325),
            LineColor = new Color3(0.325, 0.325, 0.325),
            EdgeColor = new Color3(0.325, 0.325, 0.325),
            Diffuse = new Color3(1f, 1f, 1f),
            Font = Settings.Common.MeasureFont3D,
            LinePattern = LPattern.l29,
            IsPredefinedStyle = true,
            IsSaved = true,
            Alpha = 1
        };

        /// <summary>
        /// Static field initializers run in text order, so this color must stay above
        /// SupportObjects, which reads it; otherwise it would be read before assignment.
        /// </summary>
        private static readonly FlexColor SupportLineColor = new FlexColor(176, 224, 176, 255);
        /// <summary>
        /// Line and edge share one color and the fill is half transparent.
        /// </summary>
        public static readonly Style SupportObjects = new Style("SupportObjs")
        {
            ID = new Guid("{6A10E271-8198-4F8E-B509-9527AB821D8F}"),
            IsPredefinedStyle = true,
            IsSaved = true,
            LinePattern = LPattern.l1,
            LineColor = SupportLineColor,
            EdgePattern = EPattern.p1,
            EdgeColor = SupportLineColor,
            Diffuse = FlexColor.LightGreen,
            Alpha = 0.5f
        };

        /// <summary>
        /// Relies on SupportObjects being initialized above it. ChangeName clones, and ChangeID
        /// clones again and replaces the name with the GUID text. The last two calls pass clone
        /// false, so they edit that second copy, and SupportObjects itself is unchanged. The result
        /// keeps SupportObjects' colors and uses patterns l5 and p5.
        /// </summary>
        public static readonly Style LibraryGrids = SupportObjects.ChangeName("LibGrids").ChangeID(new Guid("{2F9A4991-96C9-4609-9D0A-C8138D10ACC1}")).ChangeLinePattern(LPattern.l5, false).ChangeEdgePattern(EPattern.p5, false);

        public static readonly Style WorkdeskGrids = new Style("WdskGrid")
        {
            ID = new Guid("{14283DEF-98FA-47BD-A6E5-80757FA324E2}"),
            IsPredefinedStyle = true,
            IsSaved = true,
            LinePattern = LPattern.l1,
            LineColor = FlexColor.LightBlue,
            EdgePattern = EPattern.p5,
            EdgeColor = FlexColor.White,
            Diffuse = FlexColor.Blue,
            Alpha = 0.1f
        };

        /// <summary>
        /// Carries the name _default_ and a violet diffuse at full opacity, marked internal and
        /// predefined.
        /// </summary>
        public static readonly Style Default = new Style("_default_")
        {
            ID = new Guid("{5DF674B3-01B8-4F13-A9A0-A8CC3A9AF052}"),
            Diffuse = FlexColor.Violet,
            IsInternalStyle = true,
            IsPredefinedStyle = true,
            IsSaved = true,
            Alpha = 1
        };

        /// <summary>
        /// Runtime flags without a SerializedAttribute. The public constructors leave all three
        /// false. CopyFrom copies the predefined and internal flags but not IsSaved.
        /// </summary>
        [NonSerialized]
        public bool IsSaved;

        [NonSerialized]
        public bool IsPredefinedStyle;
        [NonSerialized]
        public bool IsInternalStyle;

        #region private variables

        /// <summary>
        /// Part values live in these backing fields, persisted under the short keys shown rather
        /// than under the property names.
        /// </summary>
        [SerializedAttribute("diffuse")]
        private Color3? _diffuse;

        [SerializedAttribute("ambient")]
        private Color3? _ambient;

        [SerializedAttribute("specular")]
        private Color3? _specular;

        [SerializedAttribute("emissive")]
        private Color3? _emissive;

        [SerializedAttribute("gloss")]
        private float? _gloss;

        [SerializedAttribute("mirror")]
        private float? _mirror;

        [SerializedAttribute("alpha")]
        private float? _alpha;

        [SerializedAttribute("edge")]
        private EPattern? _edgePattern;

        [SerializedAttribute("edgeCol")]
        private Color3? _edgeColor;

        [SerializedAttribute("line")]
        private LPattern? _linePattern;

        [SerializedAttribute("lineCol")]
        private Color3? _lineColor;

        [SerializedAttribute("fill")]
        private FPattern? _fillPattern;

        [SerializedAttribute("fillCol")]
        private Color3? _fillColor;

        [SerializedAttribute("font")]
        private FlexFont? _font;

        [SerializedAttribute("fontCol")]
        private Color3? _fontColor;

        /// <summary>
        /// Not persisted; assigned through the internal LoadingContext setter.
        /// </summary>
        private LoadingContext _loadingContext;

        /// <summary>
        /// Only texture IDs are persisted. The Texture objects are found again through
        /// InitializeTextures when a texture getter first runs.
        /// </summary>
        [SerializedAttribute("difftexture", true)]
        private Guid? _diffTextureId;

        [SerializedAttribute("envtexture", true)]
        private Guid? _envTextureId;

        [SerializedAttribute("bumptexture", true)]
        private Guid? _bumpTextureId;

        #endregion private variables

        /// <summary>
        /// Filled on the first GetDefaultStyles call; maps each non-empty named color to its style.
        /// </summary>
        private static Dictionary<FlexNamedColor, Style> _stylesByFlexColor;
        /// <summary>
        /// Fixed style IDs handed out in order to the non-empty colors. An entry's position, not
        /// its content, decides which color's style receives it.
        /// </summary>
        private static string[] _flexColorGuids = new[]{"8cb46821-a099-47f5-abe2-2b18926ee99b","50c42325-9183-484d-9118-0203aeebbe15","2bb09b86-9b57-4481-8c01-df4daf0e8e2e","0662bc39-6d1c-44c2-b35b-5a8e81603c89","a98bee56-df23-455d-afbd-003d93c44c02",
"6309bc79-bfe8-4790-8e64-c429a5130036","26391614-3e74-45b2-9dff-7626444d8f56","82b7b8e0-2f92-4ec6-9884-6a8bb2a557c8","35a5419a-4aaf-40c9-a66a-6fda34df1cd9","05224d0c-1a0f-47f9-83ee-ca4f3bb33a73",
"02903279-5a8a-4dd6-8ef0-5a49bc776689","ef188513-d332-4af1-b27b-3d50f33215ac","97dc1002-7c5e-4d43-a022-59261d5df345","67ca4884-bc1c-4dad-bf49-0556ca6d2491","65faaf18-70ea-4994-9309-b5186e555979",
"5020613a-4212-4b14-b933-14b6fd106cf9","22f8f6e0-81b6-4b78-8fa0-c2becea6b881","c8bc8d65-8a34-47a4-9771-ea51d1933f17","4245bbdb-5f09-4d87-b4d0-ed8542ed6d70","ce28d0ce-ad5e-4e07-89a7-12d8eef66de0",
"9e17429a-3708-469f-b59e-a424acc80d68","d7ef50d8-0be3-4121-9a8d-1ff8c7bb8b53","ba631ca9-4f62-462f-ac7e-4c72b32db4d3","8bdf0c4e-1460-4a34-a2ae-bb6367f6ecb2","52f3d9fe-6381-45b8-9757-719452cd8998",
"0317ddf8-3de4-439f-a386-870e6aad3f37","78e28d88-cdc6-4a79-ac67-39dee08e8064","6701c20b-8121-4189-80cf-d68464949277","d1e7cd8e-c842-42b6-95cc-546d14f8cd86","02224283-5efe-4adf-8f4c-d83790b750e8",
"96b5e7d4-e0df-4c6a-ae96-98f15234ed89","ff2b8f2f-65cf-43c5-9790-7c3bfb8bf8de","bd2c2019-6695-4db4-a8d3-1fe2dcbaeadc","f2e60cf7-945c-4a88-b3e2-86d330be5ad0","866ba8ed-d8fd-473c-bff1-65d01c0ef639",
"a29b70fe-75f2-4d3f-8516-b6517e07f75c","616d5566-0744-473b-a3c9-9293e80ae2d4","ec76b4ec-242d-40d6-8055-fa91aecab714","32819625-d764-4ba7-bf1f-2f4f1e634a5e","11d2ce6e-c3c1-48a4-9d5e-75f39deb9a4d"};
    }
}
