using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace TeklaApiDLL.Tests
{
    /// <summary>
    /// Shared set-up: a scratch folder per test class, the user's settings folder moved into it
    /// (the material recognition file lives there), and a copy of the stand-in's sample model.
    /// </summary>
    internal static class Fixture
    {
        internal static readonly string RepoRoot = FindRoot();

        private static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "stubs")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            return dir;
        }

        internal static string NewScratchFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "tekla-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(dir, "config"));
            return dir;
        }

        /// <summary>Opens a fresh copy of the sample model and returns its path.</summary>
        internal static string OpenSampleModel(string folder)
        {
            string path = Path.Combine(folder, "model.xml");
            File.Copy(Path.Combine(RepoRoot, "stubs", "Tekla", "SampleModel.xml"), path, true);
            Tekla.Structures.Model.Model.Open(path);
            return path;
        }

        /// <summary>Cuts a 2 × 2 m hole (nodes 801-804, edges 811-814) into the open sample model's
        /// slab area and gives the closing edges of both loops, 245 (106 -> 103) and 814
        /// ((2000, 3000) -> (2000, 1000)), the connectivity given; opens the model again.</summary>
        internal static void CutSlabHole(string modelPath, string connectivity)
        {
            var doc = XDocument.Load(modelPath);
            var model = doc.Root.Element("AnalysisModel");
            doc.Root.SetAttributeValue("lastId", 900);
            var corners = new[] { "2000 1000", "4000 1000", "4000 3000", "2000 3000" };
            model.AddFirst(corners.Select((c, i) => new XElement("Node", new XAttribute("id", 801 + i), new XAttribute("at", c + " 3000"),
                new XAttribute("support", "NONE NONE NONE NONE NONE NONE"), new XAttribute("springs", "0 0 0 0 0 0"))));
            var area = model.Descendants("Area").Single();
            area.Add(new XElement("Hole", new XAttribute("nodes", "801 802 803 804"), corners.Select((c, i) => new XElement("Edge", new XAttribute("id", 811 + i)))));
            foreach (var edge in area.Descendants("Edge").Where(x => (string)x.Attribute("id") == "245" || (string)x.Attribute("id") == "814"))
                edge.SetAttributeValue("connectivity", connectivity);
            doc.Save(modelPath);
            Tekla.Structures.Model.Model.Open(modelPath);
        }

        /// <summary>
        /// Answers the next modal dialog of type TForm that this thread shows: a timer of this
        /// thread, which ticks in the dialog's message loop, finds it, runs answer on it and stops.
        /// </summary>
        internal static void Answer<TForm>(Action<TForm> answer) where TForm : Form
        {
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                var form = Application.OpenForms.OfType<TForm>().FirstOrDefault(x => x.Visible);
                if (form == null)
                    return;
                timer.Stop();
                timer.Dispose();
                answer(form);
            };
            timer.Start();
        }

        internal static T Find<T>(Control form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }
    }
}
