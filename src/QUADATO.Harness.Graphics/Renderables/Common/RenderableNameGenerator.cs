using System;

namespace QUADATO.Harness.Graphics.Renderables.Common
{
	/// <summary>
	/// Performs name generation for objects. Objects which need a name raise an event
	/// which attempts to come up with one.
	/// </summary>
	public class RenderableNameGenerator
	{		
		static RenderableNameGenerator _instance;

		static RenderableNameGenerator()
		{
			// The static constructor creates the single instance once, before Instance is first
			// read.
			_instance = new RenderableNameGenerator();
		}

		///<summary>Singleton instance</summary>
		public static RenderableNameGenerator Instance
		{
			get { return _instance; }
		}

		///<summary>RenderableNameNeeded Event.<br></br></summary><remarks>Make sure you provide unique os-suitable name!</remarks>
		public event EventHandler<QUADATO.Harness.Common.Events.EventArgs<string>> NameNeeded;

		///<summary>Determines if we got new name assigned</summary>
		///<remarks>Called when renderable needs a name - if we did not get one event handled (or no one catch the event)</remarks>
		///<param name="rend">Renderable in question</param>
		///<param name="suggestedname">Desired name</param>
		///<returns>True - there is a new name generated</returns>
		public bool OnNameNeeded(IRenderable rend, ref string suggestedname)
		{
			if (NameNeeded != null)
			{
				var args = new QUADATO.Harness.Common.Events.EventArgs<string>(suggestedname);
				NameNeeded(rend, args);
				// A handler signals a new name by changing args.Object. String != compares text,
				// so setting the same text counts as no change. For example, "Box" changed to
				// "Box1" returns true.
				if (args.Object != suggestedname)
				{
					suggestedname = args.Object;
					return true;
				}
			}
			// With no handlers or an unchanged name, suggestedname is left as it was.
			return false;
		}
	}
}
