using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Geometries;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.Common;

namespace QUADATO.Harness.Graphics.Renderables.Common
{
	///<summary>Renderable Hash</summary>
	public class RendDict
	{
		/// <summary>
		/// Keyed by renderable ID.
		/// </summary>
		Dictionary<string, IRenderable> _brHash;
		/// <summary>
		/// Holds the primary dictionary while an alternative one is in use.
		/// </summary>
		Dictionary<string, IRenderable> _brHashBackup;

		///<summary>Public constructor</summary>
		public RendDict()
		{
			_brHash = new Dictionary<string, IRenderable>();
		}

		///<summary>Renumber hash with guids</summary>
		///<param name="oldNewIDs">Old new ids mapping</param>
		public void RenumberHash(Dictionary<string, string> oldNewIDs)
		{
			// Each entry is re-added under the renderable's current ID, so the renderable must
			// already carry its new ID. Old IDs not present are ignored.
			foreach (var keypair in oldNewIDs)
			{
				if (_brHash.ContainsKey(keypair.Key))
				{
					IRenderable r = _brHash[keypair.Key];
					_brHash.Remove(keypair.Key);
					Add(r);
				}
			}
		}

		///<summary>Adds renderable to hash</summary>
		///<param name="b">Renderable</param>
		public void Add(IRenderable b)
		{
			// Overwrites any entry that has the same ID.
			_brHash[b.ID] = b;
		}

		///<summary>Removes renderable from hash</summary>
		///<param name="b">Renderable</param>
		///<returns>True, on success</returns>
		public bool Remove(IRenderable b)
		{
			if (!_brHash.ContainsKey(b.ID))
				return false;
			_brHash.Remove(b.ID);
			return true;
		}

		///<summary>Finds renderable in hash according to given GUID</summary>
		///<param name="id">GUID in question</param>
		///<returns>Renderable on success, null otherwise</returns>
		public IRenderable Find(string id)
		{
			// A null id raises an assertion and returns null.
			RedPillMod.Assert(id != null, "dev.user", "Looking for renderable with NULL id", true, false, false);
			if (id == null)
				return null;
			if (_brHash.ContainsKey(id))
				return _brHash[id];
			return null;
		}

		///<summary>Enumerates all renderables in hash</summary>
		public IEnumerable<IRenderable> Enumerator()
		{
			// Live view of the values; changing the dictionary during enumeration throws.
			return _brHash.Values;
		}

		///<summary>Use alternative</summary>
		public void UseAlternativeHash(Dictionary<string, IRenderable> altHash)
		{
			// Only the first swap saves the primary, so repeated swaps keep the true original.
			if (altHash != null)
			{
				if (_brHashBackup == null)
					_brHashBackup = _brHash;
				_brHash = altHash;
			}
			else
			{
				// Restoring without an earlier swap installs a new empty dictionary, and the
				// current entries are no longer reachable.
				if (_brHashBackup == null)
					_brHashBackup = new Dictionary<string, IRenderable>();
				_brHash = _brHashBackup;
			}
		}
	}
}
