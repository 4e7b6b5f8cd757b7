/*
 * Abstract base for exported structural elements, built either from an analysis part (whose model
 * part is looked up in the model) or directly from a model part. Both constructors gather the
 * name, category, solid and an oriented bounding box. Only the model-part path also captures the
 * coordinate system and material and marks the element as a brep. WriteData extends the ExportData
 * record, and WriteCoordSys serves subclasses that have a coordinate system.
 */
using System.IO;
using Tekla.Structures.Analysis;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;

namespace TeklaApiDLL {
    abstract class ElementData : ExportData {
        protected CoordinateSystem coordSys;
        protected Solid solid;
        protected MaterialRecognitionData materialRecognitionData;
        public string Guid { get; set; }
        public bool IsBrep;
        private OBB boundingBox;
        public AnalysisPart AnalysisPart;
        public bool GuidExists { get; set; }
        public bool OriginalPartGuidExists { get; set; }
        public Part ModelPart { get; set; }
        public MaterialData MaterialData { get; set; }
        private bool workflowCompatible = true;

        internal ElementData(AnalysisObject element, AnalysisPart analysisPart, WorkPlaneHandler workPlaneHandler, LevelsData levelsData, bool workflowCompatible, MaterialRecognitionData materialRecognitionData, TargetVersion targetVersion, Model model) : base(element, levelsData, targetVersion) {
            AnalysisPart = analysisPart;
            // The selected object must be a Part, because the next line dereferences it.
            this.ModelPart = model.SelectModelObject(analysisPart.PartID) as Part;
            Name = this.ModelPart.Name;
            Category = Utils.ConvertPartToRevitCategory(analysisPart, this.ModelPart);

            boundingBox = CreateOrientedBoundingBox(this.ModelPart, workPlaneHandler);
            solid = this.ModelPart.GetSolid();
            IsBrep = false;
            this.workflowCompatible = workflowCompatible;
            this.materialRecognitionData = materialRecognitionData;

            string guid = "";
            GuidExists = this.ModelPart.GetUserProperty(Constants.WorkflowGuidName, ref guid);
            string originalGuid = "";
            OriginalPartGuidExists = this.ModelPart.GetUserProperty(Constants.OriginalGuidName, ref originalGuid);
            // The stored workflow GUID is reused only when it exists and the stored original GUID
            // is either absent or equal to the part's current GUID. Otherwise both properties are
            // set to the current GUID and Modify commits them. For example, with stored original A
            // and current GUID B, the export uses B and overwrites A.
            if (workflowCompatible) {
                if (GuidExists && (!OriginalPartGuidExists || !(originalGuid != this.ModelPart.Identifier.GUID.ToString()))) {
                    Guid = guid;
                }
                else {
                    string guidString = this.ModelPart.Identifier.GUID.ToString();
                    Guid = guidString;
                    this.ModelPart.SetUserProperty(Constants.WorkflowGuidName, guidString);
                    this.ModelPart.SetUserProperty(Constants.OriginalGuidName, this.ModelPart.Identifier.GUID.ToString());
                    this.ModelPart.Modify();
                }
            }
        }

        /// <summary>
        /// Unlike the analysis-part constructor, Guid is always the part's own GUID, and no user
        /// properties are read or written.
        /// </summary>
        internal ElementData(Part element, WorkPlaneHandler workPlaneHandler, LevelsData levelsData, bool workflowCompatible, MaterialRecognitionData materialRecognitionData) : base(element, levelsData) {
            ModelPart = element;
            Name = element.Name;
            Category = Utils.ConvertModelPartToRevitCategory(element);
            boundingBox = CreateOrientedBoundingBox(element, workPlaneHandler);
            solid = element.GetSolid();
            coordSys = element.GetCoordinateSystem();
            MaterialData = new MaterialData(element.Material, materialRecognitionData, element);
            IsBrep = true;
            Guid = ModelPart.Identifier.GUID.ToString();
            this.workflowCompatible = workflowCompatible;
        }

        /// <summary>
        /// Returns null for a null part. The centre comes from the solid's extremes in the current
        /// work plane. The half-extents come from the same solid measured in the part's own
        /// coordinate system; for example, a local X range of 0 to 6000 gives 3000. The work plane
        /// is restored before returning, so later geometry calls see the caller's plane.
        /// </summary>
        private static OBB CreateOrientedBoundingBox(Part part, WorkPlaneHandler workPlaneHandler) {
            OBB returnBB = null;
            if (part != null) {
                TransformationPlane currentTransformationPlane = workPlaneHandler.GetCurrentTransformationPlane();
                Solid solid = part.GetSolid();
                Point minimumPoint = solid.MinimumPoint;
                Point maximumPoint = solid.MaximumPoint;
                Point centerPoint = Utils.CalculateCenterPoint(minimumPoint, maximumPoint);

                CoordinateSystem modelPartCoordSys = part.GetCoordinateSystem();
                TransformationPlane transformationPlane = new TransformationPlane(modelPartCoordSys);
                workPlaneHandler.SetCurrentTransformationPlane(transformationPlane);

                Solid localSolid = part.GetSolid();
                Point localMinimumPoint = localSolid.MinimumPoint;
                Point localMaximumPoint = localSolid.MaximumPoint;
                double x = (localMaximumPoint.X - localMinimumPoint.X) / 2.0;
                double y = (localMaximumPoint.Y - localMinimumPoint.Y) / 2.0;
                double z = (localMaximumPoint.Z - localMinimumPoint.Z) / 2.0;

                workPlaneHandler.SetCurrentTransformationPlane(currentTransformationPlane);
                // The third axis is X cross Y of the part's system, completing a right-handed
                // frame.
                returnBB = new OBB(centerPoint, modelPartCoordSys.AxisX, modelPartCoordSys.AxisY, modelPartCoordSys.AxisX.Cross(modelPartCoordSys.AxisY), x, y, z);
            }
            return returnBB;
        }


        /// <summary>
        /// The reader must follow this order: base record, two complementary brep flags, the
        /// material flag with material data only when it is set, the bounding box, then the GUID.
        /// </summary>
        internal override void WriteData(BinaryWriter bw) {
            base.WriteData(bw);
            bw.Write(!IsBrep);
            bw.Write(IsBrep);
            bw.Write(MaterialData.MaterialExists);

            if (MaterialData.MaterialExists) {
                MaterialData.WriteData(bw);
            }

            WriteBoundingBox(bw);
            Utils.WriteStr(Guid, bw);
        }

        private void WriteBoundingBox(BinaryWriter bw) {
            bool hasBoundingBox = boundingBox != null;
            bw.Write(hasBoundingBox);

            // Writes the solid's minimum and maximum points as captured in the work plane at
            // construction, then the three axes and the centre.
            if (hasBoundingBox) {
                Utils.WritePoint(solid.MinimumPoint, bw);
                Utils.WritePoint(solid.MaximumPoint, bw);
                Utils.WriteUnitVector(boundingBox.Axis0, bw);
                Utils.WriteUnitVector(boundingBox.Axis1, bw);
                Utils.WriteUnitVector(boundingBox.Axis2, bw);
                Utils.WritePoint(boundingBox.Center, bw);
            }
        }

        /// <summary>
        /// Needs coordSys, which only the model-part constructor sets. Z is rebuilt from the
        /// normalized X and Y, so the written axes are unit length even if the stored ones are not.
        /// </summary>
        protected void WriteCoordSys(BinaryWriter bw) {
            Vector normalizedAxisX = coordSys.AxisX.GetNormal();
            Vector normalizedAxisY = coordSys.AxisY.GetNormal();
            Vector normalizedAxisZ = normalizedAxisX.Cross(normalizedAxisY).GetNormal();
            Point origin = coordSys.Origin;

            Utils.WriteUnitVector(normalizedAxisX, bw);
            Utils.WriteUnitVector(normalizedAxisY, bw);
            Utils.WriteUnitVector(normalizedAxisZ, bw);
            Utils.WritePoint(origin, bw);
        }
    }
}
