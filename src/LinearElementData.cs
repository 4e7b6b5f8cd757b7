/*
 * Turns one analysis bar and its analysis part into export data. The constructor first reads the
 * material, justification and six-component start and end releases. It then takes the bar's first
 * and last node positions as the end points, builds a local coordinate system from them, and
 * builds the axis as either a straight line or a circular arc. WriteData then writes this state
 * after the base class data in a fixed order. For L, Z and lipped Z sections, the ends and the
 * releases are swapped before the coordinate system is built, and the system is then adjusted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.Structures.Analysis;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;

namespace TeklaApiDLL
{
  internal class LinearElementData : ElementData
  {
    private List<ICurve> axisCurves = new List<ICurve>();
    private JustificationParams justification;
    private Release startRelease = new Release();
    private Release endRelease = new Release();
    private ProfileData profileData;

    internal LinearElementData(AnalysisBar analysisBar, AnalysisPart analysisPart, WorkPlaneHandler workPlaneHandler, LevelsData levelsData, bool workflowCompatible, MaterialRecognitionData materialRecognitionData, TargetVersion targetVersion, Model model)
      : base(analysisBar, analysisPart, workPlaneHandler, levelsData, workflowCompatible, materialRecognitionData, targetVersion, model)
    {
      MaterialData = new MaterialData(analysisPart.Material, materialRecognitionData, ModelPart);
      justification = new JustificationParams(analysisBar.CardinalPoint);
      // Indices 0 to 5 of Connectivity and Spring map in order to Ux, Uy, Uz, Rx, Ry and Rz; each
      // Stiffness pairs the flag and the spring value at the same index.
      startRelease.Ux = new Stiffness(analysisPart.AnalysisPartBarAttributes.BarStartCondition.Connectivity.Connectivity[0], analysisPart.AnalysisPartBarAttributes.BarStartCondition.Connectivity.Spring[0]);
      startRelease.Uy = new Stiffness(analysisPart.AnalysisPartBarAttributes.BarStartCondition.Connectivity.Connectivity[1], analysisPart.AnalysisPartBarAttributes.BarStartCondition.Connectivity.Spring[1]);
      startRelease.Uz = new Stiffness(analysisPart.AnalysisPartBarAttributes.BarStartCondition.Connectivity.Connectivity[2], analysisPart.AnalysisPartBarAttributes.BarStartCondition.Connectivity.Spring[2]);
      startRelease.Rx = new Stiffness(analysisPart.AnalysisPartBarAttributes.BarStartCondition.Connectivity.Connectivity[3], analysisPart.AnalysisPartBarAttributes.BarStartCondition.Connectivity.Spring[3]);
      startRelease.Ry = new Stiffness(analysisPart.AnalysisPartBarAttributes.BarStartCondition.Connectivity.Connectivity[4], analysisPart.AnalysisPartBarAttributes.BarStartCondition.Connectivity.Spring[4]);
      startRelease.Rz = new Stiffness(analysisPart.AnalysisPartBarAttributes.BarStartCondition.Connectivity.Connectivity[5], analysisPart.AnalysisPartBarAttributes.BarStartCondition.Connectivity.Spring[5]);

      endRelease.Ux = new Stiffness(analysisPart.AnalysisPartBarAttributes.BarEndCondition.Connectivity.Connectivity[0], analysisPart.AnalysisPartBarAttributes.BarEndCondition.Connectivity.Spring[0]);
      endRelease.Uy = new Stiffness(analysisPart.AnalysisPartBarAttributes.BarEndCondition.Connectivity.Connectivity[1], analysisPart.AnalysisPartBarAttributes.BarEndCondition.Connectivity.Spring[1]);
      endRelease.Uz = new Stiffness(analysisPart.AnalysisPartBarAttributes.BarEndCondition.Connectivity.Connectivity[2], analysisPart.AnalysisPartBarAttributes.BarEndCondition.Connectivity.Spring[2]);
      endRelease.Rx = new Stiffness(analysisPart.AnalysisPartBarAttributes.BarEndCondition.Connectivity.Connectivity[3], analysisPart.AnalysisPartBarAttributes.BarEndCondition.Connectivity.Spring[3]);
      endRelease.Ry = new Stiffness(analysisPart.AnalysisPartBarAttributes.BarEndCondition.Connectivity.Connectivity[4], analysisPart.AnalysisPartBarAttributes.BarEndCondition.Connectivity.Spring[4]);
      endRelease.Rz = new Stiffness(analysisPart.AnalysisPartBarAttributes.BarEndCondition.Connectivity.Connectivity[5], analysisPart.AnalysisPartBarAttributes.BarEndCondition.Connectivity.Spring[5]);

      // Only the first and last positions are used, so any intermediate nodes do not affect the
      // axis.
      Vector start = analysisBar.Positions.First().Node.Position;
      Vector end = analysisBar.Positions.Last().Node.Position;
      profileData = new ProfileData(ModelPart.Profile.ProfileString);
      IsBrep = profileData.IsBrep;
      bool flipStartEnd = profileData.SectionShape == StructuralSectionShape.LAngle || profileData.SectionShape == StructuralSectionShape.ZProfile || profileData.SectionShape == StructuralSectionShape.ZProfileWithLips;
      if (flipStartEnd)
      {
        Vector tmpVector = start;
        start = end;
        end = tmpVector;

        // The releases are swapped along with the end points, so each release stays attached to
        // the same physical node.
        Release tmpRelease = startRelease;
        startRelease = endRelease;
        endRelease = tmpRelease;
      }
      // This runs after any swap, so the axis direction goes from the new start to the new end.
      coordSys = Utils.CoordSysFromTeklaToAxis(start, end, analysisPart.UpDirection, profileData.SectionShape);
      if (flipStartEnd)
      {
        coordSys = Utils.FixAxisCoordSysForExport(coordSys);
      }

      AnalysisCurvature curvature = analysisBar.Curvature;
      // A zero radius means a straight bar; any other radius is treated as an arc through the two
      // end points.
      if (curvature.Radius == 0)
      {
        // line
        axisCurves.Add(new LineSegment(start, end));
      }
      else
      {
        double chordDistance = Distance.PointToPoint(start, end);
        // This is the distance from the chord midpoint to the circle centre, sqrt(R² − c²/4); for
        // example, R = 5 and c = 8 give sqrt(25 − 16) = 3.
        double remainingDistance = Math.Sqrt(curvature.Radius * curvature.Radius - chordDistance * chordDistance / 4.0);
        // When the chord is longer than 2R, the square root is NaN; zero then puts the centre at
        // the chord midpoint.
        if (double.IsNaN(remainingDistance))
          remainingDistance = 0.0;
        Vector unitAxisVector = new Vector(end - start).GetNormal();
        Vector unitRadiusVector = curvature.RadiusDirection.GetNormal();
        // The expression (axis × radius) × axis, normalised, keeps the part of RadiusDirection
        // perpendicular to the chord, within the plane of the chord and the radius.
        Vector unitChordRadiusVector = unitAxisVector.Cross(unitRadiusVector).GetNormal().Cross(unitAxisVector).GetNormal();
        // This gives the normal of the arc plane, which is passed to each Arc as its rotation
        // axis.
        Vector unitNormalVector = unitChordRadiusVector.Cross(unitAxisVector).GetNormal();
        Point chordCenterPoint = Utils.CalculateCenterPoint(start, end);
        // The two possible centres lie at the same distance on opposite sides of the chord.
        Point centerPoint1 = chordCenterPoint + remainingDistance * unitChordRadiusVector;
        Point centerPoint2 = chordCenterPoint + (-1.0) * remainingDistance * unitChordRadiusVector;
        Vector centerToStart = new Vector(start - centerPoint1);
        Vector centerToEnd = new Vector(end - centerPoint1);
        // The sum of the two centre-to-end vectors equals twice the vector from the centre to the
        // chord midpoint.
        double dotProduct1 = curvature.RadiusDirection.Dot(new Vector(centerToStart + centerToEnd));
        Vector centerToStart2 = new Vector(start - centerPoint2);
        Vector centerToEnd2 = new Vector(end - centerPoint2);
        double dotProduct2 = curvature.RadiusDirection.Dot(new Vector(centerToStart2 + centerToEnd2));
        // The central angle is 2·asin(c / 2R); for R = 5 and c = 8 this is 2·asin(0.8) ≈ 1.855
        // rad.
        double centralAngle = 2 * Math.Asin(chordDistance / (2.0 * curvature.Radius));
        // Asin is NaN for c > 2R; the fallback of 2·asin(1) = π gives a half circle.
        if (double.IsNaN(centralAngle))
          centralAngle = 2 * Math.Asin(1.0);
        // A positive dot product for the first centre selects centerPoint1; otherwise centerPoint2
        // is used, with the same start point, normal and angle.
        if (dotProduct1 > 0)
        {
          // minor arc
          axisCurves.Add(new Arc(centerPoint1, start, unitNormalVector, centralAngle));
        }
        else
        {
          // major arc
          axisCurves.Add(new Arc(centerPoint2, start, unitNormalVector, centralAngle));
        }
      }
    }

    internal override void WriteData(System.IO.BinaryWriter bw)
    {
      // The field order is the stream format: base data, coordinate system, axis, two zero
      // eccentricities, releases, section, then justification.
      base.WriteData(bw);
      WriteCoordSys(bw);
      // axis only
      Utils.WriteCurves(axisCurves, bw);
      // start eccentricity
      Utils.WritePoint(new Point(0, 0, 0), bw);
      // end eccentricity
      Utils.WritePoint(new Point(0.0, 0.0, 0.0), bw);

      // Release blocks are written only for Version2019 and later targets, so the stream layout
      // differs by target version.
      if (targetVersion >= TargetVersion.Version2019)
      {
        // Releases
        startRelease.WriteData(bw);
        // In the flipped case these are the swapped releases, written in start-then-end order.
        endRelease.WriteData(bw);
      }

      // Section
      bw.Write((int)profileData.SectionShape);
      // A fixed true flag precedes the section outline curves.
      bw.Write(true);
      Utils.WriteCurves(profileData.Curves, bw);
      profileData.WriteData(bw);

      // Justification
      justification.WriteData(bw);
    }
  }
}
