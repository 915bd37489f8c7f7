using System;
using QUADATO.Harness.Core.Utils;
using QUADATO.Harness.Common;
using QUADATO.Harness.MathLib;
using System.Diagnostics;
using QUADATO.Harness.Core.Settings;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Common.Persistence.Serialization;
using QUADATO.Harness.Graphics.LoadContext;
using System.Collections.Generic;
using QUADATO.Harness.Common.IoC;
using QUADATO.Harness.Graphics.Geometrics.MetaGeometries;
using QUADATO.Harness.Core.Graphicals;
using QUADATO.Harness.Common.Interfaces;
using QUADATO.Harness.Common.Extensions;

namespace QUADATO.Harness.Graphics.Geometrics.Geometries.Base
{
    /// <summary>
    /// A base class for the geometric data containers
    /// </summary>
    [DebuggerDisplay("{DebuggerDisplay}")]
    public abstract class Geometry : DisposableIdentifiable, IWithRemovedFields, ICustomSerializable, IDebuggerDisplayable
    {
        /// <summary>
        /// Protected constructor for the serialization purposes
        /// </summary>
        protected Geometry() : base()
        {
            // This path always assigns a new Guid, while the bool constructor does so only when
            // init is true.
            _id = Guid.NewGuid();
            this.LogConstructor();
            _removedFieldHandler = new RemovedFieldHandler();
        }

        /// <summary>
        /// Protected constructor for the guid initialization
        /// </summary>
        protected Geometry(bool init)
        {
            // With init false the ID is not set here and stays as the base leaves it until it is
            // assigned.
            if (init) { _id = Guid.NewGuid(); }
            this.LogConstructor();
            _removedFieldHandler = new RemovedFieldHandler();
        }

        /// <summary>
        /// Gets or sets the loading context
        /// </summary>
        public LoadingContext LoadingContext { get; internal set; }

        /// <summary>
        /// Gets if the geometry was moved
        /// </summary>
        public bool IsMoved { get; private set; }

        /// <summary>
        /// Gets the units
        /// </summary>
        /// <returns>The units</returns>
        protected UnitSettings GetUnits()
        {
            return Settings.GetUnits();
        }

        /// <summary>
        /// <see cref="IsDisposed"/>
        /// </summary>
        public override bool IsDisposed => disposed;

        private bool disposed;

        /// <summary>
        /// <see cref="Dispose(bool)"/>
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // main disposing flow
            if (!disposed)
            {
                // Drops every AfterUpdate subscriber so the disposed geometry no longer holds
                // references to their handlers.
                if (AfterUpdateHandled)
                {
                    AfterUpdate = null;
                }

                // The flag makes the cleanup run once even if Dispose is called again;
                // base.Dispose is still called every time.
                disposed = true;
            }

            base.Dispose(disposing);
        }

        #region Sensitive to visibility

        /// <summary>
        /// Gets if any runtime entity is handling the AfterUpdate event
        /// </summary>
        public bool AfterUpdateHandled => AfterUpdate != null;

        /// <summary>
        /// Rises the AfterUpdate, runtime domain only
        /// </summary>
        public void RaiseAfterUpdate()
        {
            // Does nothing when there are no subscribers.
            if (AfterUpdate != null)
            {
                AfterUpdate(this, EventArgs.Empty);
            }
        }

        // END: Sensitive to visibility
        #endregion

        #region Presets a notification event


        /// <summary>
        /// Gets a runtime event, that can be hanled by the IGeometryvisitor
        /// </summary>
        public event EventHandler AfterUpdate;

        #endregion

        /// <summary>
        /// Gets the geometry data to show at debugger
        /// </summary>
        public virtual string DebuggerDisplay => $"{ID} {this.GetType().Name}";

        /// <summary>
        /// Raises when the identifier property is changing
        /// </summary>
        protected override void OnBeforeIdChanged()
        {
            // Captured before the change so that OnAfterIdChanged can remove the cache entry under
            // the previous ID.
            _oldId = ID;
        }

        /// <summary>
        /// Raised when the identifier property has been set
        /// </summary>
        protected override void OnAfterIdChanged()
        {
            // Without a loading context the cache is left untouched.
            if (LoadingContext == null)
            {
                return;
            }

            // Registers under the new ID before removing the old one. Guid.Empty means there was
            // no previous ID, so there is nothing to remove.
            LoadingContext.GeometryCache.Register(this);
            if (_oldId != Guid.Empty)
            {
                LoadingContext.GeometryCache.Remove(_oldId);
            }
        }
        #region Persistence extension

        /// <summary>
        /// Clear the changes made in objects
        /// </summary>
        public override void ClearChanges()
        {
            // IsMoved is reset before the base clears its own change state.
            IsMoved = false;
            base.ClearChanges();
        }

        #endregion

        #region Manager and Cache functions

        /// <summary>
        /// Copy the geometry
        /// </summary>
        /// <param name="manager">The destination manager</param>
        /// <param name="renumberDictionary">The renumber dictionary</param>
        /// <returns>The copy of the geometry</returns>
        public Geometry Copy(GeometryManager manager, Dictionary<Guid, Guid> renumberDictionary)
        {
            // Binary memory clone; until it is reassigned below, the copy still carries the source
            // ID.
            Geometry copy = QUADATO.Harness.Core.Utils.Utils.MemoryClone(this, SerializeFormat.Binary);
            Guid oldValue = Guid.NewGuid();

            // The key is the source ID, which the copy still holds, and the value is the new ID.
            // Passing a null dictionary skips the mapping.
            if (renumberDictionary != null)
            {
                renumberDictionary[copy.ID] = oldValue;
            }
            // Written to the field rather than through the ID property; the manager registration
            // below is done explicitly.
            copy._id = oldValue;
            
            manager.Register(copy);

            return copy;
        }

        private Guid _oldId;

        #endregion

        #region Serialization
        
        private readonly RemovedFieldHandler _removedFieldHandler;

        public IVersionDeserializer RemovedFieldHandler => _removedFieldHandler;

        public virtual void BeforeSerialize()
        {
        }

        public virtual void AfterSerialize()
        {
        }

        public virtual void BeforeDeserialize()
        {
        }

        public virtual void AfterDeserialize()
        {
        }

        /// <summary>
        /// Every field is written unless a subclass overrides this.
        /// </summary>
        public virtual bool ShouldSerialize(string fieldName)
        {
            return true;
        }

        public void OnGeometryMoved()
        {
            // The flag is set first so that whatever OnAfterModified runs already sees IsMoved as
            // true.
            IsMoved = true;
            OnAfterModified();
        }

        #endregion

    }
}
