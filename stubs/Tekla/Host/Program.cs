// Stand-in for Tekla Structures' part of starting the plug-in: it opens the model file named on the
// command line, shows the plug-in's dialog and ends when the dialog closes. It is not Tekla's code.
using System;
using System.Windows.Forms;
using Tekla.Structures.Model;

namespace Host
{
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("Usage: Host.exe <model file>");
                return 2;
            }
            if (!Model.Open(args[0]))
            {
                Console.Error.WriteLine("Cannot open the model file: " + args[0]);
                return 1;
            }
            Application.EnableVisualStyles();
            Application.Run(new TeklaApiDLL.PluginForm());
            return 0;
        }
    }
}
