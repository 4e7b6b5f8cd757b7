/*
 * Parses an exported exchange file with a BinaryReader in UTF-16, asserting each section's tag and
 * order and collecting counts, header GUIDs, hinge end points and a few fields per record for the
 * tests to check. The constructor walks the sections strictly in sequence, and Framed reads only
 * the front of each length-prefixed record before seeking to its stated end. Unread record tails
 * are therefore skipped, but a wrong record length misplaces every read that follows, and the last
 * assertion fails if bytes remain unread.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Xunit;

namespace TeklaApiDLL.Tests
{
    /// <summary>
    /// Reads an exported exchange file section by section, in the layout ExportToAxis writes, and
    /// keeps what the tests look at. Every framed record must take exactly its length.
    /// </summary>
    internal class ExportFile
    {
        internal class Record
        {
            internal int Tag, Category;
            internal string Id, Name, Material;
            internal long Length;
            internal bool Brep;
            /// <summary>The point count of a brep's two-point axis block.</summary>
            internal int AxisCount;
        }

        internal bool Workflow;
        internal List<string> HeaderGuids = new List<string>();
        /// <summary>
        /// EdgeHinges stays -1 when the file ends before section 7, which the version tests read as
        /// no hinge section.
        /// </summary>
        internal int Points, Levels, Combinations, EdgeHinges = -1;
        /// <summary>Each edge hinge's start and end point (m), six coordinates.</summary>
        internal List<double[]> HingeEnds = new List<double[]>();
        internal List<Record> Elements = new List<Record>(), Supports = new List<Record>(), LoadCases = new List<Record>(), Links = new List<Record>();

        internal ExportFile(string path)
        {
            using (var br = new BinaryReader(File.OpenRead(path), Encoding.Unicode))
            {
                // The five leading integers must match exactly, so any other header layout fails
                // at once.
                Assert.Equal(new[] { 0, 16, 16, 1, 1 }, new[] { br.ReadInt32(), br.ReadInt32(), br.ReadInt32(), br.ReadInt32(), br.ReadInt32() });
                br.ReadBoolean(); br.ReadInt32(); br.ReadBoolean();
                Workflow = br.ReadBoolean();
                // Each header entry is a string, a GUID string kept in HeaderGuids and a flag; a
                // count of zero leaves HeaderGuids empty.
                for (int i = br.ReadInt32(); i > 0; i--)
                {
                    Utils.ReadStr(br);
                    HeaderGuids.Add(Utils.ReadStr(br));
                    br.ReadBoolean();
                }
                for (int i = 0; i < 9; i++)
                    Utils.ReadStr(br);
                br.ReadDouble();
                br.ReadBytes(br.ReadInt32());

                Assert.Equal(1, br.ReadInt32());
                Points = br.ReadInt32();
                // Every point takes 40 bytes, three doubles and four integers, so 8 points skip
                // 320 bytes.
                br.ReadBytes(Points * (3 * 8 + 4 * 4));

                Assert.Equal(2, br.ReadInt32());
                Levels = br.ReadInt32();
                for (int i = 0; i < Levels; i++)
                {
                    Utils.ReadStr(br); Utils.ReadStr(br); Utils.ReadStr(br); br.ReadDouble();
                }

                Assert.Equal(3, br.ReadInt32());
                // Records tagged 3 go to Elements; every other tag is filed under Supports.
                for (int i = br.ReadInt32(); i > 0; i--)
                {
                    int tag = br.ReadInt32();
                    (tag == 3 ? Elements : Supports).Add(Framed(br, tag));
                }

                Assert.Equal(5, br.ReadInt32());
                Combinations = br.ReadInt32();
                for (int i = 0; i < Combinations; i++)
                    Framed(br, 0);
                // Load cases follow the combinations with their own count, and the section must
                // close with a zero.
                for (int i = br.ReadInt32(); i > 0; i--)
                    LoadCases.Add(Framed(br, 0));
                Assert.Equal(0, br.ReadInt32());

                Assert.Equal(6, br.ReadInt32());
                for (int i = br.ReadInt32(); i > 0; i--)
                {
                    // Each link carries its own tag 6 in addition to the section tag read above.
                    Assert.Equal(6, br.ReadInt32());
                    Links.Add(Framed(br, 6));
                }

                // Section 7 is optional: it is read only when bytes remain after the links.
                if (br.BaseStream.Position < br.BaseStream.Length)
                {
                    Assert.Equal(7, br.ReadInt32());
                    EdgeHinges = br.ReadInt32();
                    for (int i = 0; i < EdgeHinges; i++)
                    {
                        br.ReadInt32(); Utils.ReadStr(br); Utils.ReadStr(br); br.ReadInt32();
                        br.ReadInt32(); br.ReadByte();
                        // Each hinge must hold exactly two end points; their six doubles are kept,
                        // then 72 further bytes are skipped.
                        Assert.Equal(2, br.ReadInt32());
                        HingeEnds.Add(new[] { br.ReadDouble(), br.ReadDouble(), br.ReadDouble(), br.ReadDouble(), br.ReadDouble(), br.ReadDouble() });
                        br.ReadBytes(6 * 12);
                    }
                }
                // Fails if any bytes remain unread after the last section.
                Assert.Equal(br.BaseStream.Length, br.BaseStream.Position);
            }
        }

        /// <summary>Reads a length-framed record and the start of its body.</summary>
        private static Record Framed(BinaryReader br, int tag)
        {
            var record = new Record { Tag = tag, Length = br.ReadInt64() };
            // The end is measured from just after the eight-byte length, so Length counts only the
            // body.
            long end = br.BaseStream.Position + record.Length;
            // Tag 4 and tag 0 records carry extra leading fields before the shared category, ID
            // and name.
            if (tag == 4)
            {
                br.ReadInt32();
                Utils.ReadStr(br);
            }
            else if (tag == 0)
            {
                br.ReadInt32();
            }
            record.Category = br.ReadInt32();
            record.Id = Utils.ReadStr(br);
            record.Name = Utils.ReadStr(br);
            br.ReadInt32();
            if (tag == 3)
            {
                br.ReadBoolean(); record.Brep = br.ReadBoolean();
                // The material is read only when both flags are true; && skips the second flag
                // when the first is false, and the position is reset to the end below either way.
                if (br.ReadBoolean() && br.ReadBoolean())
                    record.Material = Utils.ReadStr(br);
            }
            if (record.Brep)
            {
                // The axis count is the integer just before two 24-byte points at the body's end:
                // for a body ending at offset 500 it is read at 448.
                br.BaseStream.Position = end - 2 * 24 - 4;
                record.AxisCount = br.ReadInt32();
            }
            br.BaseStream.Position = end;
            return record;
        }
    }
}
