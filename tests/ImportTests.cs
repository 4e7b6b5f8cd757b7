using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Tekla.Structures.Model;
using Xunit;
using TSC = Tekla.Structures.Catalogs;

namespace TeklaApiDLL.Tests
{
    /// <summary>
    /// Import of AxisVM files built by ImportFile, in Overwrite mode, driven as the plug-in's
    /// dialog drives it. Dialogs (the material mapping, the error messages) are shown on the test
    /// thread; a Windows Forms timer made on that thread ticks inside their modal loop and closes them.
    /// </summary>
    public class ImportTests
    {
        private static readonly Importable[] All =
            { Importable.Columns, Importable.Beams, Importable.Walls, Importable.SlabsAndPlates, Importable.Supports, Importable.Reinforcement };

        /// <summary>The model file of the last RunImport.</summary>
        private string modelPath;

        /// <summary>
        /// Imports the file on a new empty model in a scratch folder (also the working directory,
        /// where the import writes its .lis files). In the material dialog S235 is mapped to
        /// S235JR and Fancy is created; the names the dialog offers go to <paramref name="offered"/>.
        /// Unexpected dialogs are closed and listed there too. Returns the importer (disposed) for
        /// a look at what it kept.
        /// </summary>
        private ImportFromAxis RunImport(int version, Importable[] importables, List<string> offered = null, Func<string, string> write = null)
        {
            string dir = Fixture.NewScratchFolder(), cwd = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(dir);
            try
            {
                modelPath = Path.Combine(dir, "model.xml");
                File.WriteAllText(modelPath, "<TeklaModel lastId=\"0\"><Objects /></TeklaModel>");
                Model.Open(modelPath);
                string file = (write ?? (path => ImportFile.Write(path, version)))(Path.Combine(dir, "in.axs"));
                using (CloseForms(f => MapMaterials(f, offered ?? new List<string>())))
                using (var import = new ImportFromAxis(file))
                {
                    Assert.True(import.ValidateFile());
                    import.Init(new ImportOptions { modelHandling = ModelHandling.Overwrite, analysisModelName = "Model 1", editingTolerance = 0.01, fitWorkArea = true, filename = file },
                        new DefaultSupportParams(), importables.ToList());
                    import.Import(new BackgroundWorker { WorkerReportsProgress = true });
                    return import;
                }
            }
            finally { Directory.SetCurrentDirectory(cwd); }
        }

        /// <summary>A timer that offers each newly shown form once to <paramref name="handle"/> and
        /// closes it with OK.</summary>
        private static Timer CloseForms(Action<Form> handle)
        {
            var timer = new Timer { Interval = 100 };
            var seen = new HashSet<Form>();
            timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && seen.Add(f)).ToList())
                {
                    handle(form);
                    form.DialogResult = DialogResult.OK;
                }
            };
            timer.Start();
            return timer;
        }

        private static void MapMaterials(Form form, List<string> offered)
        {
            if (!(form is ImportMaterialSettings))
            {
                offered.Add("unexpected dialog: " + form.Text);
                return;
            }
            TreeView imported = (TreeView)form.Controls.Find("tvImportedMaterials", true)[0], tekla = (TreeView)form.Controls.Find("tvTeklaMaterials", true)[0];
            IEnumerable<TreeNode> Nodes(TreeView tree) => tree.Nodes.Cast<TreeNode>().SelectMany(g => g.Nodes.Cast<TreeNode>().Prepend(g));
            offered.AddRange(imported.Nodes.Cast<TreeNode>().SelectMany(g => g.Nodes.Cast<TreeNode>()).Select(n => n.Text));
            foreach (var (axis, teklaName) in new[] { ("S235", "S235JR"), ("Fancy", "Create new material") })
            {
                // Only unmapped (red) materials are mapped, as a user would; a material created by an
                // earlier import in this process is already mapped by its name.
                imported.SelectedNode = Nodes(imported).FirstOrDefault(n => n.Text == axis && n.ForeColor == System.Drawing.Color.Red);
                if (imported.SelectedNode == null) continue;
                tekla.SelectedNode = Nodes(tekla).First(n => n.Text == teklaName);
                ((Button)form.Controls.Find("btnApply", true)[0]).PerformClick();
            }
        }

        /// <summary>The objects of the model file that the import saved, read back from the file.</summary>
        private List<ModelObject> SavedObjects()
        {
            Assert.True(Model.Open(modelPath));
            var objects = new List<ModelObject>();
            var all = new Model().GetModelObjectSelector().GetAllObjects();
            while (all.MoveNext()) objects.Add(all.Current);
            return objects;
        }

        private static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

        private static string Guid(ModelObject o)
        {
            string value = null;
            o.GetUserProperty("AXISVM_GUID", ref value);
            return value;
        }

        private static string Line(Beam b) => $"{b.Name} {b.Class} {b.Profile.ProfileString} {b.Material.MaterialString} {b.StartPoint}-{b.EndPoint}";

        [Theory]
        [InlineData(7)]
        [InlineData(5)]
        public void OverwriteImportPutsTheFileIntoTheModel(int version)
        {
            var offered = new List<string>();
            RunImport(version, All, offered);
            Assert.Equal(new[] { "S235", "C30/37", "Fancy" }, offered);

            // The view's work area is fitted to the parts (pad footing bottom, strip footing side).
            var views = Tekla.Structures.Model.UI.ViewHandler.GetAllViews();
            Assert.True(views.MoveNext());
            Assert.Equal(-500, views.Current.WorkArea.MinPoint.Z, 3);
            Assert.Equal(10750, views.Current.WorkArea.MaxPoint.Y, 3);

            var objects = SavedObjects();
            var parts = objects.OfType<Part>().ToList();
            var beams = parts.OfType<Beam>().ToDictionary(b => Guid(b) == null ? b.Type.ToString() : Guid(b) + b.Profile.ProfileString, Line);
            Assert.Equal(new Dictionary<string, string>
            {
                [ImportFile.ColumnGuid + "HEA200"] = "COLUMN 13 HEA200 S235JR (0.000, 0.000, 0.000)-(0.000, 0.000, 3000.000)",
                [ImportFile.BeamGuid + "IPE300"] = "BEAM 6 IPE300 S235JR (0.000, 0.000, 3000.000)-(6000.000, 0.000, 3000.000)",
                [ImportFile.CompoundGuid + "2IPE200_PART1"] = "BEAM 6 2IPE200_PART1 Fancy (0.000, 2925.000, 3000.000)-(6000.000, 2925.000, 3000.000)",
                [ImportFile.CompoundGuid + "2IPE200_PART2"] = "BEAM 6 2IPE200_PART2 Fancy (0.000, 3075.000, 3000.000)-(6000.000, 3075.000, 3000.000)",
                [ImportFile.WallGuid + "3000*200"] = "PANEL 11 3000*200 C30/37 (0.000, 10000.000, 0.000)-(6000.000, 10000.000, 0.000)",
                ["PAD_FOOTING"] = "FOOTING 8 1500*1500 Concrete_Undefined (0.000, 0.000, -500.000)-(0.000, 0.000, 0.000)",
                ["STRIP_FOOTING"] = "FOOTING 8 500*1500 Concrete_Undefined (0.000, 10000.000, -250.000)-(6000.000, 10000.000, -250.000)",
            }, beams);

            var curved = parts.OfType<PolyBeam>().Single();
            Assert.Equal((ImportFile.CurvedGuid, "IPE300", "S235JR"), (Guid(curved), curved.Profile.ProfileString, curved.Material.MaterialString));
            Assert.Equal(new[] { "(0.000, 6000.000, 3000.000) 0", "(3000.000, 8250.000, 3000.000) 4999.9", "(6000.000, 6000.000, 3000.000) 0" },
                curved.Contour.ContourPoints.Cast<ContourPoint>().Select(p => $"{(Tekla.Structures.Geometry3d.Point)p} {p.Chamfer.X:0.###}"));

            var plate = parts.OfType<ContourPlate>().Single();
            Assert.Equal((ImportFile.PlateGuid, "SLAB", "PL200", "C30/37"), (Guid(plate), plate.Name, plate.Profile.ProfileString, plate.Material.MaterialString));
            Assert.Equal(4, plate.Contour.ContourPoints.Count);
            var hole = objects.OfType<BooleanPart>().Single();
            Assert.Equal((plate.Identifier.ID, "AXISVM_HOLE"), (hole.Father.Identifier.ID, hole.OperativePart.Name));

            // Every part from the file carries its workflow GUID and its own GUID.
            foreach (var part in parts.Where(p => Guid(p) != null))
            {
                string original = null;
                Assert.True(part.GetUserProperty("ORIGINAL_GUID", ref original));
                Assert.Equal(part.Identifier.GUID.ToString(), original);
            }
            Assert.Equal(2, parts.Count(p => Guid(p) == null));

            // Stirrups of the straight beam and bars of the plate: three each, 10 mm actual → size 8.
            var groups = objects.OfType<RebarGroup>().Select(g => $"{((Part)g.Father).Name} {g.Class} {g.Size} {g.Grade} {g.Spacings[0]}");
            Assert.Equal(new[] { "BEAM 4 8 B500B 3", "SLAB 2 8 B500B 3" }, groups.OrderBy(x => x));

            // The created material is in the catalog as a misc material; the user's mapping is
            // saved as a recognition.
            var fancy = new TSC.MaterialItem();
            Assert.True(fancy.Select("Fancy"));
            Assert.Equal((TSC.MaterialItem.MaterialItemTypeEnum.MATERIAL_MISC, 7e7), (fancy.Type, fancy.ModulusOfElasticity));
            var recognition = new MaterialRecognitionData(Constants.GetMaterialRecognitionFilePath()).List.Single(r => r.TeklaName == "S235JR");
            Assert.Equal(("S235", MaterialRecognitionType.User), (recognition.AxisMaterial.Name, recognition.RecognitionType));
        }

        /// <summary>Stirrups of an 8 m beam in three spacing zones (100, 200 and 100 mm) become a
        /// group per zone, each with the set's size, grade and bending radius.</summary>
        [Fact]
        public void ZonedStirrupsSplitIntoGroupsThatKeepSizeGradeAndRadius()
        {
            var at = Enumerable.Range(1, 10).Select(i => i * 0.1).Concat(Enumerable.Range(1, 30).Select(i => 1 + i * 0.2)).Concat(Enumerable.Range(0, 9).Select(i => 7.1 + i * 0.1));
            RunImport(7, new[] { Importable.Beams, Importable.Reinforcement }, write: path => ImportFile.Write(path, beamLength: 8, stirrupsAt: at.ToArray()));
            var groups = SavedObjects().OfType<RebarGroup>().Where(g => ((Part)g.Father).Name == "BEAM")
                .Select(g => $"{g.Spacings[0]} {g.Size} {g.Grade} {g.RadiusValues[0]} {g.StartPoint.X:0}-{g.EndPoint.X:0}");
            Assert.Equal(new[] { "10 8 B500B 20 100-1000", "30 8 B500B 20 1200-7000", "9 8 B500B 20 7100-7900" }, groups);
        }

        /// <summary>A wall standing on a level, whose bottom corners differ in Z by rounding noise,
        /// is laid along its bottom edge.</summary>
        [Fact]
        public void WallOnALevelIsLaidAlongItsBottomEdgeDespiteRoundingNoise()
        {
            RunImport(7, new[] { Importable.Walls }, write: path => ImportFile.Write(path, wallBase: 3, wallNoise: 1e-16));
            Assert.Equal("PANEL 11 3000*200 C30/37 (0.000, 10000.000, 3000.000)-(6000.000, 10000.000, 3000.000)", Line(SavedObjects().OfType<Beam>().Single()));
        }

        /// <summary>A plate whose edge is a half circle is imported with its outline.</summary>
        [Fact]
        public void PlateWithAHalfCircleEdgeIsImported()
        {
            RunImport(7, new[] { Importable.SlabsAndPlates }, write: path => ImportFile.Write(path, plateArcTop: 7));
            Assert.Equal(4, SavedObjects().OfType<ContourPlate>().Single().Contour.ContourPoints.Count);
        }

        /// <summary>Members whose end section differs get a tapered section: an IFB keeps its
        /// second flange width, and a rectangle of fractional size gets its parametric string with
        /// decimal points on a system that writes decimal commas.</summary>
        [Fact]
        public void TaperedMembersKeepTheirSectionsOnADecimalCommaSystem()
        {
            var frame = new ImportFile.Frame();
            frame.Sections["IFB 1"] = new[] { 0.2, 0.3, 0.2, 0.3, 0.01, 0.015, (int)ProfileType.IFB, 0.15 };
            frame.Sections["IFB 2"] = new[] { 0.2, 0.5, 0.2, 0.5, 0.01, 0.015, (int)ProfileType.IFB, 0.15 };
            frame.Sections["R 1"] = new[] { 0.0625, 0.3, 0.0625, 0.3, 0, 0, (int)ProfileType.Teglalap };
            frame.Sections["R 2"] = new[] { 0.0625, 0.4, 0.0625, 0.4, 0, 0, (int)ProfileType.Teglalap };
            frame.Bars.Add(new ImportFile.Bar { Guid = "ifb", Profile = "IFB 1", EndProfile = "IFB 2", Start = new[] { 0.0, 0, 3 }, End = new[] { 6.0, 0, 3 } });
            frame.Bars.Add(new ImportFile.Bar { Guid = "rectangle", Profile = "R 1", EndProfile = "R 2", Start = new[] { 0.0, 4, 3 }, End = new[] { 6.0, 4, 3 } });
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            ImportFromAxis import;
            try { import = RunImport(7, new[] { Importable.Beams }, write: path => ImportFile.Write(path, frame)); }
            finally { System.Threading.Thread.CurrentThread.CurrentCulture = culture; }

            var ifb = Field<List<ProfileImport>>(import, "profiles").Single(p => p.ProfileType == ProfileType.IFB && p.Parameters.ContainsKey("HEIGHT_2"));
            Assert.Equal((300, 500, 150), (ifb.Parameters["HEIGHT_1"], ifb.Parameters["HEIGHT_2"], ifb.Parameters["FLANGE_WIDTH_2"]));
            Assert.Contains("PRMDAS62.5*300-62.5*400-0*0", SavedObjects().OfType<Beam>().Select(b => b.Profile.ProfileString));
        }

        /// <summary>Parallel plate bars of three evenly changing lengths become one tapered group
        /// (first and last shape) that keeps the bars' size and grade.</summary>
        [Fact]
        public void PlateBarsOfChangingLengthFormATaperedGroupOfTheirSizeAndGrade()
        {
            var bars = new[] { 5.5, 5.0, 4.5 }.Select((x, i) => new[] { new[] { 0.5, 0.5 + i * 0.5, 3.05 }, new[] { x, 0.5 + i * 0.5, 3.05 } }).ToArray();
            RunImport(7, new[] { Importable.SlabsAndPlates, Importable.Reinforcement }, write: path => ImportFile.Write(path, plateBars: bars));
            var group = SavedObjects().OfType<RebarGroup>().Single();
            Assert.Equal(("8", "B500B", 2), (group.Size, group.Grade, group.Polygons.Count));
        }

        /// <summary>A later version and a wrong second number are refused with their message; so
        /// is a file that ends inside the header. The message box is closed by the timer; its text
        /// is read from Mono's message box form.</summary>
        [Theory]
        [InlineData(7, 1, 0, null)]
        [InlineData(8, 1, 0, "Incorrect file version!\nPlease update the Tekla Interface plugin.")]
        [InlineData(7, 2, 0, "Incorrect file format!")]
        [InlineData(7, 1, 30, "Incorrect file format!")]
        public void ValidateFileRefusesBadFilesWithTheirMessage(int version, int magic, int truncateTo, string message)
        {
            string file = ImportFile.Write(Path.Combine(Fixture.NewScratchFolder(), "in.axs"), version, magic);
            if (truncateTo > 0)
                using (var fs = File.OpenWrite(file)) fs.SetLength(truncateTo);
            var shown = new List<string>();
            using (CloseForms(f => shown.Add(f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(f) as string)))
            using (var import = new ImportFromAxis(file))
            {
                Assert.Equal(message == null, import.ValidateFile());
                if (message == null)
                    Assert.Equal("Import test", import.ProjectInfo.ProjectName);
            }
            Assert.Equal(message == null ? new string[0] : new[] { message }, shown);
        }

        /// <summary>Unchecked categories are left out, with their reinforcement, supports and the
        /// materials only they use.</summary>
        [Fact]
        public void UncheckedImportablesAreLeftOut()
        {
            var offered = new List<string>();
            RunImport(7, new[] { Importable.Columns, Importable.SlabsAndPlates }, offered);
            Assert.Equal(new[] { "S235", "C30/37" }, offered);
            var objects = SavedObjects();
            Assert.Equal(new[] { "COLUMN", "SLAB" }, objects.OfType<Part>().Select(p => p.Name));
            Assert.Empty(objects.OfType<Reinforcement>());
        }

        /// <summary>The compound section (profile 2) becomes two part profiles appended at the end;
        /// it is removed and IPE 300 (profile 3) moves to 2, so each member keeps its section.</summary>
        [Fact]
        public void CompoundProfilesAreSplitAndLaterIndexesShift()
        {
            var import = RunImport(7, new[] { Importable.Columns, Importable.Beams });
            var profiles = Field<List<ProfileImport>>(import, "profiles");
            Assert.Equal(new[] { "", "HEA200", "IPE300", "2IPE200_PART1", "2IPE200_PART2" }, profiles.Select(p => p.Name));
            Assert.Equal(new[] { "HEA200", "IPE300", "IPE300", "2IPE200_PART1", "2IPE200_PART2" },
                Field<List<LinearElementImport>>(import, "linearElements").Select(e => profiles[e.ProfileIndex].Name));
        }

        /// <summary>Materials keep their 1-based file index after unused ones are removed, and
        /// elements find theirs by that index, not by list position.</summary>
        [Fact]
        public void MaterialsKeepTheirFileIndexWhenUnusedOnesAreRemoved()
        {
            var import = RunImport(7, new[] { Importable.Beams });
            Assert.Equal(new[] { (0, ""), (1, "S235"), (3, "Fancy") }, Field<List<MaterialImport>>(import, "materials").Select(m => (m.MaterialIndex, m.Name)));
            Assert.Equal(new[] { "S235JR", "S235JR", "Fancy", "Fancy" }, SavedObjects().OfType<Part>().Select(p => p.Material.MaterialString));
        }
    }
}
