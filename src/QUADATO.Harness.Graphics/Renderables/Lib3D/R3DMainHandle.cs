/*
 * Defines the main handle, a placeholder handle sized and colored by the main-handle library
 * settings. Unless the user created it, it is always named by the constant MainHandleName. It also
 * carries a list of the mounting point names it matches. That list is parsed once at construction
 * from a '#'-separated string and kept in the scene node's data, where the property grid edits it
 * through a dedicated editor.
 */
using QUADATO.Harness.Common.Extensions;
using System.Collections.Generic;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Attributes;
using QUADATO.Harness.Core.Settings;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
    [SerializedClass("r3_mainhandle")]
    public class R3DMainHandle : R3DHandleBase
    {
        public R3DMainHandle()
        {
        }

        public R3DMainHandle(
            Point3 centerPoint,
            IRenderableParams renderableParams,
            bool register,
            bool createdByUser,
            string matchingProPanelMountingPoints)
                : base(centerPoint, renderableParams, HandleType.PlaceHolder,
                (float)Core.Settings.LibrarySettings.Instance.MainHandleSize.NumVal,
                Core.Settings.LibrarySettings.Instance.MainHandleColor,
                createdByUser,
                register)
        {
            MatchingMountingPointsNames = ParseMatchingMountingPoints(matchingProPanelMountingPoints);
        }

        public R3DMainHandle(
            string id,
            Point3 centerPoint,
            IRenderableParams param,
            bool register,
            bool createdByUser,
            string matchingProPanelMountingPoints)
            : this(centerPoint, param, register, createdByUser, matchingProPanelMountingPoints)
        {
            SetID(id);
        }

        /// <summary>
        /// Every main handle not created by the user gets this same name, whatever its position.
        /// </summary>
        protected override string GetName()
        {
            return MainHandleName;
        }
        protected override RENDERABLE_TYPE RenderableType => RENDERABLE_TYPE.r3_mainhandle;
        protected override FlexColor BoxColor => Core.Settings.LibrarySettings.Instance.MainHandleColor;
        protected override string NamePrefix => LibrarySettings.Instance?.MainHandleNamePrefix ?? string.Empty;
        
        [Editable(Editor = "QUADATO.Harness.AppCore.PropGrid.PropEditors.MountingPointFilterEditor", Name = "pgnMPFilter", Description = "pgdMPFilter", Category = "pgcMPFilter")]
        [ForceLoad]
        public List<string> MatchingMountingPointsNames
        {
            // When nothing is stored, each read returns a fresh empty list, so adding to that list
            // changes no stored data. Assigning null is ignored.
            get { return _SceneNode.GetData<List<string>>(SceneNodeDataType.MatchingMountingPoints) ?? new List<string>(); }
            set { if (value != null) _SceneNode.SetData(value, SceneNodeDataType.MatchingMountingPoints); }
        }

        private List<string> ParseMatchingMountingPoints(string matchingPoints)
        {
            // A null or empty string, or one starting with '*', yields an empty list. Otherwise
            // "A#B" gives [A, B], and "A##B" keeps an empty entry between them.
            if (matchingPoints.IsNullOrEmpty() || matchingPoints[0] == '*')
                return new List<string>();
            return new List<string>(matchingPoints.Split('#'));
        }
    }
}
