/*
 * Builds a description of one catalog profile and serializes it. The constructor selects the
 * profile from the Tekla catalog, as parametric or library according to Utils.IsParametricProfile,
 * and turns its cross-section outline into curves. It flags the profile as tapered when it has an
 * h2 or d2 parameter and maps its Tekla type and subtype to a StructuralSectionShape. That shape
 * picks the ProfileParams subclass that extracts the dimensions, and shapes without a mapping set
 * IsBrep instead. WriteData then emits the name, shape, taper flag and parameter sets, so it
 * depends on the state the constructor filled in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Tekla.Structures.Catalogs;
using Tekla.Structures.Geometry3d;

namespace TeklaApiDLL
{
    internal class ProfileData
    {
        /// <summary>
        /// Set from the profile string before GetProfile runs, because GetProfile reads it to
        /// choose the catalog item type.
        /// </summary>
        private bool isParametric;
        private ProfileParams profileParameters;
        private string profileName;
        /// <summary>
        /// Decides whether a second parameter set is built in the constructor and written by
        /// WriteData.
        /// </summary>
        private bool isTapered;
        /// <summary>
        /// Built only for tapered IParallelFlange, RectangleHSS, PipeStandard and IUnsymmetrical
        /// shapes, with the final constructor flag false.
        /// </summary>
        private ProfileParams profileParametersOther;

        public List<ICurve> Curves { get; }
        public StructuralSectionShape SectionShape { get; }
        public StructuralSectionShape SectionShapeOther { get; }
        /// <summary>
        /// Set true by the constructor when the shape has no parameter class; in that case
        /// profileParameters is not assigned.
        /// </summary>
        public bool IsBrep { get; set; }

        internal ProfileData(string profileString)
        {
            // Must run before GetProfile, which branches on isParametric.
            isParametric = Utils.IsParametricProfile(profileString);
            ProfileItem profile = GetProfile(profileString);
            Curves = GetProfileCurves(profile);
            // Symbol matching uses string equality, so it is exact and case-sensitive.
            isTapered = profile.aProfileItemParameters.Cast<ProfileItemParameter>().ToList().Any(x => (x.Symbol == "h2") || (x.Symbol == "d2"));
            SectionShape = GetRevitSectionOfProfile(profile);
            // Assigned before the switch because each parameter constructor receives profileName.
            profileName = profileString;
            // NotDefined and any shape not listed fall through to the default branch.
            switch (SectionShape)
            {
                case StructuralSectionShape.IParallelFlange:
                    // For the four shapes that can taper, the first set is built with the final
                    // flag true, and a second set with it false only when tapered.
                    profileParameters = new ProfileParamsIParallel(profile, profileName, isTapered, true);
                    if (isTapered) profileParametersOther = new ProfileParamsIParallel(profile, profileName, isTapered, false);
                    break;
                case StructuralSectionShape.CParallelFlange:
                    profileParameters = new ProfileParamsCParallel(profile, profileName);
                    break;
                case StructuralSectionShape.LAngle:
                    profileParameters = new ProfileParamsLAngle(profile, profileName);
                    break;
                case StructuralSectionShape.RectangularBar:
                    profileParameters = new ProfileParamsRectangularBar(profile, profileName);
                    break;
                case StructuralSectionShape.RoundBar:
                    profileParameters = new ProfileParamsRoundBar(profile, profileName);
                    break;
                case StructuralSectionShape.RectangleHSS:
                    profileParameters = new ProfileParamsRectangleHSS(profile, profileName, isTapered, true);
                    if (isTapered) profileParametersOther = new ProfileParamsRectangleHSS(profile, profileName, isTapered, false);
                    break;
                case StructuralSectionShape.PipeStandard:
                    profileParameters = new ProfileParamsRoundHSS(profile, profileName, isTapered, true);
                    if (isTapered) profileParametersOther = new ProfileParamsRoundHSS(profile, profileName, isTapered, false);
                    break;
                case StructuralSectionShape.ISplitParallelFlange:
                    profileParameters = new ProfileParamsISplitParallel(profile, profileName);
                    break;
                case StructuralSectionShape.IUnsymmetrical:
                    profileParameters = new ProfileParamsIUnsymmetrical(profile, profileName, isTapered, true);
                    if (isTapered) profileParametersOther = new ProfileParamsIUnsymmetrical(profile, profileName, isTapered, false);
                    break;
                case StructuralSectionShape.ZProfile:
                    profileParameters = new ProfileParamsZProfile(profile, profileName);
                    break;
                case StructuralSectionShape.ZProfileWithLips:
                    profileParameters = new ProfileParamsZProfileWithLips(profile, profileName);
                    break;
                case StructuralSectionShape.CProfileWithLips:
                    profileParameters = new ProfileParamsCProfileWithLips(profile, profileName);
                    break;
                case StructuralSectionShape.WeldedBoxes:
                    profileParameters = new ProfileParamsWeldedBoxes(profile, profileName);
                    break;
                case StructuralSectionShape.HSQ:
                    profileParameters = new ProfileParamsHSQ(profile, profileName);
                    break;
                case StructuralSectionShape.HSQA:
                    profileParameters = new ProfileParamsHSQA(profile, profileName);
                    break;
                default:
                    IsBrep = true;
                    break;
            }
        }

        /// <summary>
        /// Checks whether the first four points are equidistant from their average point, using
        /// Utils.CloseEnough with tolerance 0.01 on squared distances. Four points on a circle
        /// centred on their own centroid form a rectangle. Example: (0,0), (4,0), (4,2), (0,2) give
        /// centroid (2,1) and squared distance 5 for each, so the result is true. At least four
        /// points are required, and any further points are ignored.
        /// </summary>
        private static bool IsRectangle(List<CrossSectionPoint> points)
        {
            double p0x = points[0].X;
            double p0y = points[0].Y;
            double p1x = points[1].X;
            double p1y = points[1].Y;
            double p2x = points[2].X;
            double p2y = points[2].Y;
            double p3x = points[3].X;
            double p3y = points[3].Y;
            double cx = (p0x + p1x + p2x + p3x) / 4.0;
            double cy = (p0y + p1y + p2y + p3y) / 4.0;
            // Squared distances are compared, so no square root is needed.
            double dist0 = Math.Pow(cx - p0x, 2.0) + Math.Pow(cy - p0y, 2.0);
            double dist1 = Math.Pow(cx - p1x, 2.0) + Math.Pow(cy - p1y, 2.0);
            double dist2 = Math.Pow(cx - p2x, 2.0) + Math.Pow(cy - p2y, 2.0);
            double dist3 = Math.Pow(cx - p3x, 2.0) + Math.Pow(cy - p3y, 2.0);
            return Utils.CloseEnough(dist0, dist1, 0.01) && Utils.CloseEnough(dist0, dist2, 0.01) && Utils.CloseEnough(dist0, dist3, 0.01);
        }

        /// <summary>
        /// Takes the cross section at 0.0 and copies its OuterSurfacePoints into a list.
        /// Utils.PointsToCurves then turns that list into the outline curves.
        /// </summary>
        private static List<ICurve> GetProfileCurves(ProfileItem profile)
        {
            CrossSection section = profile.GetCrossSection(0.0);
            List<Point> points = new List<Point>(section.OuterSurfacePoints);
            return Utils.PointsToCurves(points);
        }

        /// <summary>
        /// Returns a catalog item selected by the profile string, a ParametricProfileItem or a
        /// LibraryProfileItem according to isParametric.
        /// </summary>
        private ProfileItem GetProfile(string profileString)
        {
            if (isParametric)
            {
                ParametricProfileItem pprofile = new ParametricProfileItem();
                pprofile.Select(profileString);
                return pprofile;
            }
            else
            {
                LibraryProfileItem lprofile = new LibraryProfileItem();
                lprofile.Select(profileString);
                return lprofile;
            }
        }

        /// <summary>
        /// Dispatches on the Tekla profile type to a per-type subtype check, with U and C sharing
        /// one mapping. Any type not listed, and any subtype a helper does not recognise, yields
        /// NotDefined, which leads the constructor to set IsBrep.
        /// </summary>
        internal static StructuralSectionShape GetRevitSectionOfProfile(ProfileItem profile)
        {
            switch (profile.ProfileItemType)
            {
                case ProfileItem.ProfileItemTypeEnum.PROFILE_I: return ConvertISubTypeToRevitSection(profile);
                case ProfileItem.ProfileItemTypeEnum.PROFILE_U:
                case ProfileItem.ProfileItemTypeEnum.PROFILE_C: return ConvertCAndUSubTypeToRevitSection(profile);
                case ProfileItem.ProfileItemTypeEnum.PROFILE_PL: return ConvertPlateSubTypeToRevitSection(profile);
                case ProfileItem.ProfileItemTypeEnum.PROFILE_D: return ConvertCircularSubTypeToRevitSection(profile);
                case ProfileItem.ProfileItemTypeEnum.PROFILE_P: return ConvertRectangularHollowSubTypeToRevitSection(profile);
                case ProfileItem.ProfileItemTypeEnum.PROFILE_PD: return ConvertCircularHollowSubTypeToRevitSection(profile);
                case ProfileItem.ProfileItemTypeEnum.PROFILE_L: return ConvertLSubTypeToRevitSection(profile);
                case ProfileItem.ProfileItemTypeEnum.PROFILE_T: return ConvertTSubTypeToRevitSection(profile);
                case ProfileItem.ProfileItemTypeEnum.PROFILE_Z: return ConvertZSubTypeToRevitSection(profile);
                case ProfileItem.ProfileItemTypeEnum.PROFILE_ZZ: return ConvertZZSubTypeToRevitSection(profile);
                case ProfileItem.ProfileItemTypeEnum.PROFILE_CC: return ConvertCCSubTypeToRevitSection(profile);
                case ProfileItem.ProfileItemTypeEnum.PROFILE_HK: return ConvertHKSubTypeToRevitSection(profile);
                case ProfileItem.ProfileItemTypeEnum.PROFILE_HQ: return ConvertHQSubTypeToRevitSection(profile);
            }
            return StructuralSectionShape.NotDefined;
        }

        /// <summary>
        /// Both the symmetrical and the unsymmetrical subtype map to the same WeldedBoxes shape.
        /// </summary>
        private static StructuralSectionShape ConvertHKSubTypeToRevitSection(ProfileItem profile)
        {
            ProfileItem.ProfileItemSubTypeEnum subType = profile.ProfileItemSubType;

            if ((subType == ProfileItem.ProfileItemSubTypeEnum.PROFILE_HK_SYMMETRICAL) ||
                (subType == ProfileItem.ProfileItemSubTypeEnum.PROFILE_HK_UNSYMMETRICAL))
                return StructuralSectionShape.WeldedBoxes;

            return StructuralSectionShape.NotDefined;
        }

        /// <summary>
        /// Here the two subtypes map to distinct shapes: symmetrical to HSQ and unsymmetrical to
        /// HSQA.
        /// </summary>
        private static StructuralSectionShape ConvertHQSubTypeToRevitSection(ProfileItem profile)
        {
            switch (profile.ProfileItemSubType)
            {
                case ProfileItem.ProfileItemSubTypeEnum.PROFILE_HQ_SYMMETRICAL: return StructuralSectionShape.HSQ;
                case ProfileItem.ProfileItemSubTypeEnum.PROFILE_HQ_UNSYMMETRICAL: return StructuralSectionShape.HSQA;
            }
            return StructuralSectionShape.NotDefined;
        }

        /// <summary>
        /// Symmetrical and unsymmetrical subtypes both become CProfileWithLips.
        /// </summary>
        private static StructuralSectionShape ConvertCCSubTypeToRevitSection(ProfileItem profile)
        {
            ProfileItem.ProfileItemSubTypeEnum subType = profile.ProfileItemSubType;

            if ((subType == ProfileItem.ProfileItemSubTypeEnum.PROFILE_CC_SYMMETRICAL) ||
                (subType == ProfileItem.ProfileItemSubTypeEnum.PROFILE_CC_UNSYMMETRICAL))
                return StructuralSectionShape.CProfileWithLips;

            return StructuralSectionShape.NotDefined;
        }

        private static StructuralSectionShape ConvertZSubTypeToRevitSection(ProfileItem profile)
        {
            if (profile.ProfileItemSubType == ProfileItem.ProfileItemSubTypeEnum.PROFILE_Z)
                return StructuralSectionShape.ZProfile;
            return StructuralSectionShape.NotDefined;
        }

        /// <summary>
        /// Both subtypes become ZProfileWithLips, while plain Z profiles go through
        /// ConvertZSubTypeToRevitSection.
        /// </summary>
        private static StructuralSectionShape ConvertZZSubTypeToRevitSection(ProfileItem profile)
        {
            ProfileItem.ProfileItemSubTypeEnum subType = profile.ProfileItemSubType;

            if ((subType == ProfileItem.ProfileItemSubTypeEnum.PROFILE_ZZ_SYMMETRICAL) ||
                (subType == ProfileItem.ProfileItemSubTypeEnum.PROFILE_ZZ_UNSYMMETRICAL))
                return StructuralSectionShape.ZProfileWithLips;

            return StructuralSectionShape.NotDefined;
        }

        /// <summary>
        /// Hot rolled and symmetrical welded subtypes become IParallelFlange. Both unsymmetrical
        /// welded subtypes become IUnsymmetrical, which has its own parameter class.
        /// </summary>
        private static StructuralSectionShape ConvertISubTypeToRevitSection(ProfileItem profile)
        {
            switch (profile.ProfileItemSubType)
            {
                case ProfileItem.ProfileItemSubTypeEnum.PROFILE_I_HOT_ROLLED:
                case ProfileItem.ProfileItemSubTypeEnum.PROFILE_I_WELDED_SYMMETRICAL:
                case ProfileItem.ProfileItemSubTypeEnum.PROFILE_I_WELDED_SYMMETRICAL2:
                    return StructuralSectionShape.IParallelFlange;
                case ProfileItem.ProfileItemSubTypeEnum.PROFILE_I_WELDED_UNSYMMETRICAL:
                case ProfileItem.ProfileItemSubTypeEnum.PROFILE_I_WELDED_UNSYMMETRICAL2:
                    return StructuralSectionShape.IUnsymmetrical;
            }
            return StructuralSectionShape.NotDefined;
        }

        /// <summary>
        /// Hot rolled and welded T sections both map to ISplitParallelFlange.
        /// </summary>
        private static StructuralSectionShape ConvertTSubTypeToRevitSection(ProfileItem profile)
        {
            ProfileItem.ProfileItemSubTypeEnum subType = profile.ProfileItemSubType;
            if ((subType == ProfileItem.ProfileItemSubTypeEnum.PROFILE_T_HOT_ROLLED) ||
                (subType == ProfileItem.ProfileItemSubTypeEnum.PROFILE_T_WELDED))
                return StructuralSectionShape.ISplitParallelFlange;
            return StructuralSectionShape.NotDefined;
        }

        private static StructuralSectionShape ConvertLSubTypeToRevitSection(ProfileItem profile)
        {
            ProfileItem.ProfileItemSubTypeEnum subType = profile.ProfileItemSubType;

            if ((subType == ProfileItem.ProfileItemSubTypeEnum.PROFILE_L_EQUAL_LEGS) ||
                (subType == ProfileItem.ProfileItemSubTypeEnum.PROFILE_L_UNEQUAL_LEGS))
                return StructuralSectionShape.LAngle;

            return StructuralSectionShape.NotDefined;
        }

        /// <summary>
        /// Hot and cold rolled U and C subtypes all map to CParallelFlange.
        /// </summary>
        private static StructuralSectionShape ConvertCAndUSubTypeToRevitSection(ProfileItem profile)
        {
            ProfileItem.ProfileItemSubTypeEnum subType = profile.ProfileItemSubType;

            if ((subType == ProfileItem.ProfileItemSubTypeEnum.PROFILE_U_HOT_ROLLED) ||
                (subType == ProfileItem.ProfileItemSubTypeEnum.PROFILE_U_COLD_ROLLED) ||
                (subType == ProfileItem.ProfileItemSubTypeEnum.PROFILE_C_HOT_ROLLED) ||
                (subType == ProfileItem.ProfileItemSubTypeEnum.PROFILE_C_COLD_ROLLED))
                return StructuralSectionShape.CParallelFlange;

            return StructuralSectionShape.NotDefined;
        }

        /// <summary>
        /// Only the plain PL subtype maps to RectangularBar.
        /// </summary>
        private static StructuralSectionShape ConvertPlateSubTypeToRevitSection(ProfileItem profile)
        {
            if (profile.ProfileItemSubType == ProfileItem.ProfileItemSubTypeEnum.PROFILE_PL)
                return StructuralSectionShape.RectangularBar;
            return StructuralSectionShape.NotDefined;
        }

        private static StructuralSectionShape ConvertCircularSubTypeToRevitSection(ProfileItem profile)
        {
            if (profile.ProfileItemSubType == ProfileItem.ProfileItemSubTypeEnum.PROFILE_D)
                return StructuralSectionShape.RoundBar;
            return StructuralSectionShape.NotDefined;
        }

        /// <summary>
        /// Square and rectangular hollow subtypes both map to RectangleHSS.
        /// </summary>
        private static StructuralSectionShape ConvertRectangularHollowSubTypeToRevitSection(ProfileItem profile)
        {
            ProfileItem.ProfileItemSubTypeEnum subType = profile.ProfileItemSubType;

            if ((subType == ProfileItem.ProfileItemSubTypeEnum.PROFILE_P_SQUARE) ||
                (subType == ProfileItem.ProfileItemSubTypeEnum.PROFILE_P_RECTANGULAR))
                return StructuralSectionShape.RectangleHSS;

            return StructuralSectionShape.NotDefined;
        }

        private static StructuralSectionShape ConvertCircularHollowSubTypeToRevitSection(ProfileItem profile)
        {
            if (profile.ProfileItemSubType == ProfileItem.ProfileItemSubTypeEnum.PROFILE_PD)
                return StructuralSectionShape.PipeStandard;
            return StructuralSectionShape.NotDefined;
        }

        /// <summary>
        /// Writes one record whose field order a reader must follow. It writes an int 0, the name
        /// through Utils.WriteStr, the shape as its int value, and the taper flag as one byte. The
        /// parameter count and the parameters come next. BinaryWriter writes each int as four
        /// little-endian bytes.
        /// </summary>
        internal void WriteData(BinaryWriter bw)
        {
            bw.Write(0); //Revit global type
            Utils.WriteStr(profileName, bw);
            bw.Write((int) SectionShape);
            bw.Write(isTapered);
            // The count precedes the values so a reader knows how many to consume.
            bw.Write(profileParameters.ProfileParameters.Count);
            profileParameters.WriteData(bw);
            // The second count and block appear only for tapered profiles, and the flag written
            // above tells a reader whether to expect them.
            if (isTapered)
            {
                bw.Write(profileParametersOther.ProfileParameters.Count);
                profileParametersOther.WriteData(bw);
            }
        }
    }
}
