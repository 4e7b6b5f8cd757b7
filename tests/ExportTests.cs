/*
 * Runs ExportToAxis on a sample model opened in a fresh scratch folder, then checks both the
 * written exchange file, parsed with ExportFile, and what the export leaves in the model and in
 * the saved material recognition data. Every test registers an answer for the MaterialSettings
 * form through Fixture.Answer before it calls Export. Tests that read the model after an export,
 * or edit it on disk, reopen it with Model.Open so they see the saved state.
 */
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Tekla.Structures;
using Tekla.Structures.Model;
using Xunit;

namespace TeklaApiDLL.Tests
{
    public class ExportTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own folder and its own
        /// opened sample model.
        /// </summary>
        private readonly string folder = Fixture.NewScratchFolder();
        private readonly string modelPath;

        public ExportTests()
        {
            modelPath = Fixture.OpenSampleModel(folder);
        }

        private bool Export(string file, string version = "AxisVM X8", bool workflow = true)
        {
            // The tests read true as a written file and false as a stopped export, as the cancel
            // test shows with no file left behind.
            return new ExportToAxis(file, "Model 1", version, workflow).Export(new BackgroundWorker { WorkerReportsProgress = true });
        }

        private static Part[] Parts()
        {
            // Only Part objects are kept; anything else the selector returns is dropped.
            var parts = new Model().GetModelObjectSelector().GetAllObjects();
            var list = new System.Collections.Generic.List<Part>();
            while (parts.MoveNext())
                if (parts.Current is Part part)
                    list.Add(part);
            return list.ToArray();
        }

        private static string UserProperty(Part part, string name)
        {
            // If GetUserProperty does not assign the value, the result stays empty, which the
            // tests treat as no GUID.
            string value = "";
            part.GetUserProperty(name, ref value);
            return value;
        }

        /// <summary>The sample model exported with S235JR mapped to the library's S355 in the
        /// material dialog: the file carries the members, the slab, supports, loads, link and
        /// hinge, the parts get their GUIDs, and the mapping is saved and pre-filled next time.</summary>
        [Fact]
        public void ExportWritesTheModelWithTheMaterialsChosenInTheDialog()
        {
            string file = Path.Combine(folder, "sample.axs");
            Fixture.Answer<MaterialSettings>(form =>
            {
                var list = Fixture.Find<ListView>(form, "lvMaterials");
                // Selects the row that has an S235JR cell, switches to a user choice and picks
                // S355 from the library list before confirming.
                list.Items.Cast<ListViewItem>().First(x => x.SubItems.Cast<ListViewItem.ListViewSubItem>().Any(s => s.Text == "S235JR")).Selected = true;
                Fixture.Find<RadioButton>(form, "rbUser").PerformClick();
                var materials = Fixture.Find<ComboBox>(form, "cbMaterials");
                materials.SelectedIndex = materials.Items.IndexOf("S355");
                form.DialogResult = DialogResult.OK;
            });
            Assert.True(Export(file));

            var read = new ExportFile(file);
            Assert.True(read.Workflow);
            Assert.Equal(4, read.HeaderGuids.Count);
            // Four elements in file order, three members mapped to S355 and then C25/30, matching
            // the four header GUIDs.
            Assert.Equal(new[] { "S355", "S355", "S355", "C25/30" }, read.Elements.Select(x => x.Material));
            Assert.Equal(2, read.Elements.Count(x => x.Category == (int)RevitCategory.OST_StructuralColumns));
            Assert.Single(read.Elements, x => x.Category == (int)RevitCategory.OST_Floors);
            Assert.Equal(8, read.Points);
            Assert.Equal(2, read.Levels);
            Assert.Equal(5, read.Supports.Count);
            Assert.Equal(1, read.Combinations);
            Assert.Single(read.LoadCases);
            Assert.Single(read.Links);
            Assert.Equal(1, read.EdgeHinges);

            // Reopens the model from disk so the user properties checked next are the ones the
            // export saved.
            Model.Open(modelPath);
            Assert.All(Parts(), part =>
            {
                Assert.NotEqual("", UserProperty(part, Constants.WorkflowGuidName));
                Assert.Equal(part.Identifier.GUID.ToString(), UserProperty(part, Constants.OriginalGuidName));
            });
            // The S235JR mapping must now be stored as a user choice pointing at S355.
            var saved = new MaterialRecognitionData(Constants.GetMaterialRecognitionFilePath()).List.Single(x => x.TeklaName == "S235JR");
            Assert.Equal("S355", saved.AxisMaterial.Name);
            Assert.Equal(MaterialRecognitionType.User, saved.RecognitionType);

            // This second run only confirms the form, so getting S355 again shows the saved
            // mapping was applied.
            Fixture.Answer<MaterialSettings>(form => form.DialogResult = DialogResult.OK);
            Assert.True(Export(file));
            Assert.Equal("S355", new ExportFile(file).Elements[0].Material);
        }

        /// <summary>Cancel in the material dialog stops the export: no file, nothing committed.</summary>
        [Fact]
        public void CancelInTheMaterialDialogStopsTheExport()
        {
            string file = Path.Combine(folder, "cancelled.axs");
            // The model file's text is compared before and after to prove a cancelled export
            // changes nothing on disk.
            string before = File.ReadAllText(modelPath);
            Fixture.Answer<MaterialSettings>(form => form.DialogResult = DialogResult.Cancel);

            Assert.False(Export(file));
            Assert.False(File.Exists(file));
            Assert.Equal(before, File.ReadAllText(modelPath));
        }

        /// <summary>Edge hinges are written from X6 on, support stiffnesses from X7 on; without
        /// workflow compatibility the header lists no GUIDs.</summary>
        [Fact]
        public void TargetVersionAndWorkflowGateWhatIsWritten()
        {
            ExportFile Run(string version, bool workflow)
            {
                // The name joins version and flag, for example AxisVM X5False.axs, so each run
                // writes its own file.
                string file = Path.Combine(folder, version + workflow + ".axs");
                Fixture.Answer<MaterialSettings>(form => form.DialogResult = DialogResult.OK);
                Assert.True(Export(file, version, workflow));
                return new ExportFile(file);
            }

            var x5 = Run("AxisVM X5", false);
            // -1 means ExportFile found no section 7, so the X5 export writes no edge hinges.
            Assert.Equal(-1, x5.EdgeHinges);
            Assert.False(x5.Workflow);
            Assert.Empty(x5.HeaderGuids);

            var x6 = Run("AxisVM X6", false);
            Assert.Equal(1, x6.EdgeHinges);
            // X6 support records are as long as X5's, while X7 ones are 72 bytes (6 × 12) longer,
            // which the test takes as the added stiffness data.
            Assert.Equal(x5.Supports[0].Length, x6.Supports[0].Length);
            var x7 = Run("AxisVM X7", false);
            Assert.Equal(x5.Supports[0].Length + 6 * 12, x7.Supports[0].Length);
        }

        /// <summary>An area with a hole: each released edge is written with the nodes of its own
        /// loop, the closing outer edge ending at the first outer node.</summary>
        [Fact]
        public void EdgeHingesOfAnAreaWithAHoleTakeTheirOwnLoopsNodes()
        {
            // Cuts a hole in the slab with this release string, after which the export is expected
            // to write three hinges.
            Fixture.CutSlabHole(modelPath, "FIXED FIXED FIXED FREE FIXED FIXED");
            Fixture.Answer<MaterialSettings>(form => form.DialogResult = DialogResult.OK);
            string file = Path.Combine(folder, "hole.axs");
            Assert.True(Export(file));

            // Each hinge's six coordinates are joined with spaces; the second hinge closes the
            // outer loop back at 0 0 3, and the third, at x = 2, comes from the hole's loop.
            Assert.Equal(new[] { "0 0 3 6 0 3", "0 4 3 0 0 3", "2 3 3 2 1 3" }, new ExportFile(file).HingeEnds.Select(x => string.Join(" ", x)));
        }

        /// <summary>A strip footing is written as a foundation, as a pad footing is; a part whose
        /// analysis part has no bars or areas is written as a brep with its saved material
        /// recognition and its two-point axis.</summary>
        [Fact]
        public void FootingsAreFoundationsAndPartsWithoutAnalysisGeometryAreBreps()
        {
            var doc = XDocument.Load(modelPath);
            // Beam 4 becomes a strip footing, and beam 6 is added with analysis part 205, which
            // has no child elements and so no bars or areas.
            doc.Descendants("Beam").Single(x => (string)x.Attribute("id") == "4").SetAttributeValue("type", "STRIP_FOOTING");
            doc.Root.Element("Objects").Add(XElement.Parse("<Beam id=\"6\" type=\"BEAM\" start=\"0 4000 3000\" end=\"6000 4000 3000\" name=\"BEAM\" class=\"3\" profile=\"IPE300\" material=\"S355JR\" />"));
            doc.Root.Element("AnalysisModel").Add(new XElement("Part", new XAttribute("id", 205), new XAttribute("partId", 6)));
            doc.Save(modelPath);
            Model.Open(modelPath);
            var recognitions = new MaterialRecognitionData(Constants.GetMaterialRecognitionFilePath());
            // A saved user recognition maps S355JR, the new beam's material, to S275 before the
            // export runs.
            new AxisMaterials().GetMaterial("S275", out AxisMaterial s275);
            recognitions.AddData(new MaterialRecognition("S355JR", s275, MaterialRecognitionType.User));
            recognitions.SaveData();
            Fixture.Answer<MaterialSettings>(form => form.DialogResult = DialogResult.OK);
            string file = Path.Combine(folder, "kinds.axs");
            Assert.True(Export(file));

            var read = new ExportFile(file);
            // The category is compared as the RevitCategory integer that the file stores.
            Assert.Equal((int)RevitCategory.OST_StructuralFoundation, read.Elements.Single(x => x.Id == "231").Category);
            var brep = read.Elements.Single(x => x.Brep);
            // The single brep must carry S275 from the saved recognition and an axis block of two
            // points.
            Assert.Equal(("S275", 2), (brep.Material, brep.AxisCount));
        }

        /// <summary>A part whose AXISVM_GUID repeats another's gets a new one, and its own model GUID
        /// as ORIGINAL_GUID, so every element in the file has its own GUID.</summary>
        [Fact]
        public void RepeatedWorkflowGuidsAreRewritten()
        {
            var parts = Parts();
            foreach (var part in parts.Take(2))
            {
                // The first two parts get the same workflow GUID, and Modify stores the change in
                // the model.
                part.SetUserProperty(Constants.WorkflowGuidName, "same");
                part.Modify();
            }
            Fixture.Answer<MaterialSettings>(form => form.DialogResult = DialogResult.OK);
            string file = Path.Combine(folder, "guids.axs");
            Assert.True(Export(file));

            var read = new ExportFile(file);
            // Distinct header GUIDs prove the repeat was rewritten, while "same" still appears for
            // one of the two parts.
            Assert.Equal(read.HeaderGuids.Count, read.HeaderGuids.Distinct().Count());
            Assert.Contains("same", read.HeaderGuids);
            // The second part is read again by its identifier, so its properties show the export's
            // changes: a new workflow GUID and its own model GUID as ORIGINAL_GUID.
            var second = (Part)new Model().SelectModelObject(parts[1].Identifier);
            Assert.NotEqual("same", UserProperty(second, Constants.WorkflowGuidName));
            Assert.Equal(second.Identifier.GUID.ToString(), UserProperty(second, Constants.OriginalGuidName));
        }
    }
}
