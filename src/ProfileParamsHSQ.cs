/*
 * Maps the catalog values of an HSQ profile into six named parameters with no subtype branching: H
 * from h, tw from s, B and tf from b1 and t1, and B1 and tf1 from b2 and t2.
 */
using Tekla.Structures.Catalogs;

namespace TeklaApiDLL
{
    /// <summary>
    /// This class parses Profile Parameters for HSQ profiles
    /// </summary>
    internal class ProfileParamsHSQ : ProfileParams
    {
        #region Constructor

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="profile"></param>
        /// <param name="profileName"></param>
        internal ProfileParamsHSQ(ProfileItem profile, string profileName) : base(profile, profileName)
        {
            ProfileParameters.Add(new ProfileParameter("H", profileItemParams.Find(x => x.Symbol == "h").Value));
            // The first pair (b1, t1) becomes B and tf, and the second pair (b2, t2) becomes B1
            // and tf1, so each width must stay matched with its own thickness.
            ProfileParameters.Add(new ProfileParameter("B", profileItemParams.Find(x => x.Symbol == "b1").Value));
            ProfileParameters.Add(new ProfileParameter("tw", profileItemParams.Find(x => x.Symbol == "s").Value));
            ProfileParameters.Add(new ProfileParameter("tf", profileItemParams.Find(x => x.Symbol == "t1").Value));
            ProfileParameters.Add(new ProfileParameter("B1", profileItemParams.Find(x => x.Symbol == "b2").Value));
            ProfileParameters.Add(new ProfileParameter("tf1", profileItemParams.Find(x => x.Symbol == "t2").Value));
        }
        #endregion
    }
}
