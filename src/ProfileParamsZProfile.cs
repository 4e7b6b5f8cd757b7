using Tekla.Structures.Catalogs;

namespace TeklaApiDLL
{
    /// <summary>
    /// This class parses Profile Parameters for Z_Profile profiles
    /// </summary>
    internal class ProfileParamsZProfile : ProfileParams
    {
        #region Constructor

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="profile"></param>
        /// <param name="profileName"></param>
        internal ProfileParamsZProfile(ProfileItem profile, string profileName) : base(profile, profileName)
        {
            // HACK: B is calulated as average of B and T for Z profiles
            var b = (profileItemParams.Find(x => x.Symbol == "b").Value + profileItemParams.Find(x => x.Symbol == "t").Value)/2;
            // B is (b + t) / 2, which is not the catalog width. For example, b = 60 and t = 2
            // gives B = 31. A single thickness t serves both web and flange.
            ProfileParameters.Add(new ProfileParameter("H", profileItemParams.Find(x => x.Symbol == "h").Value));
            ProfileParameters.Add(new ProfileParameter("B", b));
            ProfileParameters.Add(new ProfileParameter("tw", profileItemParams.Find(x => x.Symbol == "t").Value));
            ProfileParameters.Add(new ProfileParameter("tf", profileItemParams.Find(x => x.Symbol == "t").Value));
            ProfileParameters.Add(new ProfileParameter("r", profileItemParams.Find(x => x.Symbol == "r").Value));
        }
        #endregion
    }
}
