/*
 * Holds a pin's note text and circle radius as serialized data on a static 2D work renderable. It
 * adds no drawing of its own: Create only defers to the base, BoundingBox always reports
 * Box.Invalid, and FlipPoints ignores mirroring. Its property setters only store the value and
 * request no redraw.
 */
using System;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Geometries;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
    [Serializable]
    [SerializedClass("r2_pin")]
    public class R2DPinInfo : BaseWorkStatic2DRenderable
    {
        #region  Fields
        /// <summary> 文本 </summary>
        [Serialized("text")]
        private string _noteText;
        /// <summary> 圆半径大小 </summary>
        [Serialized("size")]
        private float _size;
        #endregion
        #region  Public Properties
        /// <summary> 文本 </summary>
        public string NoteText
        {
            get
            {
                return _noteText;
            }
            set
            {
                // Null or empty text is stored as given; nothing here checks it.
                _noteText = value;
            }
        }
        /// <summary> 半径大小 </summary>
        public float Size
        {
            get
            {
                return _size;
            }
            set
            {
                // Setting the size stores it without any _TryUpdate call.
                _size = value;
            }
        }
        #endregion
        #region  Public Constructors
        /// <summary> 默认构造 </summary>
        public R2DPinInfo()
        {
        }
        /// <summary> 按文本和半径构造 </summary>
        public R2DPinInfo(string noteText, float size, bool register)
        {
            // Fields are set before the optional Register call, so registration sees the text and
            // size.
            _noteText = noteText;
            _size = size;
            if (register)
                Register();
        }
        #endregion
        #region Protected Methods
        /// <summary> 创建图元 </summary>
        protected override void Create()
        {
            base.Create();
        }
        /// <summary> 包围盒 </summary>
        public override Box BoundingBox
        {
            // Box.Invalid is returned regardless of text or size.
            get { return Box.Invalid; }
        }
        #endregion
        #region  Public Methods
        /// <summary> 响应镜像事件 </summary>
        public override void FlipPoints(FlipMethod flip, Point3 center)
        {
        }
        #endregion
    }
}
