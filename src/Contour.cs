/*
 * Builds a contour from a curve list by taking its points and pairing each point with a chamfer,
 * and records whether the contour is a hole.
 */
using System.Collections.Generic;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;

namespace TeklaApiDLL
{
	internal class Contour
	{
		internal Contour(List<ICurve> contour, List<double> roundings, bool isHole, double editingTolerance)
		{
			this.contour = contour;
			List<Point> points = Utils.CurvesToPoints(contour);
			for (int i = 0; i < points.Count; i++)
			{
				// roundings is indexed by point, so it needs at least one entry per point; a value
				// within editingTolerance of zero gives a plain chamfer, any other value gives a
				// rounding of that radius.
				if (Utils.CloseEnough(roundings[i], 0.0, editingTolerance))
				{
					this.ContourPoints.Add(new ContourPoint(new Point(points[i]), new Chamfer()));
				}
				else
				{
					this.ContourPoints.Add(new ContourPoint(new Point(points[i]), new Chamfer(roundings[i], 0.0, Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING)));
				}
			}
			this.IsHole = isHole;
		}

		private List<ICurve> contour { get; set; }

		public List<ContourPoint> ContourPoints { get; private set; } = new List<ContourPoint>();

		public bool IsHole { get; set; }
	}
}
