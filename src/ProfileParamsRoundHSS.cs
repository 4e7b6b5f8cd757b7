/*
 * Builds parameters for a round hollow section: wall thickness t first, then the diameter D. For a
 * tapered section isStart selects d1 for the start or d2 for the other end. Otherwise D comes from
 * d.
 */
using Tekla.Structures.Catalogs;

namespace TeklaApiDLL
{
    /// <summary>
    /// This class parses Profile Parameters for Round HSS profiles
    /// </summary>
    internal class ProfileParamsRoundHSS : ProfileParams
    {
        #region Constructor

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="profile"></param>
        /// <param name="profileName"></param>
        internal ProfileParamsRoundHSS(ProfileItem profile, string profileName, bool isTapered, bool isStart) : base(profile, profileName)
        {
            ProfileParameters.Add(new ProfileParameter("t", profileItemParams.Find(x => x.Symbol == "t").Value));
            // isStart is only read when isTapered is true, so for a constant section its value has
            // no effect.
            if (isTapered)
            {
                if (isStart)
                {
                    ProfileParameters.Add(new ProfileParameter("D", profileItemParams.Find(x => x.Symbol == "d1").Value));
                }
                else
                {
                    ProfileParameters.Add(new ProfileParameter("D", profileItemParams.Find(x => x.Symbol == "d2").Value));
                }
            }
            else
            {
                ProfileParameters.Add(new ProfileParameter("D", profileItemParams.Find(x => x.Symbol == "d").Value));
            }
        }
        #endregion
    }
}
