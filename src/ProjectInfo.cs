/*
 * Project metadata written as nine strings, a constant 1.0 double and an optional preview image.
 */
using System.IO;

namespace TeklaApiDLL {
    struct ProjectInfo {
        internal string Address;
        internal string Name;
        internal string ModelName;
        internal string ClientName;
        internal string EndDate;
        internal string OrganizationDescription;
        internal string OrganizationName;
        internal string Status;
        internal string ProjectNumber;

        internal string PreviewPath;

        internal void WriteData(BinaryWriter bw) {
            Utils.WriteStr(Address, bw);
            Utils.WriteStr(Name, bw);
            Utils.WriteStr(ModelName, bw);
            Utils.WriteStr(ClientName, bw);
            Utils.WriteStr(EndDate, bw);
            Utils.WriteStr(OrganizationDescription, bw);
            Utils.WriteStr(OrganizationName, bw);
            Utils.WriteStr(Status, bw);
            Utils.WriteStr(ProjectNumber, bw);
            // The preview follows as an int byte length and the raw bytes, or a single 0 when no
            // path is set.
            bw.Write(1.0);

            // The preview file is deleted once copied, so a second call with the same path throws
            // when it tries to open the missing file.
            if (!string.IsNullOrEmpty(PreviewPath)) {
                using (FileStream fileStream = new FileStream(PreviewPath, FileMode.Open, FileAccess.Read)) {
                    bw.Write((int)fileStream.Length);
                    // Rewinds before copying, so the whole file is written after its length.
                    fileStream.Seek(0, SeekOrigin.Begin);
                    fileStream.CopyTo(bw.BaseStream);
                }
                File.Delete(PreviewPath);
            }
            else {
                bw.Write(0);
            }
        }
    }
}
