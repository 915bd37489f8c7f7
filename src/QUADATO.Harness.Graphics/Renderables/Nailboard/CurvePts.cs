using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Utils;
using QUADATO.Harness.Core;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
    /// <summary>
    /// Struktura pro zapamatovani bodu pro propojeni dvou navazujicich R2DNailboardRad.
    /// </summary>
    public struct CurvePts
    {
        // PRIVATE -----------------------
        Point3 _limitPt;        // Prusecik s kruhem.
        Point3 _linePt1;        // 1. koncovy bod linky propojovaci zacatek a konec pasma.
        Point3 _linePt2;        // 2. koncovy bod linky propojovaci zacatek a konec pasma.
        float _bendR1;          // Polomer bendingu 1.
        float _bendR2;          // Polomer bendingu 2.
        float _angle1;          // Uhel vypocitany pro zakivani.
        float _angle2;          // Uhel vypocitany pro zakivani.

        // ACCESORS ----------------------
        /// <summary>
        /// Prusecik paku se segmentem v kontaktu.
        /// </summary>
        public Point3 LimitPoint
        {
            get { return _limitPt; }
        }

        // CONSTRUCTORS ------------------
        /// <summary>
        /// Konstruktor.
        /// </summary>
        public CurvePts(Point3 limitPt, Point3 linePt1, float bendR1, float angle1, Point3 linePt2, float bendR2, float angle2)
        {
            _limitPt = limitPt;
            _linePt1 = linePt1;
            _linePt2 = linePt2;
            _bendR1 = bendR1;
            _bendR2 = bendR2;
            _angle1 = angle1;
            _angle2 = angle2;
        }

        // PUBLIC --------------
        /// <summary>
        /// Zda je prusecik platny.
        /// </summary>
        public bool IsValid()
        {
            return _limitPt.IsValid();
        }

        /// <summary>
        /// Zda jsou body pro zakrivovani platne.
        /// </summary>
        public bool IsValidLinePts()
        {
            return _linePt1.IsValid() && _linePt2.IsValid();
        }

        /// <summary>
        /// Provede transformaci souradnic.
        /// </summary>
        /// <param name="mtx">Transformacni matice.</param>
        public void Recompute(Matrix4 mtx)
        {
            // Only the points are transformed; the bend radii and angles keep their values.
            _limitPt = mtx*_limitPt;
            _linePt1 = mtx * _linePt1;
            _linePt2 = mtx * _linePt2;
        }

        /// <summary>
        /// Vrati bod zakrivovani, ktery je dale od pruseciku.
        /// Pokud zakrivovani neni platne, vrati prusecik.
        /// </summary>
        public Point3 GetNearestPoint()
        {
            // Without both bend points there is no bend, so the limit point stands in.
            if(!_linePt1.IsValid() || !_linePt2.IsValid())
            {
                return _limitPt;
            }
            var d11 = (_linePt1 - _limitPt).ToVector3().Length;
            var d22 = (_linePt2 - _limitPt).ToVector3().Length;
            // Returns the line point farther from the limit point. Ties go to _linePt2, and a NaN
            // distance makes this test true, so _linePt1 is returned.
            if(!(d11 <= d22))
            {
                return _linePt1;
            }
            return _linePt2;
        }

        /// <summary>
        /// Vrati delku uzavritostli z prusecikem, pokud neni platne zakrivovani
        /// pak pouze vrati vzdalenost mezi zacatkem zakrivovani a prusecikem.
        /// Pokud zakrivovani neni, pak vrati delku jako od stopPt k _limitPt.
        /// </summary>
        /// <param name="stopPt">Bod 2 od ktereho se pocita delka.</param>
        public float GetCurveLength(Point3 stopPt)
        {
            // With no bend this is the plain distance from stopPt to the limit point.
            if(!_linePt1.IsValid() || !_linePt2.IsValid())
            {
                return (stopPt - _limitPt).ToVector3().Length;
            }
            var centerPt = Math2D.GetCenterPoint(_linePt1, _linePt2);
            // The two bends are averaged. Radii 2 and 4 with angles 0.5 and 1.5 give 3 * 1 = 3 of
            // arc, which is an arc length when the angles are in radians.
            var r = (_bendR1 + _bendR2)/2;
            var angle = (_angle1 + _angle2)/2;
            // The straight part is measured from the midpoint of the two line points, not from the
            // limit point.
            return r*angle + (stopPt - centerPt).ToVector3().Length;
        }

        // STATIC -------------
        /// <summary>
        /// Konstanta reprezentujici nevalidni prusecik.
        /// </summary>
        public static CurvePts Invalid = new CurvePts(Point3.Invalid, Point3.Invalid, float.NaN, float.NaN, Point3.Invalid, float.NaN, float.NaN);
    }
}
