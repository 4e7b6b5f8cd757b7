namespace TeklaApiDLL
{
    using System.Collections.Generic;
    using System.Linq;
    using Tekla.Structures.Catalogs;
    using System.IO;
    using static TeklaApiDLL.Utils;

    internal class ProfileParameter
    {
        private string name;
        private double value;
        private bool isSectionName;

        internal ProfileParameter(string name, double value, bool isSectionName = false)
        {
            this.name = name;
            this.value = value;
            this.isSectionName = isSectionName;
        }

        /// <summary>
        /// Each record is the name written by WriteStr, the value as a double, a constant true,
        /// then the section-name flag.
        /// </summary>
        internal void WriteData(BinaryWriter bw)
        {
            WriteStr(name, bw);
            bw.Write(value);
            bw.Write(true);
            bw.Write(isSectionName);
        }
    }

    internal abstract class ProfileParams
    {
        public List<ProfileParameter> ProfileParameters { get; } = new List<ProfileParameter>();
        protected List<ProfileItemParameter> profileItemParams { get; }

        internal ProfileParams(ProfileItem profile, string profileName)
        {
            // Cast throws InvalidCastException if any element is not a ProfileItemParameter.
            profileItemParams = profile.aProfileItemParameters.Cast<ProfileItemParameter>().ToList();

            ProfileParameters.Add(new ProfileParameter(profileName, 0, true));
        }

        internal void WriteData(BinaryWriter bw)
        {
            foreach (var param in ProfileParameters)
            {
                param.WriteData(bw);
            }
        }
    }

    internal class EmptyProfileParams : ProfileParams
    {
        internal EmptyProfileParams(ProfileItem profile, string profileName) : base(profile, profileName)
        {
        }
    }

    internal class ProfileParamsIParallel : ProfileParams
    {
        /// <summary>
        /// A tapered start profile takes H from h1 and a tapered end profile from h2. A non-tapered
        /// profile takes it from h.
        /// </summary>
        internal ProfileParamsIParallel(ProfileItem profile, string profileName,
            bool tapered, bool isStart) : base(profile, profileName)
        {
            if (tapered)
            {
                if (isStart)
                {
                    // List.Find returns null when no parameter has the symbol, so reading .Value
                    // then throws NullReferenceException; each symbol looked up here must exist in
                    // the catalog item.
                    ProfileParameters.Add(new ProfileParameter("H", profileItemParams.Find(x => x.Symbol == "h1").Value, false));
                }
                else
                {
                    ProfileParameters.Add(new ProfileParameter("H", profileItemParams.Find(x => x.Symbol == "h2").Value, false));
                }
            }
            else
            {
                ProfileParameters.Add(new ProfileParameter("H", profileItemParams.Find(x => x.Symbol == "h").Value, false));
            }

            ProfileParameters.Add(new ProfileParameter("B", profileItemParams.Find(x => x.Symbol == "b").Value, false));
            ProfileParameters.Add(new ProfileParameter("tw", profileItemParams.Find(x => x.Symbol == "s").Value, false));
            ProfileParameters.Add(new ProfileParameter("tf", profileItemParams.Find(x => x.Symbol == "t").Value, false));

            // r1 is preferred; only when it is missing is the symbol r used.
            var radius = profileItemParams.Find(x => x.Symbol == "r1");

            if (radius == null)
            {
                ProfileParameters.Add(new ProfileParameter("r", profileItemParams.Find(x => x.Symbol == "r").Value, false));
            }
            else
            {
                ProfileParameters.Add(new ProfileParameter("r", profileItemParams.Find(x => x.Symbol == "r1").Value, false));
            }
        }
    }
}
