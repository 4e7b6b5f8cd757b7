/*
 * Holds either a point or a curve, depending on which constructor was used; the getter for the
 * other one returns null.
 */
namespace TeklaApiDLL
{
	internal class LoadLocation
	{
		Tekla.Structures.Geometry3d.Point point;
		Tekla.Structures.Geometry3d.ICurve curve;

		public LoadLocation(Tekla.Structures.Geometry3d.Point point)
		{
			this.point = point;
		}

		public LoadLocation(Tekla.Structures.Geometry3d.ICurve curve)
		{
			this.curve = curve;
		}


		public Tekla.Structures.Geometry3d.Point GetPointLocation()
		{
			return point;
		}

		public Tekla.Structures.Geometry3d.ICurve GetCurveLocation()
		{
			return curve;
		}
	}
}
