/*
 * Holds fixed watermark settings: a show-behind flag and style strings for print, nailboard and 3D
 * output. GetText picks the watermark wording from the license state. The education check runs
 * last, so it wins when both license checks are true.
 */
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Core.Lampy;
using System;

namespace QUADATO.Harness.Graphics
{
	public class WaterMark
	{
		public const bool ShowBehind = true;
		public const string ColorPrint = "text=(diffuse=(r=0.8 g=0.8 b=0.8))";
		public const string ColorNailboard = "text=(diffuse=black, transmission=(r=0.9 g=0.9 b=0.9))";
		public const string Color3D = "text=white";

		public static string GetText()
		{
			string wm = "Watermark";
			if (Lamparna.Instance.IsTrial()) wm = "Trial Version";
			if (Lamparna.Instance.IsEDU()) wm = "Education Version";
			return wm;
		}
	}
}
