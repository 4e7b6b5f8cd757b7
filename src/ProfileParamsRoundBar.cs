using Tekla.Structures.Catalogs;

namespace TeklaApiDLL
{
    /// <summary>
    /// This class parses Profile Parameters for Round Bar profiles
    /// </summary>
    internal class ProfileParamsRoundBar : ProfileParams
    {
        #region Constructor
        
        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="profile"></param>
        /// <param name="profileName"></param>
        internal ProfileParamsRoundBar(ProfileItem profile, string profileName) : base(profile, profileName)
        {
            // A solid round bar needs only its diameter. A missing "d" symbol makes Find return
            // null and Value throw.
            ProfileParameters.Add(new ProfileParameter("D", profileItemParams.Find(x => x.Symbol == "d").Value));
        }

        #endregion
    }

}
