using Tekla.Structures.Catalogs;

namespace TeklaApiDLL
{
    /// <summary>
    /// This class parses Profile Parameters for IS parallel profiles
    /// </summary>
    internal class ProfileParamsISplitParallel : ProfileParams
    {
        #region Constructor

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="profile"></param>
        /// <param name="profileName"></param>
        internal ProfileParamsISplitParallel(ProfileItem profile, string profileName) : base(profile, profileName)
        {
            ProfileParameters.Add(new ProfileParameter("H", profileItemParams.Find(x => x.Symbol == "h").Value));
            ProfileParameters.Add(new ProfileParameter("B", profileItemParams.Find(x => x.Symbol == "b").Value));
            ProfileParameters.Add(new ProfileParameter("tw", profileItemParams.Find(x => x.Symbol == "s").Value));
            ProfileParameters.Add(new ProfileParameter("tf", profileItemParams.Find(x => x.Symbol == "t").Value));
            // IPROFILE stores its radius under r1 and I_BEAM under r, and both end up as the same
            // named parameter r. Any other subtype gets no r entry.
            if ((int)profile.ProfileItemSubType == (int)ProfileItemSubTypeEnum.IPROFILE)
            {
                ProfileParameters.Add(new ProfileParameter("r", profileItemParams.Find(x => x.Symbol == "r1").Value));
            }
            else if ((int)profile.ProfileItemSubType == (int)ProfileItemSubTypeEnum.I_BEAM)
            {
                ProfileParameters.Add(new ProfileParameter("r", profileItemParams.Find(x => x.Symbol == "r").Value));
            }
        }


        #endregion
    }
}
