using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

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
