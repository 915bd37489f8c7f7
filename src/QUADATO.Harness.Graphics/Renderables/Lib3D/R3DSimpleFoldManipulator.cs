/*
 * A fold manipulator built from rotate rings. On top of the base rotate manipulator it adds five
 * tori under the first sub node: an inner and an outer ring about X, an inner and an outer ring
 * about Y, and one ring about Z. Rings are told apart by name, which SortChildren matches to find
 * them again. SetUsability maps RotateX to both X rings, RotateY to both Y rings and RotateZ to
 * the Z ring. Highlight and dehighlight events of every ring go to Torus_Selected and
 * Torus_DeSelected.
 */
using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Interfaces;
using QUADATO.Harness.Core.Utils;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
    public class R3DSimpleFoldManipulator : R3DBaseRotateManipulator
    {
        #region Consts
        /// <summary>
        /// Names given to the rings and matched again in SortChildren. Changing a name in only one
        /// of those places makes that ring unfindable.
        /// </summary>
        protected const string FOLD_TORUS_DIR_IN = "Torus XI";
        protected const string FOLD_TORUS_DIR_OUT = "Torus XO";
        protected const string FOLD_TORUS_NORM_IN = "Torus YI";
        protected const string FOLD_TORUS_NORM_OUT = "Torus YO";
        protected const string FOLD_TORUS_ORIENT = "Torus Z";
        #endregion

        public R3DSimpleFoldManipulator(IRenderableParams param) : base(param)
        {
        }

        #region Overrides

        protected override void Init(IRenderableParams p)
        {
            // The base rings are built first, then the fold rings are added under the same first
            // sub node.
            base.Init(p);
            InitSimpleFoldToruses(p);
        }
        #endregion

        #region methods

        protected void InitSimpleFoldToruses(IRenderableParams p)
        {
            var middle = _SceneNode.SubNodes[0].Renderable;
            // X and Y rings come in pairs offset by -0.015 and +0.015 from MAJOR_RADIUS, giving
            // radii 0.185 with flag 0 and 0.215 with flag 1. The Z ring stays at 0.2 with flag 2.
            var t1 = new R3DManipulatorTorus(ArrowDir.X, Manipulator3DOptions.RotateX, -0.015f, 0, p)
            {
                Name = FOLD_TORUS_DIR_IN,
                Style = ManipulatorStyles.Manipulator_torusXI
            };
            var t2 = new R3DManipulatorTorus(ArrowDir.X, Manipulator3DOptions.RotateX, 0.015f, 1, p)
            {
                Name = FOLD_TORUS_DIR_OUT,
                Style = ManipulatorStyles.Manipulator_torusXO
            };
            var t3 = new R3DManipulatorTorus(ArrowDir.Y, Manipulator3DOptions.RotateY, -0.015f, 0, p)
            {
                Name = FOLD_TORUS_NORM_IN,
                Style = ManipulatorStyles.Manipulator_torusYI
            };
            var t4 = new R3DManipulatorTorus(ArrowDir.Y, Manipulator3DOptions.RotateY, 0.015f, 1, p)
            {
                Name = FOLD_TORUS_NORM_OUT,
                Style = ManipulatorStyles.Manipulator_torusYO
            };
            var t5 = new R3DManipulatorTorus(ArrowDir.Z, Manipulator3DOptions.RotateZ, 0, 2, p)
            {
                Name = FOLD_TORUS_ORIENT,
                Style = ManipulatorStyles.Manipulator_torusZ
            };

            // Added to the middle renderable, so the rings sit inside this manipulator's node
            // tree, where SortChildren's recursive search finds them.
            middle.Add(t1);
            middle.Add(t2);
            middle.Add(t3);
            middle.Add(t4);
            middle.Add(t5);

            // All five rings share one pair of highlight handlers.
            t1.Highlighted += Torus_Selected;
            t3.Highlighted += Torus_Selected;
            t2.Highlighted += Torus_Selected;
            t4.Highlighted += Torus_Selected;
            t5.Highlighted += Torus_Selected;

            t1.DeHighlighted += Torus_DeSelected;
            t2.DeHighlighted += Torus_DeSelected;
            t3.DeHighlighted += Torus_DeSelected;
            t4.DeHighlighted += Torus_DeSelected;
            t5.DeHighlighted += Torus_DeSelected;
        }

        public override void SetUsability(List<Manipulator3DOptions> opts, bool value)
        {
            // Out order is normal-in, normal-out, direction-in, direction-out, orient, matching
            // SortChildren's parameters.
            R3DManipulatorTorus ni, no, di, dot, orient;
            SortChildren(out ni, out no, out di, out dot, out orient);

            // Both Y rings follow RotateY and both X rings follow RotateX, so each pair is
            // switched together. A ring that was not found is skipped.
            if ((ni != null) && opts.Contains(Manipulator3DOptions.RotateY))
                SetUsability(ni, value);
            if ((no != null) && opts.Contains(Manipulator3DOptions.RotateY))
                SetUsability(no, value);
            if ((di != null) && opts.Contains(Manipulator3DOptions.RotateX))
                SetUsability(di, value);
            if ((dot != null) && opts.Contains(Manipulator3DOptions.RotateX))
                SetUsability(dot, value);
            if ((orient != null) && opts.Contains(Manipulator3DOptions.RotateZ))
                SetUsability(orient, value);
        }

        private bool SortChildren(out R3DManipulatorTorus normIn, out R3DManipulatorTorus normOut, out R3DManipulatorTorus dirIn, out R3DManipulatorTorus dirOut, out R3DManipulatorTorus orient)
        {
            normIn = normOut = dirIn = dirOut = orient = null;
            // Searches sub nodes at every depth, not just direct children. If two rings share a
            // name, the one found later wins.
            foreach (var c in _SceneNode.AllSubNodes().Select(n => n.Renderable))
            {
                if (c.ObjectIs<R3DManipulatorTorus>())
                {
                    switch (((INameable)c).Name)
                    {
                        case FOLD_TORUS_DIR_IN:
                            dirIn = (R3DManipulatorTorus)c;
                            break;
                        case FOLD_TORUS_DIR_OUT:
                            dirOut = (R3DManipulatorTorus)c;
                            break;
                        case FOLD_TORUS_NORM_IN:
                            normIn = (R3DManipulatorTorus)c;
                            break;
                        case FOLD_TORUS_NORM_OUT:
                            normOut = (R3DManipulatorTorus)c;
                            break;
                        case FOLD_TORUS_ORIENT:
                            orient = (R3DManipulatorTorus)c;
                            break;
                    }
                }
            }
            // True only when all five rings were found. SetUsability ignores this result and
            // relies on its own null checks.
            return normIn != null && normOut != null && dirIn != null && dirOut != null && orient != null;
        }

        #endregion
    }
}
