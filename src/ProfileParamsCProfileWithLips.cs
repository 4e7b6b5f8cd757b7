/*
 * Fills the parameter list for a lipped C profile: H from h and tw from t always, B and e by
 * subtype, and r fixed at 0 last. The CLPROFILE2 subtype has two flange widths and two lip
 * lengths, and the smaller of each pair is kept.
 */
using System;
using Tekla.Structures.Catalogs;

namespace TeklaApiDLL
{
    /// <summary>
    /// This class parses Profile Parameters for CL Profile profiles
    /// </summary>
    internal class ProfileParamsCProfileWithLips : ProfileParams
    {
        #region Constructor

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="profile"></param>
        /// <param name="profileName"></param>
        internal ProfileParamsCProfileWithLips(ProfileItem profile, string profileName) : base(profile, profileName)
        {
            ProfileParameters.Add(new ProfileParameter("H", profileItemParams.Find(x => x.Symbol == "h").Value));
            ProfileParameters.Add(new ProfileParameter("tw", profileItemParams.Find(x => x.Symbol == "t").Value));
            if ((int)profile.ProfileItemSubType == (int)ProfileItemSubTypeEnum.CLPROFILE)
            {
                ProfileParameters.Add(new ProfileParameter("B", profileItemParams.Find(x => x.Symbol == "b").Value));
                ProfileParameters.Add(new ProfileParameter("e", profileItemParams.Find(x => x.Symbol == "e").Value));
            }
            else if ((int)profile.ProfileItemSubType == (int)ProfileItemSubTypeEnum.CLPROFILE2)
            {
                // Example: b1 = 60 and b2 = 50 give B = 50, and e1 = 20 and e2 = 15 give e = 15.
                ProfileParameters.Add(new ProfileParameter("B", Math.Min(profileItemParams.Find(x => x.Symbol == "b1").Value, profileItemParams.Find(x => x.Symbol == "b2").Value)));
                ProfileParameters.Add(new ProfileParameter("e", Math.Min(profileItemParams.Find(x => x.Symbol == "e1").Value, profileItemParams.Find(x => x.Symbol == "e2").Value)));
            }
            // This sits outside the subtype branches, so r = 0 is added even for a subtype
            // matching neither branch, which then has no B or e.
            ProfileParameters.Add(new ProfileParameter("r", 0));
        }


        #endregion
    }
}
