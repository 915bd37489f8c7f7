using System;
using System.Collections.Generic;

using QUADATO.Harness.Core.Interfaces;

namespace QUADATO.Harness.Graphics.Renderables.Common
{
	///<summary>List of renderables</summary>
	[Serializable]
	public class RenderableList : List<IRenderable>, IReportable<IRenderable>
	{
		///<summary>Constructor</summary>
		public RenderableList()
		{
		}

		///<summary>Constructor</summary>
		///<param name="collection">Collection of</param>
		public RenderableList(IEnumerable<IRenderable> collection)	: base(collection)
		{
		}

		///<summary>Gets or sets enumerator</summary>
		public IEnumerable<IRenderable> Iterator
		{
			get
			{
				// Returns this list itself, not a copy. Changing the list while enumerating it
				// throws InvalidOperationException.
				return this;
			}
		}

		///<summary>DataChanged event</summary>
		public event EventHandler DataChanged;

		///<summary>Raises DataChanged event</summary>
		public void OnDataChange()
		{
			// With no subscribers, nothing is raised.
			if (DataChanged != null)
				DataChanged(this, new EventArgs());
		}
	}
}
