/*
 * Registers styles while reusing similar ones. A content-keyed cache lists the built-in defaults
 * plus every registered style, and new or merged styles are matched with IsSimilar against the
 * list for their content before anything is registered. Defaults live only in that cache and in
 * _defaults, never in the base dictionary, and Find answers them first. OnAdd and OnRemove keep
 * the cache in step with the registry and bind styles to the LoadingContext. StyleComparer exposes
 * the same similarity test as an equality comparer.
 */
namespace QUADATO.Harness.Graphics.LoadContext
{
    using Geometrics;
    using MathLib;
    using MathLib.Styling;
    using MathLib.Utils;
    using Serializers;
    using QUADATO.Harness.Common;
    using QUADATO.Harness.Core.Collections;
    using QUADATO.Harness.Core.Utils;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using QUADATO.Harness.Common.Extensions;

    public class StyleManager : Manager<Style>
    {
        private Dictionary<Guid, Style> _defaults;
        private readonly DictionaryKeyList<StyleContent, Style> __contentCache;

        internal StyleManager(LoadingContext ctx, Func<ISceneNodeDeSerializer, Func<Guid, Style>> sharedDeserMethod) : base(ctx, sharedDeserMethod)
        {
            _defaults = new Dictionary<Guid, Style>(100);
            __contentCache = new DictionaryKeyList<StyleContent, Style>();
            foreach (var x in Style.GetDefaultStyles())
            {
                _defaults.Add(x.ID, x);
                __contentCache.Add(x.Content, x);
            }
        }

        public Dictionary<Guid, Guid> MergeStyles(IEnumerable<Style> newStyles)
        {
            Style matching;
            Dictionary<Guid, Guid> dict = new Dictionary<Guid, Guid>();
            // The result maps each matched style's ID to the existing style's ID. A style
            // registered earlier in this loop is already in the cache, so of two similar new
            // styles A and B, A is registered and B maps to A.ID.
            foreach (var s in newStyles)
            {
                matching = FindSimilarStyle(s);
                if (matching is null) this.Register(s);
                else dict[s.ID] = matching.ID;
            }

            return dict;
        }

        public void MergeStylesAndRenumber(List<Style> newStyles)
        {
            Dictionary<Guid, Guid> dict = MergeStyles(newStyles);

            newStyles.ForEach(s => {
                // Only matched styles change ID; registered ones keep theirs.
                if (dict.ContainsKey(s.ID)) s.ID = dict[s.ID];
            });
        }

        public override Style Find(Guid? id, Func<ISceneNodeDeSerializer> getSerializer)
        {
            if (!id.HasValue) return null;
            // Defaults are never in the base dictionary, so they are served here before any
            // serializer lookup.
            if (_defaults.TryGetValue(id.Value, out Style def)) return def;
            return base.Find(id, getSerializer);
        }

        public Style FindOrCreateStyle(Style template)
        {
            return FindOrCreateStyle(template, template.Content);
        }

        public Style FindOrCreateStyle(Style template, StyleContent match, bool register = true)
        {
            this.LogMethodCall("FindOrCreateStyle", template.GetObjectIdentifier(), match, register);
            Style st = FindSimilarStyle(template, match);
            if (template != null && template.InternalId != 0) template.LogMethodCall("FindOrCreate with already used template (InternalID != 0)");
            if (st is null && register)
            {
                RedPillMod.Assert(this[template.ID] is null, "dev.beta", "Find style with same GUID but different content !");
                // The registered copy carries match as its content, so a later search with the
                // same content can find it.
                st = template.CopyStyle(content: match);
                st = this.Register(st);
            }

            if (st != null && st.InternalId != 0) st.LogMethodCall("FindOrCreate returns already used style (InternalID != 0)");

            return st;
        }

        private Style FindSimilarStyle(Style s)
        {
            return FindSimilarStyle(s, s.Content);
        }

        private Style FindSimilarStyle(Style s, StyleContent cont)
        {
            return __contentCache.TryGetValue(cont, out var l)
                ? l.FirstOrDefault(exs => exs.IsSimilar(s, cont))
                : null;
        }

        public Style GetStyleByFlexNamedColor(FlexNamedColor c) => Style.GetStyleByFlexNamedColor(c);

        public Style FindOrCreateStyle(FlexColor fc)
        {
            this.LogMethodCall("FindOrCreateStyle", fc);

            Style templ;
            if (!fc.IsValid())
            {
                // An invalid color with a numeric alpha becomes an alpha-only style named from the
                // alpha's digits, e.g. A = 0.5 gives "alpha_05" with either decimal separator; a
                // NaN alpha yields null.
                if (!float.IsNaN(fc.A)) templ = new Style("alpha_" + fc.A.ToString().Replace(",", "").Replace(".", "")) { Alpha = fc.A.Round(4), Content = StyleContent.Color_Diffuse | StyleContent.Color_Alpha };
                else return null;
            }
            else templ = new Style(FlexColors.GetName(fc, true)) { Diffuse = (Color3)fc, Alpha = fc.A.Round(4) };

            Style val = FindSimilarStyle(templ);
            if (val != null) return val;
            // When nothing similar exists, the template itself is registered and returned.
            this.Register(templ);
            return templ;
        }

        protected override void OnAdd(Style value)
        {
            value.LoadingContext = this.LoadingContext;
            __contentCache.Add(value.Content, value);
            base.OnAdd(value);
        }

        protected override void OnRemove(Guid key, Style value)
        {
            if (value is null) value = this[key];
            if (value != null)
            {
                if (value.LoadingContext == LoadingContext) value.LoadingContext = null;
                // The style is dropped from its content list only if it is present there.
                if (__contentCache.TryGetValue(value.Content, out var l) && l.Contains(value))
                    l.Remove(value);
            }
            base.OnRemove(key, value);
        }
    }
        
    public class StyleComparer : IEqualityComparer<Style>
    {
        /// <summary>
        /// Selects the content parts that IsSimilar compares in Equals.
        /// </summary>
        public StyleContent Match;
        #region IEqualityComparer<Style> Members

        public bool Equals(Style x, Style y)
        {
            // The same reference, or two nulls, counts as equal; exactly one null does not.
            if (x == y) return true;
            if (x is null || y is null) return false;
            return x.IsSimilar(y, Match);
        }

        public int GetHashCode(Style obj) => obj.GetHashCode();
        #endregion
    }
}
