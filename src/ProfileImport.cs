/*
 * Reads one cross-section record from a binary stream into dimension fields, picks a catalog name
 * for it, and turns its ProfileType into a Tekla ProfileItem type, a subtype and named parameters
 * that WriteDataToLisFile prints as a profile block. Two constructors build derived profiles. One
 * copies dimensions from a compound profile into a numbered part, moving ey or ez and setting
 * extraRotation. The other joins a start profile and an end profile into a tapered one. ReadData
 * and both constructors set the dimension fields, ProfileType and the tapered flag before they
 * call FillGeneralData, which reads all of them.
 */
namespace TeklaApiDLL
{
    using System;
    using System.Collections.Generic;
    using static TeklaApiDLL.Utils;

    internal class ProfileImport
    {
        #region Fields

        private double rb;
        private double rh;
        private double rv;
        private double rt;
        private double rr1;
        private double rr2;
        private double rb2;
        private double rt2;
        private double rC_b1;
        private double rC_b2;
        private double rh2;
        private double ra;
        private double ra1;
        private byte gyartas;
        /// <summary>
        /// Set by ReadData; the split constructor copies hy, hz, ey and ez, then may move ey or ez
        /// for the part it builds.
        /// </summary>
        public double hy;
        public double hz;
        public double ey;
        public double ez;
        public ProfileType ProfileType;
        private CustomPolygon[] polygons;
        private bool tapered;

        #endregion Fields

        #region Properties

        public string Name { get; set; } = "";

        public Tekla.Structures.Catalogs.ProfileItem.ProfileItemSubTypeEnum ProfileItemSubType { get; set; }
        public Tekla.Structures.Catalogs.ProfileItem.ProfileItemTypeEnum ProfileItemType { get; set; } = Tekla.Structures.Catalogs.ProfileItem.ProfileItemTypeEnum.None;
        /// <summary>
        /// Filled by FillGeneralData and printed by WriteDataToLisFile. Dictionary.Add throws on a
        /// key that is already present, so an instance can be filled only once; calling ReadData a
        /// second time on the same object would throw.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, double> Parameters { get; set; } = new Dictionary<string, double>();

        public System.Collections.Generic.List<int> partProfileIndexes = new List<int>();

        public string TeklaProfileString { get; set; } = "";
        /// <summary>
        /// Set in ReadData from AxisCrossSectionToTeklaProfile and copied into split parts; in
        /// ReadData it chooses whether Name is looked up in the catalog or kept as read.
        /// </summary>
        public bool Teklasithato { get; private set; }

        public bool IsParametric { get; set; }

        /// <summary>
        /// The split constructor sets this to 90 or 180 for some parts; every other path leaves it
        /// at 0.
        /// </summary>
        public double extraRotation { get; set; } = 0.0;

        #endregion Properties

        #region Constructors

        internal ProfileImport() { }

        /// <summary>
        /// Builds part `number` of a compound profile, so an old profile named "A" with number 2
        /// gives "A_PART2". Placement is copied, then dimensions are taken according to the old
        /// profile's type. If the old type has no case here, or the type/number pair matches no
        /// branch, the dimension fields stay 0, and any parameters FillGeneralData adds from them
        /// are 0.
        /// </summary>
        internal ProfileImport(ProfileImport oldProfile, ProfileType newProfileType, int number = 1)
        {
            // This must be set before FillGeneralData runs at the end, because that method
            // switches on the new type and not the old one.
            ProfileType = newProfileType;
            this.gyartas = oldProfile.gyartas;
            Teklasithato = oldProfile.Teklasithato;
            Name = oldProfile.Name + "_PART" + number.ToString();

            ey = oldProfile.ey;
            ez = oldProfile.ez;
            hy = oldProfile.hy;
            hz = oldProfile.hz;

            switch (oldProfile.ProfileType)
            {
                case ProfileType.KiekeltI:
                    {
                        if (newProfileType == ProfileType.I)
                        {
                            rh = oldProfile.rh;
                            rb = oldProfile.rb;
                            rr1 = oldProfile.rr1;
                            rv = oldProfile.rv;
                            rt = oldProfile.rt;
                        }
                        else if (newProfileType == ProfileType.Teglalap)
                        {
                            // The rectangle part takes the old rb as its height and the old rt as
                            // its width, and extraRotation 90 turns it.
                            rh = oldProfile.rb;
                            rb = oldProfile.rt;
                            // Moves the part along z. With hz = 400 and rC_b1 = 50, ez grows by
                            // 400 / 2 - 50 = 150.
                            ez += oldProfile.hz / 2 - oldProfile.rC_b1;
                            extraRotation = 90;
                        }
                        break;
                    }
                case ProfileType.KiekeltI2:
                    {
                        break;
                    }
                case ProfileType.I2X:
                    {
                        if (newProfileType == ProfileType.I && number == 1)
                        {
                            rh = oldProfile.rh;
                            rb = oldProfile.rb;
                            rr1 = oldProfile.rr1;
                            rv = oldProfile.rv;
                            rt = oldProfile.rt;
                        }
                        else if (newProfileType == ProfileType.I && number == 2)
                        {
                            rh = oldProfile.rh;
                            rb = oldProfile.rb;
                            rr1 = oldProfile.rr1;
                            rv = oldProfile.rv;
                            rt = oldProfile.rt;
                            extraRotation = 90;
                        }
                        break;
                    }
                case ProfileType.I2:
                    {
                        // Both halves share the old dimensions and differ only in the sign of the
                        // y shift below.
                        rh = oldProfile.rh;
                        rb = oldProfile.rb;
                        rr1 = oldProfile.rr1;
                        rv = oldProfile.rv;
                        rt = oldProfile.rt;

                        if (newProfileType == ProfileType.I && number == 1)
                        {
                            // With rb = 200 and ra = 20, part 1 moves +110 in y and part 2 (below)
                            // moves -110, so their centres end up rb + ra = 220 apart.
                            ey += oldProfile.rb / 2 + oldProfile.ra / 2;
                        }
                        else if (newProfileType == ProfileType.I && number == 2)
                        {
                            ey -= oldProfile.rb / 2 + oldProfile.ra / 2;
                        }
                        break;
                    }
                case ProfileType.Kereszt:
                    {
                        // Part 1 uses the old rh and rv as height and width. Part 2 uses rb and rt
                        // and is turned by 90.
                        if (newProfileType == ProfileType.Teglalap && number == 1)
                        {
                            rh = oldProfile.rh;
                            rb = oldProfile.rv;
                        }
                        else if (newProfileType == ProfileType.Teglalap && number == 2)
                        {
                            rh = oldProfile.rb;
                            rb = oldProfile.rt;
                            extraRotation = 90;
                        }
                        break;
                    }
                case ProfileType.SFB:
                    {
                        if (newProfileType == ProfileType.I)
                        {
                            rh = oldProfile.rh;
                            rb = oldProfile.rb;
                            rr1 = oldProfile.rr1;
                            rv = oldProfile.rv;
                            rt = oldProfile.rt;
                        }
                        else if (newProfileType == ProfileType.Teglalap)
                        {
                            rh = oldProfile.rC_b1;
                            rb = oldProfile.rb2;
                            // Raises the rectangle by half the old rh plus half the old rt. For
                            // example, rh = 300 and rt = 20 give ez += 160.
                            ez += (oldProfile.rh / 2 + oldProfile.rt / 2);
                        }
                        break;
                    }
                case ProfileType.U2_Opened:
                    {
                        rh = oldProfile.rh;
                        rb = oldProfile.rb;
                        rr1 = oldProfile.rr1;
                        rv = oldProfile.rv;
                        rt = oldProfile.rt;

                        // Same y shifts as the I2 case. Here part 1 is turned by 180, while
                        // U2_Closed below turns part 2 instead.
                        if (newProfileType == ProfileType.U && number == 1)
                        {
                            ey += oldProfile.rb / 2 + oldProfile.ra / 2;
                            extraRotation = 180;
                        }
                        else if (newProfileType == ProfileType.U && number == 2)
                        {
                            ey -= oldProfile.rb / 2 + oldProfile.ra / 2;
                        }
                        break;
                    }
                case ProfileType.U2_Closed:
                    {
                        rh = oldProfile.rh;
                        rb = oldProfile.rb;
                        rr1 = oldProfile.rr1;
                        rv = oldProfile.rv;
                        rt = oldProfile.rt;

                        if (newProfileType == ProfileType.U && number == 1)
                        {
                            ey += oldProfile.rb / 2 + oldProfile.ra / 2;
                        }
                        else if (newProfileType == ProfileType.U && number == 2)
                        {
                            ey -= oldProfile.rb / 2 + oldProfile.ra / 2;
                            extraRotation = 180;
                        }
                        break;
                    }
                // L2 and L4 parts copy the dimensions with no shift or rotation, so every part
                // keeps the old profile's placement.
                case ProfileType.L2:
                    {
                        rh = oldProfile.rh;
                        rb = oldProfile.rb;
                        rr1 = oldProfile.rr1;
                        rv = oldProfile.rv;
                        rt = oldProfile.rt;
                        break;
                    }
                case ProfileType.L4:
                    {
                        rh = oldProfile.rh;
                        rb = oldProfile.rb;
                        rr1 = oldProfile.rr1;
                        rv = oldProfile.rv;
                        rt = oldProfile.rt;
                        break;
                    }
            }

            FillGeneralData();
            FillAnalysisData();
        }

        /// <summary>
        /// Joins two profiles into one tapered profile. Start sizes are copied whole, and only the
        /// end height, plus the end width for plate-like types, comes from endProfile. ProfileType
        /// and the name come from the start profile.
        /// </summary>
        internal ProfileImport(ProfileImport startProfile, ProfileImport endProfile)
        {
            // Within this class only this constructor sets IsParametric, and only for a rectangle
            // start; this is the case ToParametricString formats.
            if (startProfile.ProfileItemType == Tekla.Structures.Catalogs.ProfileItem.ProfileItemTypeEnum.RectangleProfileItemType)
            {
                IsParametric = true;
            }

            rb = startProfile.rb;
            rh = startProfile.rh;
            rv = startProfile.rv;
            rt = startProfile.rt;
            rr1 = startProfile.rr1;
            rr2 = startProfile.rr2;
            rt2 = startProfile.rt2;
            rC_b1 = startProfile.rC_b1;
            rC_b2 = startProfile.rC_b2;
            ra = startProfile.ra;
            rb2 = startProfile.rb2;

            // The end height is always taken from endProfile.rh and is written as HEIGHT_2 for the
            // tapered I, IFB, NemSzimmI and Zart cases.
            rh2 = endProfile.rh;
            // The check uses the start's ProfileItemType, which the start's own FillGeneralData
            // already set. For any other type, rb2 keeps the start's value, which IFB and
            // NemSzimmI use as the second flange width.
            if (startProfile.ProfileItemType == Tekla.Structures.Catalogs.ProfileItem.ProfileItemTypeEnum.PlateProfileItemType ||
                startProfile.ProfileItemType == Tekla.Structures.Catalogs.ProfileItem.ProfileItemTypeEnum.RoundPlateProfileItemType ||
                startProfile.ProfileItemType == Tekla.Structures.Catalogs.ProfileItem.ProfileItemTypeEnum.RectangleProfileItemType)
            {
                rb2 = endProfile.rb;
            }

            Name = CreateTaperedProfileName(startProfile, endProfile);

            this.ProfileType = startProfile.ProfileType;
            tapered = true;

            FillGeneralData();
            FillAnalysisData();
        }

        #endregion Constructors

        /// <summary>
        /// Reads one record in a fixed field order. Every br.Read call advances the stream,
        /// including those whose result is dropped, so removing or reordering any of them shifts
        /// every later field. The length values pass through ConvertMToMm before being stored.
        /// </summary>
        internal void ReadData(System.IO.BinaryReader br)
        {
            string originalName = ReadStr(br);

            originalName = originalName.ToUpper();

            // AxisCrossSectionToTeklaProfile decides the flag and also returns two alternative
            // spellings of the name through hotString and coldString.
            Teklasithato = AxisCrossSectionToTeklaProfile(originalName, out string hotString, out string coldString);


            if (Teklasithato)
            {
                var exactProfile = GetProfile(originalName);
                var hotProfile = GetProfile(hotString);
                var coldProfile = GetProfile(coldString);
                var unspacedProfile = GetProfile(ReplaceWhitespace(originalName, ""));

                // The first candidate the catalog knows wins: the exact name, then hotString, then
                // coldString, then the name with its whitespace removed. If none is found,
                // hotString is used anyway.
                if (!IsProfileEmpty(exactProfile))
                {
                    Name = originalName;
                }
                else if (!IsProfileEmpty(hotProfile))
                {
                    Name = hotString;
                }
                else if (!IsProfileEmpty(coldProfile))
                {
                    Name = coldString;
                }
                else if (!IsProfileEmpty(unspacedProfile))
                {
                    Name = ReplaceWhitespace(originalName, "");
                }
                else
                {
                    Name = hotString;
                }
            }
            else
            {
                Name = originalName;
            }

            // The type is read as an Int32. A value outside the ProfileType enum leaves
            // ProfileType as it was, but the stream has still moved past it.
            var profileType = br.ReadInt32();
            if (Enum.IsDefined(typeof(ProfileType), profileType))
                ProfileType = (ProfileType)profileType;

            gyartas = br.ReadByte();
            hy = ConvertMToMm(br.ReadDouble());
            hz = ConvertMToMm(br.ReadDouble());

            rb = ConvertMToMm(br.ReadDouble());
            rh = ConvertMToMm(br.ReadDouble());
            rv = ConvertMToMm(br.ReadDouble());
            rt = ConvertMToMm(br.ReadDouble());

            // Skipped values are still read so that the stream stays aligned with the fields after
            // them.
            br.ReadDouble();
            ey = ConvertMToMm(br.ReadDouble());
            ez = ConvertMToMm(br.ReadDouble());
            br.ReadDouble();
            br.ReadDouble();
            br.ReadDouble();
            br.ReadDouble();
            br.ReadDouble();
            br.ReadDouble();
            br.ReadDouble();
            br.ReadDouble();
            br.ReadDouble();
            rr1 = ConvertMToMm(br.ReadDouble());
            rr2 = ConvertMToMm(br.ReadDouble());
            br.ReadDouble();

            rb2 = ConvertMToMm(br.ReadDouble());

            br.ReadDouble();
            br.ReadDouble();
            rt2 = ConvertMToMm(br.ReadDouble());
            ra = ConvertMToMm(br.ReadDouble());
            br.ReadBoolean();
            ra1 = br.ReadDouble();
            br.ReadDouble();
            br.ReadInt32();
            br.ReadDouble();
            br.ReadDouble();
            br.ReadDouble();
            br.ReadDouble();
            rC_b1 = ConvertMToMm(br.ReadDouble());
            rC_b2 = ConvertMToMm(br.ReadDouble());


            // ReadSection starts reading right after rC_b2, so it depends on the fixed fields
            // above being read in full.
            polygons = ReadSection(br);

            // For Doboz and Teglalap profiles whose name is found in the catalog and passes
            // IsParametricProfile, a name of two digit runs joined by an uppercase 'X' is
            // reversed, and rh and rb are swapped to match.
            if (ProfileType == ProfileType.Doboz || ProfileType == ProfileType.Teglalap)
            {
                var tekProfile = GetProfile(Name);

                if (!IsProfileEmpty(tekProfile) && IsParametricProfile(Name))
                {
                    // For example, "200X100" splits into "200" and "100" and becomes "100X200",
                    // with the old rb now in rh.
                    var nevSplit = Name.Split('X');

                    if (nevSplit.Length == 2)
                    {
                        // An empty part passes this check, because TrueForAll returns true on an
                        // empty list; "X100" therefore becomes "100X".
                        if (new System.Collections.Generic.List<char>(nevSplit[0].ToCharArray()).
                            TrueForAll(x => { return char.IsNumber(x); }))
                        {
                            if (new System.Collections.Generic.List<char>(nevSplit[1].ToCharArray()).
                            TrueForAll(x => { return char.IsNumber(x); }))
                            {
                                Name = nevSplit[1] + "X" + nevSplit[0];
                                var tmp = rh;
                                rh = rb;
                                rb = tmp;
                            }
                        }
                    }
                }
            }

            // Placed after the swap, so the parameters use the final rh and rb.
            FillGeneralData();
            FillAnalysisData();
        }

        /// <summary>
        /// Lists the item types the two-profile constructor is meant to join. It reads
        /// ProfileItemType, so its answer has meaning only after FillGeneralData has run.
        /// RectangleProfileItemType has no tapered branch in FillGeneralData; its end sizes are
        /// used by ToParametricString instead.
        /// </summary>
        internal bool CanBeTapered()
        {
            return
                ProfileItemType == Tekla.Structures.Catalogs.ProfileItem.ProfileItemTypeEnum.ISectionProfileItemType ||
                ProfileItemType == Tekla.Structures.Catalogs.ProfileItem.ProfileItemTypeEnum.PlateProfileItemType ||
                ProfileItemType == Tekla.Structures.Catalogs.ProfileItem.ProfileItemTypeEnum.RoundPlateProfileItemType ||
                ProfileItemType == Tekla.Structures.Catalogs.ProfileItem.ProfileItemTypeEnum.RectangleProfileItemType;
        }

        /// <summary>
        /// Turns ProfileType, and the tapered flag where it matters, into a catalog type, a subtype
        /// and a set of parameter entries. A ProfileType with no case here leaves ProfileItemType
        /// as it was (None for a new instance) and adds nothing to Parameters.
        /// </summary>
        private void FillGeneralData()
        {
            switch (ProfileType)
            {
                case ProfileType.Kor:
                    {
                        ProfileItemType = Tekla.Structures.Catalogs.ProfileItem.ProfileItemTypeEnum.BarProfileItemType;
                        ProfileItemSubType = Tekla.Structures.Catalogs.ProfileItem.ProfileItemSubTypeEnum.CircularProfileItemSubType;
                        Parameters.Add("DIAMETER", this.rb);
                        break;
                    }
                case ProfileType.Teglalap:
                    {
                        ProfileItemType = Tekla.Structures.Catalogs.ProfileItem.ProfileItemTypeEnum.RectangleProfileItemType;
                        ProfileItemSubType = Tekla.Structures.Catalogs.ProfileItem.ProfileItemSubTypeEnum.RectangularProfileItemSubType;
                        Parameters.Add("HEIGHT", this.rh);
                        Parameters.Add("WIDTH", this.rb);
                        break;
                    }
                case ProfileType.Zart:
                    {
                        ProfileItemType = Tekla.Structures.Catalogs.ProfileItem.ProfileItemTypeEnum.PlateProfileItemType;
                        // A tapered Zart has two heights and two widths. The non-tapered form has
                        // single HEIGHT and WIDTH entries. Both forms add thickness from rt and
                        // radius from rr1.
                        if (this.tapered)
                        {
                            ProfileItemSubType = Tekla.Structures.Catalogs.ProfileItem.ProfileItemSubTypeEnum.TaperedRectangularProfileItemSubType;
                            Parameters.Add("HEIGHT_1", this.rh);
                            Parameters.Add("HEIGHT_2", this.rh2);
                            Parameters.Add("WIDTH_1", this.rb);
                            Parameters.Add("WIDTH_2", this.rb2);
                        }
                        else
                        {
                            ProfileItemSubType = Tekla.Structures.Catalogs.ProfileItem.ProfileItemSubTypeEnum.RectangularHollowProfileItemSubType;
                            Parameters.Add("HEIGHT", this.rh);
                            Parameters.Add("WIDTH", this.rb);
                        }
                        Parameters.Add("PLATE_THICKNESS", this.rt);
                        Parameters.Add("ROUNDING_RADIUS", this.rr1);
                        break;
                    }
                case ProfileType.Gyuru:
                    {
                        ProfileItemType = Tekla.Structures.Catalogs.ProfileItem.ProfileItemTypeEnum.RoundPlateProfileItemType;
                        // Both branches give the same subtype and differ only in having one
                        // diameter or two.
                        if (this.tapered)
                        {
                            ProfileItemSubType = Tekla.Structures.Catalogs.ProfileItem.ProfileItemSubTypeEnum.RoundPlateProfileItemSubType;
                            Parameters.Add("DIAMETER_1", this.rb);
                            Parameters.Add("DIAMETER_2", this.rb2);
                        }
                        else
                        {
                            ProfileItemSubType = Tekla.Structures.Catalogs.ProfileItem.ProfileItemSubTypeEnum.RoundPlateProfileItemSubType;
                            Parameters.Add("DIAMETER", this.rb);
                        }
                        // Gyuru takes its plate thickness from rv, while Zart takes it from rt.
                        Parameters.Add("PLATE_THICKNESS", this.rv);
                        break;
                    }
                case ProfileType.L:
                    {
                        ProfileItemType = Tekla.Structures.Catalogs.ProfileItem.ProfileItemTypeEnum.LaminatedSectionProfileItemType;
                        ProfileItemSubType = Tekla.Structures.Catalogs.ProfileItem.ProfileItemSubTypeEnum.LProfileItemSubType;
                        Parameters.Add("HEIGHT", this.rh);
                        Parameters.Add("WIDTH", this.rb);
                        Parameters.Add("FLANGE_THICKNESS_1", this.rv);
                        Parameters.Add("FLANGE_THICKNESS_2", this.rt);
                        Parameters.Add("ROUNDING_RADIUS_1", this.rr1);
                        // The second radius and, for I, U and T, the flange slope are fixed at 0
                        // instead of taken from the record.
                        Parameters.Add("ROUNDING_RADIUS_2", 0);
                        break;
                    }
                case ProfileType.I:
                    {
                        ProfileItemType = Tekla.Structures.Catalogs.ProfileItem.ProfileItemTypeEnum.ISectionProfileItemType;
                        if (this.tapered)
                        {
                            ProfileItemSubType = Tekla.Structures.Catalogs.ProfileItem.ProfileItemSubTypeEnum.TaperedIProfileItemSubType;
                            Parameters.Add("HEIGHT_1", this.rh);
                            Parameters.Add("HEIGHT_2", this.rh2);
                        }
                        else
                        {

                            if (this.gyartas == 1)
                            {
                                ProfileItemSubType = Tekla.Structures.Catalogs.ProfileItem.ProfileItemSubTypeEnum.WeldedIProfileItemSubType;
                            }
                            else
                            {
                                ProfileItemSubType = Tekla.Structures.Catalogs.ProfileItem.ProfileItemSubTypeEnum.RolledIProfileItemSubType;
                            }
                            Parameters.Add("HEIGHT", this.rh);
                            Parameters.Add("ROUNDING_RADIUS_1", this.rr1);
                            Parameters.Add("ROUNDING_RADIUS_2", 0);
                            Parameters.Add("FLANGE_SLOPE_RATIO", 0);
                        }
                        Parameters.Add("WIDTH", this.rb);
                        Parameters.Add("WEB_THICKNESS", this.rv);
                        Parameters.Add("FLANGE_THICKNESS", this.rt);
                        break;
                    }
                case ProfileType.U:
                    {
                        ProfileItemType = Tekla.Structures.Catalogs.ProfileItem.ProfileItemTypeEnum.UProfileItemType;
                        ProfileItemSubType = Tekla.Structures.Catalogs.ProfileItem.ProfileItemSubTypeEnum.UProfileItemSubType;
                        Parameters.Add("HEIGHT", rh);
                        Parameters.Add("WIDTH", rb);
                        Parameters.Add("WEB_THICKNESS", rv);
                        Parameters.Add("FLANGE_THICKNESS", rt);
                        Parameters.Add("ROUNDING_RADIUS_1", rr1);
                        Parameters.Add("ROUNDING_RADIUS_2", 0);
                        Parameters.Add("FLANGE_SLOPE_RATIO", 0);
                        break;
                    }
                case ProfileType.T:
                    {
                        ProfileItemType = Tekla.Structures.Catalogs.ProfileItem.ProfileItemTypeEnum.TProfileItemType;
                        ProfileItemSubType = Tekla.Structures.Catalogs.ProfileItem.ProfileItemSubTypeEnum.TProfileItemSubType;
                        Parameters.Add("HEIGHT", rh);
                        Parameters.Add("WIDTH", rb);
                        Parameters.Add("WEB_THICKNESS", rv);
                        Parameters.Add("FLANGE_THICKNESS", rt);
                        Parameters.Add("ROUNDING_RADIUS_1", rr1);
                        Parameters.Add("ROUNDING_RADIUS_2", 0);
                        Parameters.Add("FLANGE_SLOPE_RATIO", 0);
                        break;
                    }
                case ProfileType.C:
                    {
                        ProfileItemType = Tekla.Structures.Catalogs.ProfileItem.ProfileItemTypeEnum.CSectionProfileItemType;
                        ProfileItemSubType = Tekla.Structures.Catalogs.ProfileItem.ProfileItemSubTypeEnum.CProfileItemSubType;
                        Parameters.Add("HEIGHT", rh);
                        Parameters.Add("WIDTH", rb);
                        Parameters.Add("PLATE_THICKNESS", rv);
                        Parameters.Add("EDGE_FOLD", rb2);
                        break;
                    }
                case ProfileType.Z:
                    {
                        ProfileItemType = Tekla.Structures.Catalogs.ProfileItem.ProfileItemTypeEnum.ZSectionProfileItemType;
                        ProfileItemSubType = Tekla.Structures.Catalogs.ProfileItem.ProfileItemSubTypeEnum.ZProfileItemSubType;
                        Parameters.Add("HEIGHT", rh);
                        Parameters.Add("WIDTH", rb);
                        Parameters.Add("PLATE_THICKNESS", rv);
                        Parameters.Add("ROUNDING_RADIUS",  rr1);
                        break;
                    }
                case ProfileType.IFB:
                    {
                        ProfileItemType = Tekla.Structures.Catalogs.ProfileItem.ProfileItemTypeEnum.ISectionProfileItemType;
                        if (this.tapered)
                        {
                            ProfileItemSubType = Tekla.Structures.Catalogs.ProfileItem.ProfileItemSubTypeEnum.TaperedUprightWeldedIProfileItemSubType;
                            Parameters.Add("HEIGHT_1", this.rh);
                            Parameters.Add("HEIGHT_2", this.rh2);

                        }
                        else
                        {
                            ProfileItemSubType = Tekla.Structures.Catalogs.ProfileItem.ProfileItemSubTypeEnum.UprightWeldedIProfileItemSubType;
                            Parameters.Add("HEIGHT", this.rh);
                        }

                        Parameters.Add("WEB_THICKNESS", this.rv);
                        Parameters.Add("FLANGE_THICKNESS_1", this.rt);
                        Parameters.Add("FLANGE_WIDTH_1", this.rb);
                        // IFB takes its second flange thickness from rC_b1, while NemSzimmI below
                        // takes it from rt2.
                        Parameters.Add("FLANGE_THICKNESS_2", this.rC_b1);
                        Parameters.Add("FLANGE_WIDTH_2", this.rb2);

                        Parameters.Add("ROUNDING_RADIUS", this.rr1);
                        break;
                    }
                case ProfileType.NemSzimmI:
                    {
                        ProfileItemType = Tekla.Structures.Catalogs.ProfileItem.ProfileItemTypeEnum.ISectionProfileItemType;
                        if (this.tapered)
                        {
                            ProfileItemSubType = Tekla.Structures.Catalogs.ProfileItem.ProfileItemSubTypeEnum.TaperedUprightWeldedIProfileItemSubType;
                            Parameters.Add("HEIGHT_1", this.rh);
                            Parameters.Add("HEIGHT_2", this.rh2);
                        }
                        else
                        {
                            ProfileItemSubType = Tekla.Structures.Catalogs.ProfileItem.ProfileItemSubTypeEnum.UprightWeldedIProfileItemSubType;
                            Parameters.Add("HEIGHT", this.rh);
                        }

                        Parameters.Add("WEB_THICKNESS", this.rv);
                        Parameters.Add("FLANGE_THICKNESS_1", this.rt);
                        Parameters.Add("FLANGE_WIDTH_1", this.rb);
                        Parameters.Add("FLANGE_THICKNESS_2", this.rt2);
                        Parameters.Add("FLANGE_WIDTH_2", this.rb2);

                        Parameters.Add("ROUNDING_RADIUS", 0);
                        break;
                    }
                case ProfileType.Doboz:
                    {
                        ProfileItemType = Tekla.Structures.Catalogs.ProfileItem.ProfileItemTypeEnum.RectangularBoxProfileItemType;
                        ProfileItemSubType = Tekla.Structures.Catalogs.ProfileItem.ProfileItemSubTypeEnum.RectangularClosedBoxProfileItemSubType;
                        Parameters.Add("HEIGHT", this.rh);
                        Parameters.Add("WIDTH", this.rb);
                        Parameters.Add("WEB_THICKNESS", this.rv);
                        Parameters.Add("FLANGE_THICKNESS", this.rt);
                        // Half of what is left of rb once rb2 and both rv are taken off. For
                        // example, rb = 300, rb2 = 200 and rv = 10 give (300 - 200 - 20) / 2 = 40.
                        Parameters.Add("CANTILEVER", (this.rb - this.rb2 - 2 * rv) / 2);
                        break;
                    }
                case ProfileType.HSQ:
                    {
                        ProfileItemType = Tekla.Structures.Catalogs.ProfileItem.ProfileItemTypeEnum.IsectionFrameProfileItemType;
                        ProfileItemSubType = Tekla.Structures.Catalogs.ProfileItem.ProfileItemSubTypeEnum.OpenIsectionFrameProfileItemSubType;
                        Parameters.Add("HEIGHT", rh);
                        Parameters.Add("WEB_THICKNESS", rv);
                        Parameters.Add("FLANGE_THICKNESS_1", rt);
                        Parameters.Add("FLANGE_WIDTH_1", rb);
                        Parameters.Add("FLANGE_THICKNES_2", rt2);
                        Parameters.Add("FLANGE_WIDTH_2", rb2);
                        break;
                    }
                case ProfileType.HSQA:
                    {
                        ProfileItemType = Tekla.Structures.Catalogs.ProfileItem.ProfileItemTypeEnum.IsectionFrameProfileItemType;
                        // Unlike HSQ above, this closed variant also adds CANTILEVER, taken from
                        // rC_b2.
                        ProfileItemSubType = Tekla.Structures.Catalogs.ProfileItem.ProfileItemSubTypeEnum.ClosedIsectionFrameProfileItemSubType;
                        Parameters.Add("HEIGHT", rh);
                        Parameters.Add("WEB_THICKNESS", rv);
                        Parameters.Add("FLANGE_THICKNESS_1", rt);
                        Parameters.Add("FLANGE_WIDTH_1", rb);
                        Parameters.Add("FLANGE_THICKNES_2", rt2);
                        Parameters.Add("FLANGE_WIDTH_2", rb2);
                        Parameters.Add("CANTILEVER", rC_b2);
                        break;
                    }
            }
        }

        private void FillAnalysisData()
        {
        }

        /// <summary>
        /// Writes one nested block: the quoted name, then a line with TYPE and SUB_TYPE as the
        /// enum's integer values, then one line per parameter.
        /// </summary>
        internal void WriteDataToLisFile(System.IO.StreamWriter sw)
        {
            sw.WriteLine("PROFILE_NAME = \"{0}\";", Name);
            sw.WriteLine("{");
            sw.WriteLine("TYPE = {0}; SUB_TYPE = {1}; COORDINATE = 0.000;", (int)ProfileItemType, (int)ProfileItemSubType);
            sw.WriteLine("{");
            foreach (var param in Parameters)
            {
                // Values use "E5" with the invariant culture, so a value of 200 prints as
                // "2.00000E+002" with a decimal point on any system locale.
                sw.WriteLine("\"{0}\" {1}", param.Key, param.Value.ToString("E5", System.Globalization.CultureInfo.InvariantCulture));
            }
            sw.WriteLine("}");
            sw.WriteLine("}");
        }

        /// <summary>
        /// Returns a string only for parametric rectangles; every other case returns an empty
        /// string. For example, rb = 100, rh = 200, rb2 = 100 and rh2 = 300 give
        /// "PRMDAS100*200-100*300-0*0", with a decimal point on any system locale.
        /// </summary>
        internal string ToParametricString()
        {
            if (!IsParametric)
                return "";

            // Only a profile built by the two-profile constructor from a rectangle start reaches
            // this, so rb2 and rh2 hold the end sizes.
            if (ProfileItemType == Tekla.Structures.Catalogs.ProfileItem.ProfileItemTypeEnum.RectangleProfileItemType)
            {
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, "PRMDAS{0}*{1}-{2}*{3}-0*0", rb, rh, rb2, rh2);
            }

            return "";
        }
    }
}
