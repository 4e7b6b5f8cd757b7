/*
 * Fills the profile parameter list from the catalog item's parameters, copying each value found by
 * its catalog symbol into a parameter under a new name, for seven parameters in a fixed order.
 */
using Tekla.Structures.Catalogs;

namespace TeklaApiDLL
{
	internal class ProfileParamsHSQA : ProfileParams
	{
		internal ProfileParamsHSQA(ProfileItem profile, string profileName) : base(profile, profileName)
		{
			// Each lookup takes the first catalog parameter whose Symbol matches exactly, so a
			// symbol must match the catalog's spelling and case.
			this.ProfileParameters.Add(new ProfileParameter("H", base.profileItemParams.Find(x => x.Symbol == "h").Value, false));
			this.ProfileParameters.Add(new ProfileParameter("B", base.profileItemParams.Find(x => x.Symbol == "b1").Value, false));
			this.ProfileParameters.Add(new ProfileParameter("tw", base.profileItemParams.Find(x => x.Symbol == "s").Value, false));
			this.ProfileParameters.Add(new ProfileParameter("tf", base.profileItemParams.Find(x => x.Symbol == "t1").Value, false));
			this.ProfileParameters.Add(new ProfileParameter("B1", base.profileItemParams.Find(x => x.Symbol == "b2").Value, false));
			this.ProfileParameters.Add(new ProfileParameter("tf1", base.profileItemParams.Find(x => x.Symbol == "t2").Value, false));
			this.ProfileParameters.Add(new ProfileParameter("c", base.profileItemParams.Find(x => x.Symbol == "c").Value, false));
		}
	}
}
