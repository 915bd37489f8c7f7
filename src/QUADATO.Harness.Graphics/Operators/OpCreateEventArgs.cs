using System;
using QUADATO.Harness.Graphics.Renderables.Common;

namespace QUADATO.Harness.Graphics.Operators
{
    /// <summary>
    /// Event arguments for create operations
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class OpCreateEventArgs<T> : EventArgs where T: IRenderable
    {
        /// <summary>
        /// Created object
        /// </summary>
        protected T _CreatedObject;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="GraphObj">Graphics object that was created</param>
        public OpCreateEventArgs(T GraphObj)
        {
            // The object is stored without a null check. The setter lets one handler replace the
            // object that later handlers on the same event see.
            _CreatedObject = GraphObj;
        }

        /// <summary>
        /// Get/set created object
        /// </summary>
        public T CreatedObject
        {
            get { return _CreatedObject; }
            set { _CreatedObject = value; }
        }
    }
}
