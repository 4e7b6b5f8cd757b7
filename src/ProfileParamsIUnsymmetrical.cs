using Tekla.Structures.Catalogs;

namespace TeklaApiDLL
{
    /// <summary>
    /// This class parses Profile Parameters for Unsymmetrical I profiles
    /// </summary>
    internal class ProfileParamsIUnsymmetrical : ProfileParams
    {
        #region Constructor

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="profile"></param>
        /// <param name="profileName"></param>
        internal ProfileParamsIUnsymmetrical(ProfileItem profile, string profileName, bool tapered, bool isStart) : base(profile, profileName)
        {
            if (tapered)
            {
                if (isStart)
                {
                    // Both tapered heights are built with a third argument of false, which the
                    // constant-height entry and the other parameters do not pass.
                    ProfileParameters.Add(new ProfileParameter("H", profileItemParams.Find(x => x.Symbol == "h1").Value, false));
                }
                else
                {
                    ProfileParameters.Add(new ProfileParameter("H", profileItemParams.Find(x => x.Symbol == "h2").Value, false));
                }
            }
            else
            {
                ProfileParameters.Add(new ProfileParameter("H", profileItemParams.Find(x => x.Symbol == "h").Value));
            }
            ProfileParameters.Add(new ProfileParameter("B1", profileItemParams.Find(x => x.Symbol == "b1").Value));
            ProfileParameters.Add(new ProfileParameter("B2", profileItemParams.Find(x => x.Symbol == "b2").Value));
            ProfileParameters.Add(new ProfileParameter("tw", profileItemParams.Find(x => x.Symbol == "s").Value));
            ProfileParameters.Add(new ProfileParameter("tf1", profileItemParams.Find(x => x.Symbol == "t1").Value));
            ProfileParameters.Add(new ProfileParameter("tf2", profileItemParams.Find(x => x.Symbol == "t2").Value));
        }

        #endregion
    }
}
