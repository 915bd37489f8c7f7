/*
 * A serializable pair of a string ID and a value of any type, plus a list type so that collections
 * of pairs serialize under their own class name.
 */
using System;
using QUADATO.Harness.Common.Persistence;

namespace QUADATO.Harness.Graphics
{

	[SerializedClass("spair")]
	[Serializable]
	public class ObjPair
	{
		[Serialized("id", true)]
		public string ID;

		[Serialized("val")]
		public object Value;
	}

	[SerializedClass("objpairlist")]
	[Serializable]
	public class ObjPairList : System.Collections.Generic.List<ObjPair>
	{
		public ObjPairList()
			: base() { }
	}

}
