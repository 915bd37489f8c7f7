/*
 * Adds an optional cleanup delegate to a disposable identifiable object. On the first Dispose call
 * the delegate runs with the object as its argument, is then set to null, and the base disposal
 * follows.
 */
using QUADATO.Harness.Common;
using System;

namespace QUADATO.Harness.Graphics.Geometrics
{
    public abstract class AutoDisposableIdentifiable : DisposableIdentifiable, IDisposeImplementation
    {
        private bool disposed;
        [NonSerialized] private Action<object> _DisposeImplementation;
        

        public override bool IsDisposed
        {
            get { return disposed; }
        }
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                this.ExecuteDisposeImplementation(disposing);
                // The flag is set only after the delegate returns, so if the delegate throws,
                // IsDisposed stays false.
                disposed = true;
            }
            base.Dispose(disposing);
        }

        public Action<object> DisposeImplementation
        {
            get
            {
                return _DisposeImplementation;
            }
            set
            {
                _DisposeImplementation = value;
            }
        }
    }
}
