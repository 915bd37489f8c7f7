using System;

namespace QUADATO.Harness.MathLib.Styling
{
    /// <summary>
    /// Where a text lies against its insertion point, horizontally and vertically.
    /// </summary>
    [Serializable]
    public struct FlexLocation
    {
        /// <summary>Text centred on its point.</summary>
        public static readonly FlexLocation Default = new FlexLocation(TxtHLocation.Center, TxtVLocation.Middle);

        private TxtHLocation _hLocation;
        private TxtVLocation _vLocation;

        /// <summary>Creates a location.</summary>
        public FlexLocation(TxtHLocation hLocation, TxtVLocation vLocation)
        {
            _hLocation = hLocation;
            _vLocation = vLocation;
        }

        /// <summary>Horizontal location.</summary>
        public TxtHLocation HLocation
        {
            get { return _hLocation; }
            set { _hLocation = value; }
        }

        /// <summary>Vertical location.</summary>
        public TxtVLocation VLocation
        {
            get { return _vLocation; }
            set { _vLocation = value; }
        }

        /// <summary>
        /// The insertion point for this location in the box from <paramref name="min"/> to <paramref name="second"/>
        /// (<paramref name="isCorner"/> true) or from <paramref name="min"/> of size <paramref name="second"/>
        /// (false): left, centre or right of the box, and its top, middle or bottom. Z is that of <paramref name="min"/>.
        /// </summary>
        public Point3 GetTextPosition(Point3 min, Point3 second, bool isCorner)
        {
            float w = isCorner ? second.x - min.x : second.x;
            float h = isCorner ? second.y - min.y : second.y;

            float x;
            switch (_hLocation)
            {
                case TxtHLocation.Center:
                case TxtHLocation.Auto:
                    x = 0.5f * w;
                    break;
                case TxtHLocation.Right:
                    x = w;
                    break;
                default:
                    x = 0f;
                    break;
            }

            float y;
            switch (_vLocation)
            {
                case TxtVLocation.Top:
                    y = h;
                    break;
                case TxtVLocation.Middle:
                case TxtVLocation.Auto:
                    y = 0.5f * h;
                    break;
                default:
                    y = 0f;
                    break;
            }

            return new Point3(min.x + x, min.y + y, min.z);
        }
    }
}
