/*
 * Fills the parameter list for an angle: H and B come from h and b for every subtype, then
 * thicknesses and two radii are chosen by subtype. ANGLE carries separate leg thicknesses and
 * radii. LPROFILE has one thickness and no radii, so the same four names are filled with t twice
 * and two zeros.
 */
using Tekla.Structures.Catalogs;

namespace TeklaApiDLL
{
    /// <summary>
    /// This class parses Profile Parameters for Angle profiles
    /// </summary>
    internal class ProfileParamsLAngle : ProfileParams
    {
        #region Constructor

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="profile"></param>
        /// <param name="profileName"></param>
        internal ProfileParamsLAngle(ProfileItem profile, string profileName) : base(profile, profileName)
        {
            ProfileParameters.Add(new ProfileParameter("H", profileItemParams.Find(x => x.Symbol == "h").Value));
            ProfileParameters.Add(new ProfileParameter("B", profileItemParams.Find(x => x.Symbol == "b").Value));
            if ((int)profile.ProfileItemSubType == (int)ProfileItemSubTypeEnum.ANGLE)
            {
                // The pairing crosses over: tw comes from t2 and tf from t1, so the second catalog
                // thickness becomes the web and the first becomes the flange.
                ProfileParameters.Add(new ProfileParameter("tw", profileItemParams.Find(x => x.Symbol == "t2").Value));
                ProfileParameters.Add(new ProfileParameter("tf", profileItemParams.Find(x => x.Symbol == "t1").Value));
                ProfileParameters.Add(new ProfileParameter("r1", profileItemParams.Find(x => x.Symbol == "r1").Value));
                ProfileParameters.Add(new ProfileParameter("r2", profileItemParams.Find(x => x.Symbol == "r2").Value));
            }
            else if ((int)profile.ProfileItemSubType == (int)ProfileItemSubTypeEnum.LPROFILE)
            {
                ProfileParameters.Add(new ProfileParameter("tw", profileItemParams.Find(x => x.Symbol == "t").Value));
                ProfileParameters.Add(new ProfileParameter("tf", profileItemParams.Find(x => x.Symbol == "t").Value));
                // Zero radii give LPROFILE the same parameter names as the ANGLE branch. A subtype
                // matching neither branch gets only H and B.
                ProfileParameters.Add(new ProfileParameter("r1", 0));
                ProfileParameters.Add(new ProfileParameter("r2", 0));
            }
        }


        #endregion
    }
}
