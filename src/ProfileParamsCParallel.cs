/*
 * Builds the parameter list for a C channel by copying catalog values into named entries: H, B and
 * tf come from h, b and t for every subtype, then tw and r are chosen by subtype. CHANNEL and
 * UCHANNEL use the single thickness t for both flange and web and fix r at 0. CPROFILE and
 * UPROFILE take tw from s and r from r1.
 */
using Tekla.Structures.Catalogs;

namespace TeklaApiDLL
{
    /// <summary>
    /// This class parses Profile Parameters for C parallel profiles
    /// </summary>
    internal class ProfileParamsCParallel : ProfileParams
    {
        #region Constructor

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="profile"></param>
        /// <param name="profileName"></param>
        internal ProfileParamsCParallel(ProfileItem profile, string profileName) : base(profile, profileName)
        {
            ProfileParameters.Add(new ProfileParameter("H", profileItemParams.Find(x => x.Symbol == "h").Value));
            ProfileParameters.Add(new ProfileParameter("B", profileItemParams.Find(x => x.Symbol == "b").Value));
            ProfileParameters.Add(new ProfileParameter("tf", profileItemParams.Find(x => x.Symbol == "t").Value));
            // Subtypes are compared as ints. Any subtype outside these four gets only H, B and tf,
            // with no tw or r entry.
            if ((int)profile.ProfileItemSubType == (int)ProfileItemSubTypeEnum.CHANNEL || (int)profile.ProfileItemSubType == (int)ProfileItemSubTypeEnum.UCHANNEL)
            {
                ProfileParameters.Add(new ProfileParameter("tw", profileItemParams.Find(x => x.Symbol == "t").Value));
                ProfileParameters.Add(new ProfileParameter("r", 0));
            }
            else if ((int)profile.ProfileItemSubType == (int)ProfileItemSubTypeEnum.CPROFILE || (int)profile.ProfileItemSubType == (int)ProfileItemSubTypeEnum.UPROFILE)
            {
                ProfileParameters.Add(new ProfileParameter("tw", profileItemParams.Find(x => x.Symbol == "s").Value));
                ProfileParameters.Add(new ProfileParameter("r", profileItemParams.Find(x => x.Symbol == "r1").Value));
            }
        }
        #endregion
    }

}
