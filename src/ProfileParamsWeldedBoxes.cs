/*
 * Builds parameters for a welded box: H from h for every subtype, then width, web and flange
 * thickness, an inner width B1 and a zero radius r, chosen by subtype. WELDEDBOX reads the single
 * values b and t. WELDEDBOX2 has paired widths and flange thicknesses and keeps the smaller of
 * each pair. In both branches B1 is derived from the width minus twice the sum of c and s.
 */
using System;
using Tekla.Structures.Catalogs;

namespace TeklaApiDLL
{
    /// <summary>
    /// This class parses Profile Parameters for welded box profiles
    /// </summary>
    internal class ProfileParamsWeldedBoxes : ProfileParams
    {
        #region Constructor

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="profile"></param>
        /// <param name="profileName"></param>
        internal ProfileParamsWeldedBoxes(ProfileItem profile, string profileName) : base(profile, profileName)
        {
            ProfileParameters.Add(new ProfileParameter("H", profileItemParams.Find(x => x.Symbol == "h").Value));
            if ((int)profile.ProfileItemSubType == (int)ProfileItemSubTypeEnum.WELDEDBOX)
            {
                var b = profileItemParams.Find(x => x.Symbol == "b").Value;
                var c = profileItemParams.Find(x => x.Symbol == "c").Value;
                var s = profileItemParams.Find(x => x.Symbol == "s").Value;
                ProfileParameters.Add(new ProfileParameter("B", b));
                ProfileParameters.Add(new ProfileParameter("tw", s));
                ProfileParameters.Add(new ProfileParameter("tf", profileItemParams.Find(x => x.Symbol == "t").Value));
                // Example: b = 300, c = 20 and s = 10 give B1 = 300 - 2 * 30 = 240. No lower bound
                // is applied, so b = 100, c = 40 and s = 20 yield B1 = -20.
                ProfileParameters.Add(new ProfileParameter("B1", b - 2 * (c + s)));
                ProfileParameters.Add(new ProfileParameter("r", 0));
            }
            else if ((int)profile.ProfileItemSubType == (int)ProfileItemSubTypeEnum.WELDEDBOX2)
            {
                // b is the smaller width, and B below recomputes the same minimum, so both use the
                // same width. With b1 = 300, b2 = 250, c = 20 and s = 10, B = 250 and B1 = 250 -
                // 60 = 190.
                var b = Math.Min(profileItemParams.Find(x => x.Symbol == "b1").Value, profileItemParams.Find(x => x.Symbol == "b2").Value);
                var c = profileItemParams.Find(x => x.Symbol == "c").Value;
                var s = profileItemParams.Find(x => x.Symbol == "s").Value;
                ProfileParameters.Add(new ProfileParameter("B", Math.Min(profileItemParams.Find(x => x.Symbol == "b1").Value, profileItemParams.Find(x => x.Symbol == "b2").Value)));
                ProfileParameters.Add(new ProfileParameter("tw", profileItemParams.Find(x => x.Symbol == "s").Value));
                // The thinner of the two flange plates is kept, so t1 = 12 and t2 = 15 give tf =
                // 12.
                ProfileParameters.Add(new ProfileParameter("tf", Math.Min(profileItemParams.Find(x => x.Symbol == "t1").Value, profileItemParams.Find(x => x.Symbol == "t2").Value)));
                ProfileParameters.Add(new ProfileParameter("B1", b - 2 * (c + s)));
                ProfileParameters.Add(new ProfileParameter("r", 0));
            }
        }
        #endregion
    }
}
