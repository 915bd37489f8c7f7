using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Lists;
using System;
using QUADATO.Harness.MathLib.Utils;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
    /// <summary>
    /// Struktura pro zapamatovani dopocitanych souradnic pro rozsireni paku
    /// </summary>
    public struct ComputesPts
    {
        // PUBLIC ----------------------------
        /// <summary>
        /// Filtrovany bod. Je to prusecik s kruhem nebo vypocitany bod pro dolni paky.
        /// </summary>
        public Point3 CrossPt;
        /// <summary>
        /// Dopocitany bod bendingu na predchozi usecce.
        /// </summary>
        public Point3 BendPt;
        /// <summary>
        /// Stred kruznice pro bending.
        /// </summary>
        public Point3 BendC;
        /// <summary>
        /// Radius z BendC do BendPt
        /// </summary>
        public float BendR;
        /// <summary>
        /// Zda se ma zobrazit linie
        /// </summary>
        public bool ShowLine;

        /// <summary>
        /// Konstruktor
        /// </summary>
        public ComputesPts(Point3 crossPt, Point3 bendPt, Point3 bendC, float bendR, bool showLine)
        {
            CrossPt = crossPt;
            BendPt = bendPt;
            BendC = bendC;
            BendR = bendR;
            ShowLine = showLine;
        }

        /// <summary>
        /// Only the crossing point, without bending; the line is shown.
        /// </summary>
        public ComputesPts(Point3 crossPt)
            : this(crossPt, Point3.Invalid, Point3.Invalid, float.NaN, true)
        {
        }

        /// <summary>
        /// Vrati posledni bod pro linie.
        /// </summary>
        public Point3 GetLineEndPt()
        {
            // Without a valid bend point, the line ends at the crossing point.
            if (!BendPt.IsValid())
            {
                return CrossPt;
            }
            return BendPt;
        }

        /// <summary>
        /// Vrati bod ktery je pred/za BendPt v dane vzdalenosti
        /// pokud bude vypadat, ze rim od predchoziho paku je
        /// nad/pod rimem jiz vypocitanym.
        /// Jinak vraci bod BendPt.
        /// </summary>
        /// <param name="centerPt">Stred rim.</param>
        /// <param name="dirPt">Bod smeru.</param>
        /// <param name="rimHeight">Vyska rim.</param>
        public Point3 GetRimPt(Point3 centerPt, Point3 dirPt, float rimHeight)
        {
            var angle = Math2D.GetAngleFrom3Points(CrossPt, dirPt, centerPt);
            // Only angles just above zero up to HalfPI, or from 4.712389 to just under a full
            // turn, produce a rim offset; any other angle returns the line end. dist = |rimHeight
            // / tan(angle)|, so rimHeight 2 at angle π/4 gives 2.
            if ((angle > 0.00001f && angle <= MathUtils.HalfPI) || angle >= 4.712389f && angle < 6.2831755f)
            {
                var dist = MathUtils.Abs(rimHeight/MathUtils.Tan(angle));
                // If dist reaches at least to the current line end, the point is placed dist from
                // CrossPt toward dirPt. Otherwise BendPt is returned.
                if (dist >= (GetLineEndPt() - CrossPt).ToVector3().Length)
                {
                    return Math2D.GetRelativePoint(CrossPt, dirPt, dist);
                }
                return BendPt;
            }
            return GetLineEndPt();
        }
        /// <summary>
        /// Konvertuje do polyline.
        /// </summary>
        /// <param name="ptsPerWholeCircle">Vsechny body pres cely uhel 2*pi</param>
        public Point3List ToPolyline(int ptsPerWholeCircle)
        {
            // An arc needs a valid bend point distinct from its centre. The arc ends at radius
            // BendR in the direction of CrossPt.
            if (BendPt.IsValid() && !Math3D.PointEqual(BendC,BendPt))
            {
                var angle1 = Math2D.GetAngleFromXAxis(BendC, BendPt);
                var angle2 = angle1 + Math3D.GetAngle(new Vector3(BendC, BendPt),
                    new Vector3(BendC, Math2D.GetRelativePoint(BendC, CrossPt, BendR)), Vector3.UnitZ);
                // GenerateArcPoints is given ascending angles. The result is reversed if it does
                // not start at BendPt, so the polyline runs BendPt, arc, CrossPt.
                if (angle1 > angle2)
                {
                    var angleTemp = angle1;
                    angle1 = angle2;
                    angle2 = angleTemp;
                }

                var arc = new Point3List(Math2D.GenerateArcPoints(BendC, BendR, angle1, angle2, ptsPerWholeCircle));
                if (!Math3D.PointEqual(BendPt, arc[0]))
                {
                    arc.Reverse();
                }
                arc.Add(CrossPt);
                return arc;
            }
            return new Point3List(new[] {CrossPt});
        }

        /// <summary>
        /// Zda je validni pro oblouk
        /// </summary>
        public bool IsValidForArc()
        {
            // A zero radius still passes; only NaN fails.
            return BendC.IsValid() && CrossPt.IsValid() && BendPt.IsValid() && !float.IsNaN(BendR);
        }

        /// <summary>
        /// Klonuje strukturu
        /// </summary>
        public ComputesPts Clone()
        {
            return new ComputesPts(CrossPt, BendPt, BendC, BendR, ShowLine);
        }

        /// <summary>
        /// CrossPt comes from the narrower segment in both branches; only the bend point, centre
        /// and radius depend on Wider.
        /// </summary>
        internal void MakeRounded(R2DHSegment.RoundedEdgeGeometry Geometry ,bool Wider)
        {
            if (Wider)
            {
                BendPt = Geometry.BendPtWiderSegment;
                BendC = Geometry.BendCWider;
                CrossPt = Geometry.CrossPtNarrowerSegment;
                BendR = Geometry.BendRWider;
            }
            else
            {
                BendPt = Geometry.BendPtNarrowerSegment;
                CrossPt = Geometry.CrossPtNarrowerSegment;
                BendC = Geometry.BendCNarrower;
                BendR = Geometry.BendRNarrower;
            }
        }

    }


}
