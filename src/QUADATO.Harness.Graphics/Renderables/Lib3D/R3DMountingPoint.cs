/*
 * Defines a mounting point, a marker handle sized and colored by the mounting-point library
 * settings. The constructor renames it after the base has named it. A user-created point gets the
 * mounting-point prefix prepended to the given name; otherwise a supplied name is used as it is;
 * with neither, a generated name based on "Mounting point" is used. Every one of these names
 * passes through the name generator.
 */
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Attributes;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Core.Settings;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
    [SerializedClass("r3_mountingpoint")]
    public class R3DMountingPoint : R3DHandleBase
    {
        protected override RENDERABLE_TYPE RenderableType => RENDERABLE_TYPE.r3_mountingpoint;

        public R3DMountingPoint()
        {
        }

        public R3DMountingPoint(
            Point3 centerPoint,
            IRenderableParams renderableParams,
            bool createdByUser,
            string name)
          : base(centerPoint, renderableParams, HandleType.Marker,
            (float)Core.Settings.LibrarySettings.Instance.MountingPointSize.NumVal,
          Core.Settings.LibrarySettings.Instance.MountingPointColor, createdByUser)
        {
            if (createdByUser)
            {
                // With prefix MP and name 3, the generator receives MP3 and may adjust it through
                // the reference; a null name leaves just the prefix.
                name = LibrarySettings.Instance.MountingPointPrefix + name;
                RenderableNameGenerator.Instance.OnNameNeeded(this, ref name);
                Name = name;
            }
            else if (name.IsNotNullOrEmpty())
            {
                RenderableNameGenerator.Instance.OnNameNeeded(this, ref name);
                Name = name;
            }
            else
            {
                Name = GetName();
            }
        }

        public R3DMountingPoint(
            string id,
            Point3 centerPoint,
            IRenderableParams param,
            bool createdByUser,
            string name)
            : this(centerPoint, param, createdByUser, name)
        {
            SetID(id);
        }

        protected override string GetName()
        {
            // The generator may rewrite this base text through the reference, and its result is
            // what is returned.
            var name = "Mounting point";
            RenderableNameGenerator.Instance.OnNameNeeded(this, ref name);
            return name;
        }

        protected override FlexColor BoxColor => Core.Settings.LibrarySettings.Instance.MountingPointColor;
        protected override string NamePrefix => LibrarySettings.Instance?.MountingPointPrefix ?? string.Empty;
    }
}
