using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.MathLib.DataHolders;

namespace QUADATO.Harness.MathLib.Interpolation.Flat
{
    /// <summary>
    /// Interpolator of flat cables that also builds their shells.
    /// </summary>
    public class Interpolator : InterpolatorBase
    {
        /// <summary>Creates an interpolator with the given break angle (radians).</summary>
        public Interpolator(float breakAngle)
            : base(breakAngle)
        {
        }

        /// <summary>
        /// The side faces of a branch: the cross-section profiles along its trajectory joined
        /// by quads. Texture u runs along the cable (0..1), v across it.
        /// </summary>
        public FlatShell GetBranchShell(BranchPointsBase branchPoints)
        {
            List<FlatPoint> traj = GetTrajectory(branchPoints).ToList();
            var vertices = new List<Point3>();
            var tcoords = new List<TCoord>();
            var faces = new List<int>();

            float total = Lists.Point3List.ComputeLength(traj);
            float run = 0f;
            for (int i = 0; i < traj.Count; i++)
            {
                if (i > 0)
                {
                    run += traj[i - 1].Coordinates.Distance(traj[i].Coordinates);
                }
                float u = total > 0f ? run / total : 0f;
                traj[i].ComputeProfile();
                Point3[] prof = traj[i].Profile;
                for (int k = 0; k < 4; k++)
                {
                    vertices.Add(prof[k]);
                    tcoords.Add(new TCoord(u, k == 1 || k == 2 ? 1f : 0f));
                }
                if (i == 0)
                {
                    continue;
                }
                int a = (i - 1) * 4;
                int b = i * 4;
                for (int k = 0; k < 4; k++)
                {
                    int k1 = (k + 1) % 4;
                    faces.AddRange(new[] { 4, a + k, a + k1, b + k1, b + k });
                }
            }
            return new FlatShell(vertices.ToArray(), faces.ToArray(), tcoords.ToArray());
        }
    }
}
