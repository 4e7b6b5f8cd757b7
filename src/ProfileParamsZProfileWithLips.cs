using System;
using Tekla.Structures.Catalogs;

namespace TeklaApiDLL
{
    /// <summary>
    /// This class parses Profile Parameters for ZL Profile profiles
    /// </summary>
    internal class ProfileParamsZProfileWithLips : ProfileParams
    {
        #region Constructor

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="profile"></param>
        /// <param name="profileName"></param>
        internal ProfileParamsZProfileWithLips(ProfileItem profile, string profileName) : base(profile, profileName)
        {
            ProfileParameters.Add(new ProfileParameter("H", profileItemParams.Find(x => x.Symbol == "h").Value));
            // ZLPROFILE uses B = (b + t) / 2. For example, b = 70 and t = 2 gives 36.
            if ((int)profile.ProfileItemSubType == (int)ProfileItemSubTypeEnum.ZLPROFILE)
            {
                // HACK: B is calulated as average of B and T for Z profiles
                var b = (profileItemParams.Find(x => x.Symbol == "b").Value + profileItemParams.Find(x => x.Symbol == "t").Value) / 2;
                ProfileParameters.Add(new ProfileParameter("B", b));
                ProfileParameters.Add(new ProfileParameter("tw", profileItemParams.Find(x => x.Symbol == "t").Value));
                ProfileParameters.Add(new ProfileParameter("tf", profileItemParams.Find(x => x.Symbol == "t").Value));
                ProfileParameters.Add(new ProfileParameter("e", profileItemParams.Find(x => x.Symbol == "e").Value));
            }
            else if ((int)profile.ProfileItemSubType == (int)ProfileItemSubTypeEnum.ZLPROFILE2)
            {
                // HACK: B is calulated as average of the smaller of B1 and B2, and T for Z profiles
                var b = (Math.Min(profileItemParams.Find(x => x.Symbol == "b1").Value, profileItemParams.Find(x => x.Symbol == "b2").Value) + profileItemParams.Find(x => x.Symbol == "t").Value) / 2;
                ProfileParameters.Add(new ProfileParameter("B", b));
                ProfileParameters.Add(new ProfileParameter("tw", profileItemParams.Find(x => x.Symbol == "t").Value));
                ProfileParameters.Add(new ProfileParameter("tf", profileItemParams.Find(x => x.Symbol == "t").Value));
                ProfileParameters.Add(new ProfileParameter("e", Math.Min(profileItemParams.Find(x => x.Symbol == "e1").Value, profileItemParams.Find(x => x.Symbol == "e2").Value)));
            }
            // The radius is always zero, whatever the subtype.
            ProfileParameters.Add(new ProfileParameter("r", 0));
        }


        #endregion
    }
}
