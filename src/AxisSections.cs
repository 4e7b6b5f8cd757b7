/*
 * Reads a section catalog from an embedded XML resource and answers lookups over its three levels:
 * type nodes under the root (TypeName and TypeID attributes), subtype nodes under each type
 * (SubTypeName), and section nodes under each subtype (SectionName). The document is parsed once
 * in the constructor and kept in fData, which every method reads. The list-filling methods address
 * types and subtypes by child position. The name lookup instead matches types by their numeric
 * TypeID.
 */
using System.Collections.Generic;
using System.Xml;
using TeklaApiDLL.Properties;

namespace TeklaApiDLL
{
    internal class AxisSections
    {
        /// <summary>
        /// Parsed catalog shared by all lookups; each method returns false or an empty string when
        /// it is null.
        /// </summary>
        public XmlDocument fData;

        internal AxisSections()
        {
            fData = new XmlDocument();
            // Parsing happens here, so malformed resource XML makes construction throw rather than
            // failing later inside a lookup.
            fData.LoadXml(Resources.Axissections);
        }

        /// <summary>
        /// Adds each type node's name to the list, which is appended to and not cleared. Every
        /// node must have a TypeName attribute.
        /// </summary>
        internal bool GetTypes(ref List<string> names)
        {
            if (fData == null) return false;

            // A root with no children yields false and leaves the list untouched.
            if (fData.DocumentElement.ChildNodes.Count > 0)
            {
                XmlNode Node = fData.DocumentElement.ChildNodes[0];
                while (Node != null)
                {
                    names.Add(Node.Attributes["TypeName"].Value);
                    Node = Node.NextSibling;
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Appends the SubTypeName of every subtype under the type at child position Index, which
        /// is a position and not a TypeID. A type with no subtypes still returns true with nothing
        /// added.
        /// </summary>
        internal bool GetSubtypes(int Index, ref List<string> names)
        {
            if (fData == null) return false;

            if (fData.DocumentElement.ChildNodes.Count > 0)
            {
                XmlNode Node = fData.DocumentElement.ChildNodes[Index].ChildNodes[0];
                while (Node != null)
                {
                    names.Add(Node.Attributes["SubTypeName"].Value);
                    Node = Node.NextSibling;
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Finds the subtype holding a section named Name inside the type whose TypeID parses to
        /// MainType, comparing names exactly. For example, with MainType 2, where type 2 holds
        /// subtype A (sections X, Y) and subtype B (section Z), Name Z returns B. Returns an empty
        /// string when nothing matches.
        /// </summary>
        internal string GetSubtypeOfName(string Name, int MainType)
        {
            if (fData == null) return "";

            if (fData.DocumentElement.ChildNodes.Count > 0)
            {
                XmlNode Node = fData.DocumentElement.ChildNodes[0];
                while (Node != null)
                {
                    int Index = -1;
                    // Types whose TypeID is not an integer are skipped.
                    if (int.TryParse(Node.Attributes["TypeID"].Value, out Index))
                    {
                        if (Index == MainType)
                        {
                            if (Node.ChildNodes.Count > 0)
                            {
                                XmlNode SubNode = Node.ChildNodes[0];
                                int SubIndex = 0;
                                while (SubNode != null)
                                {
                                    if (SubNode.ChildNodes.Count > 0)
                                    {
                                        XmlNode SectionNode = SubNode.ChildNodes[0];
                                        while (SectionNode != null)
                                        {
                                            if (SectionNode.Attributes["SectionName"].Value == Name)
                                            {
                                                return SubNode.Attributes["SubTypeName"].Value;
                                            }
                                            SectionNode = SectionNode.NextSibling;
                                        }
                                    }
                                    SubNode = SubNode.NextSibling;
                                    SubIndex++;
                                }
                            }
                            // The search ends at the first type with a matching TypeID, even if a
                            // later type shares that ID.
                            return "";
                        }

                        Node = Node.NextSibling;
                        continue;
                    }
                    Node = Node.NextSibling;
                }

                return "";
            }

            return "";
        }

        /// <summary>
        /// Appends the section names of the subtype at position SubTypeIndex within the type at
        /// position TypeIndex; both indexes are child positions.
        /// </summary>
        internal bool GetSections(int TypeIndex, int SubTypeIndex, ref List<string> names)
        {
            if (fData == null) return false;

            if (fData.DocumentElement.ChildNodes.Count > 0)
            {
                XmlNode Node = fData.DocumentElement.ChildNodes[TypeIndex].ChildNodes[SubTypeIndex].ChildNodes[0];
                while (Node != null)
                {
                    names.Add(Node.Attributes["SectionName"].Value);
                    Node = Node.NextSibling;
                }
                return true;
            }

            return false;
        }
    }
}
