/*
 * Gives graph objects a Guid identity and a separate long internal id, with overridable hooks
 * around each change. Setting ID logs the new value, runs the before and after hooks around the
 * assignment, and raises a change notification for "ID". Setting InternalId logs the old and new
 * values before its hooks run. An internal id of zero means the object has not been created yet.
 */
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Interfaces;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.Collections;
using QUADATO.Harness.Common.Extensions;
using System;
using System.Collections.Generic;

namespace QUADATO.Harness.Graphics.Geometrics
{
	public class BaseIdentifiable : NotifyPropertyOnce, IIdentifiableG, IRenumberableG
	{

        private static Dictionary<long, bool> _internalIDhash = new Dictionary<long, bool>();
        [NonSerialized] protected long _internalId = (long)0;
        [Serialized("id", true)] protected Guid _id;

        /// <summary>
        /// The log call runs while _id still holds the old value, so it sees both the old and new
        /// ids. The notification fires last, after the after-hook has run.
        /// </summary>
        public Guid ID
        {
            get { return _id; }
            set
            {
                OnBeforeIdChanged();
                this.LogIDChanged(value);
                _id = value;
                OnAfterIdChanged();
                OnPropertyChanged("ID");
            }
        }

        /// <summary>
        /// The setter does not compare old and new values, so logging and both hooks run even when
        /// the same id is assigned again.
        /// </summary>
        public long InternalId
		{
			get { return _internalId; }
			set
			{
                // The log has to come before the assignment, because it reads _internalId as the
                // old value.
                CalledInternalIDChange(this, _internalId, value); //first - before set
                OnBeforeInternalIdChanged();
				 _internalId = value;
                OnAfterInternalIdChanged();
			}
		}


		/// <summary>
		/// True for any nonzero id, including negative ones; a fresh instance starts at zero and so
		/// counts as not created.
		/// </summary>
		public bool IsCreated
		{
			get { return InternalId != (long)0; }
		}

        /// <summary>
        /// Empty defaults; subclasses override these to react before or after the internal id
        /// changes.
        /// </summary>
        protected virtual void OnBeforeInternalIdChanged()
        {
            //override if need
        }
        protected virtual void OnAfterInternalIdChanged()
        {
            //override if need
        }
        protected virtual void OnBeforeIdChanged()
        {
            //override if need
        }
        protected virtual void OnAfterIdChanged()
        {
            //override if need
        }

		#region clearing, renumbering

		/// <summary>
		/// Only resets the inherited modified flag; the ids are left alone.
		/// </summary>
		public virtual void ClearChanges()
		{
			_isModified = false;
		}

		// renumber 
		public void Renumber(RenumberDictionary renum)
		{
			renum.RenumberItem(this);
		}

		#endregion
        private static void CalledInternalIDChange(object subject, long oldID, long newID)
        {
            Log.WriteSuperVerbose("Instance.ChangedInternalID of {0} from {1} to {2}".FormatMe(subject.GetObjectIdentifier(), oldID, newID));
        }
        private static void MarkInternalID(long oldValue, long newValue)
        {
            if (oldValue == newValue) return;

            if (oldValue != (long)0 && oldValue != (long)1)
            {
                _internalIDhash[oldValue] = false;
            }
            if (newValue != 0 && newValue != 1) //0 and 1 are internal - well, actually thjere is some problem with 1
            {
                bool active;
                if (_internalIDhash.TryGetValue(newValue, out active))
                {
                    if (active)
                    {
                        Log.Error("Reused active InternalID {0}".FormatMe(newValue));
                    }
                    else
                    {
                        Log.WriteSuperVerbose("Reused InternalID {0}".FormatMe(newValue));
                    }
                }
                _internalIDhash[newValue] = true;

            }
        }
    }
}
