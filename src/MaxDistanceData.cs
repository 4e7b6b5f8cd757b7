namespace TeklaApiDLL
{
	/// <summary>
	/// Class designed for the auto generation method.
	/// Stores data about the node with the greatest distance to the other nodes.
	/// Not relevant to the cross panel calculation.
	/// </summary>
	class MaxDistanceData
	{
		public int Maxi;
		public int Maxj;
		public double MaxDistance;

		/// <summary>
		/// -1 marks that no node pair has been found yet, and zero distance lets any real distance
		/// replace it.
		/// </summary>
		public MaxDistanceData()
		{
			Maxi = -1;
			Maxj = -1;
			MaxDistance = 0;
		}

		public MaxDistanceData(int maxi, int maxj, double maxDistance)
		{
			Maxi = maxi;
			Maxj = maxj;
			MaxDistance = maxDistance;
		}
	}
}
