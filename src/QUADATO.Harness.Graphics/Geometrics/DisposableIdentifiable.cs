using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Interfaces;
using QUADATO.Harness.Core.Collections;
using QUADATO.Harness.Common.Extensions;
using System;

namespace QUADATO.Harness.Graphics.Geometrics
{
	/// <summary>
	/// Dispose-pattern base that only records disposal. Derived types put their cleanup in
	/// Dispose(bool).
	/// </summary>
	public abstract class DisposableIdentifiable : BaseIdentifiable, IDisposable
    {
        private bool disposed = false;

        public virtual bool IsDisposed

        {
            get { return disposed; }
        }
        /// <summary>
        /// Idempotent: repeated calls leave the flag true and do nothing else.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                disposed = true;
            }
        }
        ~DisposableIdentifiable()
        {
            this.LogFinalizer();
            // The finalizer path passes false, so overrides must not rely on other managed objects
            // here.
            Dispose(false);
        }
        public void Dispose()
        {
            Dispose(true);
            // This object will be cleaned up by the Dispose method.
            // Therefore, you should call GC.SupressFinalize to
            // take this object off the finalization queue
            // and prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }

    }
}
