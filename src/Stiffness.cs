/*
 * Immutable pair of a connectivity type and a spring value, set once through the constructor.
 */
using Tekla.Structures.Analysis;

namespace TeklaApiDLL {
    class Stiffness {
        public AnalysisConnectivity.ConnectivityEnum ConnectivityType { get; private set; }
        public double Spring { get; private set; }

        internal Stiffness(AnalysisConnectivity.ConnectivityEnum type, double spring) {
            ConnectivityType = type;
            Spring = spring;
        }
    }
}
