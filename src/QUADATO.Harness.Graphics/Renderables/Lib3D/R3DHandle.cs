/*
 * Defines a placeholder handle tied to a position on a handle grid, sized and colored from the
 * library settings. A user-created handle is named by the name generator, seeded with the
 * configured handle prefix. Any other handle gets the fixed label for its grid position, or
 * failing that a generated name based on "Handle".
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
    [SerializedClass("r3_handle")]
    public class R3DHandle : R3DHandleBase
    {
        protected override RENDERABLE_TYPE RenderableType => RENDERABLE_TYPE.r3_handle;
        public HandleGridPosition HandleGridPosition { get; }

        public R3DHandle() { }

        public R3DHandle(
            Point3 centerPoint,
            IRenderableParams renderableParams,
            HandleGridPosition handleGridPosition,
            bool createdByUser)
            : base(centerPoint, renderableParams, HandleType.PlaceHolder,
            (float)Core.Settings.LibrarySettings.Instance.HandleSize.NumVal,
            Core.Settings.LibrarySettings.Instance.HandleColor,
            createdByUser)
        {
            HandleGridPosition = handleGridPosition;
            // The base constructor has already named this handle, but before HandleGridPosition
            // was assigned, so the name is worked out again here with the grid position known.
            if (createdByUser)
            {
                var prefix = Core.Settings.LibrarySettings.Instance.HandleNamePrefix;
                if (prefix.IsEmpty()) prefix = null;
                RenderableNameGenerator.Instance.OnNameNeeded(this, ref prefix);
                Name = prefix;
            }
            else
                Name = GetName();
        }

        public R3DHandle(
            string id,
            Point3 centerPoint,
            IRenderableParams param,
            HandleGridPosition handleGridPosition,
            bool createdByUser)
            : this(centerPoint, param, handleGridPosition, createdByUser)
        {

            SetID(id);
        }

        protected override string GetName()
        {
            // Grid positions listed in the base class table use their fixed label, such as TopLeft
            // giving V1. Any other position gets a generated name.
            if (TryGetHandleName(HandleGridPosition, out var name))
                return name;

            var defaultName = "Handle";
            RenderableNameGenerator.Instance.OnNameNeeded(this, ref defaultName);
            return defaultName;
        }

        protected override FlexColor BoxColor => Core.Settings.LibrarySettings.Instance.HandleColor;
        protected override string NamePrefix => LibrarySettings.Instance?.HandleNamePrefix ?? string.Empty;
    }
}
