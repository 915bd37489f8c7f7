/*
 * Builds styles whose diffuse texture is a generated stripe pattern made from two or more colours,
 * created through the loading context's texture cache. An invalid base colour gives null. A
 * missing or identical stripe colour falls back to the style cache's plain colour style. The
 * diffuse colour is set to the base colour (or the first stripe's colour) alongside the texture.
 * Each style is named after its texture data.
 */
using System.Collections.Generic;

using QUADATO.Harness.Graphics.LoadContext;
using QUADATO.Harness.Graphics.Textures;

namespace QUADATO.Harness.Graphics.Geometrics
{
    using QUADATO.Harness.MathLib.Styling;

    public class MultiColorTextureGenerator
    {
        /// <summary>
        /// Uses the multi-colour's Major as base and Minor as stripe.
        /// </summary>
        public static Style GetMulticolorTexture(LoadingContext context, FlexMultiColor color)
        {
            return GetMulticolorTexture(context, color.Major, color.Minor);
        }

        public static Style GetMulticolorTexture(LoadingContext context, FlexColor baseColor, FlexColor stripeColor)
        {
            if (!baseColor.IsValid())
                return null;

            if (!stripeColor.IsValid() || baseColor == stripeColor)
                return context.StyleCache.FindOrCreateStyle(baseColor);

            var data = new GeneratedWireTextureData(baseColor, stripeColor);

            // Clamp wrapping and nearest filtering keep the colour bands sharp and stop them from
            // repeating across the UV range.
            var texture = context.TextureCache.CreateGeneratedTexture (
                            data,
                            TextureMagFilter.Nearest,
                            TextureWrap.Clamp,
                            TextureMapping.UV,
                            TextureMinFilter.None, 
                            TextureModulation.None);

            return new Style(data.Name)
            { 
                DiffuseTexture = texture,
                Diffuse = (Color3)baseColor
            };
        }

        public static Style GetOneRowMulticolorTexture(LoadingContext context, FlexColor baseColor, FlexColor stripeColor, int stripeWidth, int width = 20)
        {
            if (!baseColor.IsValid())
                return null;

            if (!stripeColor.IsValid() || baseColor == stripeColor)
                return context.StyleCache.FindOrCreateStyle(baseColor);

            // Negative widths become 1. Then stripeWidth is capped at the width, so a stripe of 30
            // in a width of 20 becomes 20.
            if (width < 0)
                width = 1;

            if (stripeWidth > width)
                stripeWidth = width;

            var data = new OneRowGeneratedTextureData(baseColor, stripeColor, stripeWidth, width);

            var texture = context.TextureCache.CreateGeneratedTexture(
                            data,
                            TextureMagFilter.Nearest,
                            TextureWrap.Clamp,
                            TextureMapping.UV,
                            TextureMinFilter.None,
                            TextureModulation.None);

            return new Style(data.Name)
            {
                DiffuseTexture = texture,
                Diffuse = (Color3)baseColor
            };
        }

        /// <summary>
        /// Needs at least one stripe, since stripes[0] supplies the diffuse colour. Two textures
        /// are built from the same stripes, one colour and one normal map, used as the bump
        /// texture. Both repeat, unlike the clamped stripe textures above.
        /// </summary>
        public static Style GetTwistedTexture(LoadingContext context, List<StripeParams> stripes)
        {
            var data1 = new TwistedTextureData(stripes);

            var texture1 = context.TextureCache.CreateGeneratedTexture(
                            data1,
                            TextureMagFilter.Nearest,
                            TextureWrap.Repeat,
                            TextureMapping.UV,
                            TextureMinFilter.None,
                            TextureModulation.None);

            var data2 = new TwistedNormalTextureData(stripes);

            var texture2 = context.TextureCache.CreateGeneratedTexture(
                            data2,
                            TextureMagFilter.Nearest,
                            TextureWrap.Repeat,
                            TextureMapping.UV,
                            TextureMinFilter.None,
                            TextureModulation.None);

            return new Style(data1.Name)
            {
                DiffuseTexture = texture1,
                BumpTexture = texture2,
                Diffuse = (Color3)stripes[0].Color
            };
        }
    }
}
