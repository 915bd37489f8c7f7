using System.Collections.Generic;
using QUADATO.Harness.Graphics.Operators;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Lists;

namespace QUADATO.Harness.Core.Interfaces
{
	/// <summary>
	/// Implemented by renderables that expose keypoints; OwnCalculateKeyPoints and DelayedKeyPoints
	/// select how and when those keypoints are computed.
	/// </summary>
	public interface IWithKeypoints
	{
		// used to control the response from KeyPoints
		bool OwnCalculateKeyPoints { get; set; }

		/// <summary>
		/// This property determines whether new keypoints will be calculated before the keypoints are created
		/// or only after the keyPoints creation when the Absolute root translation transform was applied
		/// i.e. when all positions of the newly created keypoints are Absolute positions
		/// </summary>
		bool DelayedKeyPoints { get; set; }

		List<Point3> PrepareKeyPoints(FMouseEventArgs e);
		List<int> PrepareKeyPointsOffsets(FMouseEventArgs e);

		Point3 GetKeyPointPosition(int index);
		List<Point3> GetKeyPointsPositions(FMouseEventArgs e);
		Matrix4 GetKeyPointsTransform();

		IKeyPoint GetNewKeyPointInstance(Point3 position, IRenderable parent, int index);

	}

	/// <summary>
	/// This variant also exposes its keypoints as a stored point list, not only through the methods
	/// above.
	/// </summary>
	public interface IWithAbsolutPositionedKeypoints : IWithKeypoints
	{
		Point3List KeyPoints { get; }
	}
}
