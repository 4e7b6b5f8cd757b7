using Tekla.Structures.Catalogs;

namespace TeklaApiDLL
{
    /// <summary>
    /// This class parses Profile Parameters for Rectangular Bar profiles
    /// </summary>
    internal class ProfileParamsRectangularBar : ProfileParams
    {
        #region Constructor

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="profile"></param>
        /// <param name="profileName"></param>
        internal ProfileParamsRectangularBar(ProfileItem profile, string profileName) : base(profile, profileName)
        {
            // A solid rectangle needs only height and width, with no thicknesses or radii.
            ProfileParameters.Add(new ProfileParameter("H", profileItemParams.Find(x => x.Symbol == "h").Value));
            ProfileParameters.Add(new ProfileParameter("B", profileItemParams.Find(x => x.Symbol == "b").Value));
        }
        #endregion
    }
}
