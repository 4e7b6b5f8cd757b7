/*
 * Shared constants for the import/export plugin: file-format version numbers, file and folder
 * names, user property keys, the earliest supported Tekla version, and a helper that builds the
 * material recognition file path.
 */
using System;
using System.IO;

namespace TeklaApiDLL {
    static class Constants {
        internal const int FileVersionTAE = 16;
        internal const int FileVersionTAEMajor = 16;
        internal const int FileVersionTAEMinor = 1;
        internal const int FileVersionATE = 7;

        internal const string PluginName = "AxisVM Import & Export";
        internal const string FilesDir = "AxisVM";
        internal const string MaterialFileName = "MaterialsFromAxisVM.lis";
        internal const string ProfileFileName = "ProfilesFromAxisVM.lis";
        /// <summary>
        /// Keys of the user properties that ElementData reads and writes on model parts to keep a
        /// stable GUID.
        /// </summary>
        internal const string WorkflowGuidName = "AXISVM_GUID";
        internal const string OriginalGuidName = "ORIGINAL_GUID";
        internal const string MaterialRecognitionFileName = "MaterialRecognition.json";
        internal const string MaterialSettingsFormFileName = "MaterialSettingsForm.json";

        internal const int FirstSupportedTeklaVersion = 2019;

        /// <summary>
        /// Combines the roaming application data folder with a fixed subfolder, creates that folder
        /// when it is absent, and returns the JSON file path. The file itself is not created.
        /// </summary>
        internal static string GetMaterialRecognitionFilePath()
        {
            string parent = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "AxisVM\\TeklaApi");
            Directory.CreateDirectory(parent);
            return Path.Combine(parent, MaterialRecognitionFileName);
        }
    }
}
