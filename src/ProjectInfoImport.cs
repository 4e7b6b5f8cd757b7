/*
 * Reads project metadata from a binary stream in one fixed order: a double, four strings through
 * Utils.ReadStr, a picture flag with optional image bytes, and a trailing flag.
 */
using System.IO;

namespace TeklaApiDLL
{
	class ProjectInfoImport
	{
		public string ProjectName { get; private set; }
		public string Engineer { get; private set; }
		public string Comment { get; private set; }
		public System.Drawing.Bitmap ScreenShot { get; private set; }

        public bool HasPicture { get; private set; }

        double date;
		string axisVersion;
        bool workflowCompatible;
        System.IO.MemoryStream screenshotStream; // keep the stream alive for the lifetime of the Bitmap

        internal void ReadData(BinaryReader br)
		{
			date = br.ReadDouble();
			axisVersion = Utils.ReadStr(br);
			ProjectName = Utils.ReadStr(br);
			Engineer = Utils.ReadStr(br);
			Comment = Utils.ReadStr(br);
            HasPicture = br.ReadBoolean();
            if (HasPicture)
			    {
				    var pictureLength = br.ReadInt32();
				    if (pictureLength > 0)
				    {
					    // Rejects a declared picture size larger than the bytes left before
					    // allocating; for example, 500 claimed with 200 remaining throws.
					    if (pictureLength > br.BaseStream.Length - br.BaseStream.Position)
						    throw new EndOfStreamException();
					    screenshotStream = new MemoryStream(br.ReadBytes(pictureLength));
					    screenshotStream.Position = 0;
					    ScreenShot = new System.Drawing.Bitmap(screenshotStream);
				    }
			    }
            
			// Read whether or not a picture was present, so the image bytes must be consumed
			// first.
			workflowCompatible = br.ReadBoolean();
		}
    }
}
