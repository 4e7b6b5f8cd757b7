/*
 * Builds parameters for a rectangular hollow section in a fixed order: H, then tw from t, then r1
 * and r2 both 0, with B added last. H follows the taper choice: h1 at the start, h2 at the end, or
 * h when the section is not tapered. B depends on the subtype.
 */
using Tekla.Structures.Catalogs;

namespace TeklaApiDLL
{
    /// <summary>
    /// This class parses Profile Parameters for Rectangle HSS profiles
    /// </summary>
    internal class ProfileParamsRectangleHSS : ProfileParams
    {
        #region Constructor

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="profile"></param>
        /// <param name="profileName"></param>
        internal ProfileParamsRectangleHSS(ProfileItem profile, string profileName, bool isTapered, bool isStart) : base(profile, profileName)
        {
            if (isTapered)
            {
                if (isStart)
                {
                    ProfileParameters.Add(new ProfileParameter("H", profileItemParams.Find(x => x.Symbol == "h1").Value));
                }
                else
                {
                    ProfileParameters.Add(new ProfileParameter("H", profileItemParams.Find(x => x.Symbol == "h2").Value));
                }
            }
            else
            {
                ProfileParameters.Add(new ProfileParameter("H", profileItemParams.Find(x => x.Symbol == "h").Value));
            }
            ProfileParameters.Add(new ProfileParameter("tw", profileItemParams.Find(x => x.Symbol == "t").Value));
            ProfileParameters.Add(new ProfileParameter("r1", 0));
            ProfileParameters.Add(new ProfileParameter("r2", 0));
            if ((int)profile.ProfileItemSubType == (int)ProfileItemSubTypeEnum.RECTANGLEHSS)
            {
                // For RECTANGLEHSS, B reads the h symbol. On an untapered profile B then equals H,
                // while on a tapered one B keeps the catalog h and H is h1 or h2.
                ProfileParameters.Add(new ProfileParameter("B", profileItemParams.Find(x => x.Symbol == "h").Value));
            }
            else if ((int)profile.ProfileItemSubType == (int)ProfileItemSubTypeEnum.BOXPROFILE)
            {
                // BOXPROFILE takes B from its own width b. Any other subtype ends with no B entry.
                ProfileParameters.Add(new ProfileParameter("B", profileItemParams.Find(x => x.Symbol == "b").Value));
            }
        }
        #endregion
    }
}
