// Stand-in for Tekla Structures, written only from the calls that the TeklaApiDLL plug-in makes.
// It is not Tekla's code nor Tekla's file format: a plain XML model file (see SampleModel.xml) that
// Model.Open reads and Model.CommitChanges writes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Tekla.Structures.Analysis;
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures.Model
{
    /// <summary>
    /// Stands in for what the running Tekla Structures process does for a plug-in. In Tekla
    /// Structures the model stays inside that process and the plug-in reaches it through the API,
    /// never by parsing a file itself. Here the plug-in's own process reads the whole model into
    /// memory from one XML file, analysis models included. That file is written back by saving a
    /// sibling .tmp file and then moving it over the original.
    /// </summary>
    internal static class ModelFile
    {
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        // ---------------------------------------------------------------- small helpers

        private static string Num(double value) { return value.ToString("R", Inv); }

        private static double Num(string text) { return double.Parse(text, NumberStyles.Float, Inv); }

        private static string Pt(Point p) { return p == null ? "" : Num(p.X) + " " + Num(p.Y) + " " + Num(p.Z); }

        private static Point Pt(string text)
        {
            double[] v = Nums(text);
            return new Point(v[0], v[1], v[2]);
        }

        private static Vector Vec(string text) { return new Vector(Pt(text)); }

        private static double[] Nums(string text)
        {
            return (text ?? "").Split(new[] { ' ', '\t', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries).Select(Num).ToArray();
        }

        private static string Nums(IEnumerable<double> values) { return string.Join(" ", values.Select(Num)); }

        private static T En<T>(string text, T fallback) where T : struct
        {
            return text != null && Enum.TryParse(text, out T value) ? value : fallback;
        }

        private static T[] Ens<T>(string text, int count, T fallback) where T : struct
        {
            string[] words = (text ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            return Enumerable.Range(0, count).Select(i => i < words.Length ? En(words[i], fallback) : fallback).ToArray();
        }

        private static double[] Fixed(double[] values, int count)
        {
            return Enumerable.Range(0, count).Select(i => i < values.Length ? values[i] : 0.0).ToArray();
        }

        private static string A(XElement e, string name, string fallback = null)
        {
            return (string)e.Attribute(name) ?? fallback;
        }

        private static double D(XElement e, string name, double fallback = 0)
        {
            string text = A(e, name);
            return text == null ? fallback : Num(text);
        }

        private static int I(XElement e, string name)
        {
            string text = A(e, name);
            return text == null ? 0 : int.Parse(text, Inv);
        }

        /// <summary>Reads IDs; an object with no id gets a new one after the highest seen.</summary>
        private sealed class Reader
        {
            internal readonly ModelData Data = new ModelData();
            private readonly List<Action> fixes = new List<Action>();

            internal Identifier Id(XElement e, bool withGuid)
            {
                int id = I(e, "id");
                string guid = A(e, "guid");
                Guid parsed = guid != null ? Guid.Parse(guid) : (withGuid ? Guid.NewGuid() : Guid.Empty);
                if (id == 0)
                {
                    Identifier fresh = null;
                    fixes.Add(() => { Identifier made = Data.NewIdentifier(); fresh.ID = made.ID; if (!withGuid) fresh.GUID = Guid.Empty; });
                    fresh = new Identifier(0, parsed);
                    return fresh;
                }
                Data.LastId = Math.Max(Data.LastId, id);
                return new Identifier(id, parsed);
            }

            internal void Later(Action action) { fixes.Add(action); }

            internal void Finish()
            {
                foreach (Action fix in fixes)
                    fix();
            }
        }

        // ---------------------------------------------------------------- load

        internal static ModelData Load(string path)
        {
            if (!File.Exists(path))
                return null;
            XElement root = XDocument.Load(path).Root;
            Reader r = new Reader();
            ModelData data = r.Data;
            data.Path = Path.GetFullPath(path);
            data.LastId = I(root, "lastId");

            XElement project = root.Element("ProjectInfo");
            if (project != null)
            {
                data.ProjectInfo.Name = A(project, "Name", "");
                data.ProjectInfo.Address = A(project, "Address", "");
                data.ProjectInfo.EndDate = A(project, "EndDate", "");
                data.ProjectInfo.ProjectNumber = A(project, "ProjectNumber", "");
            }
            XElement info = root.Element("ModelInfo");
            if (info != null)
            {
                data.ModelInfo.ModelName = A(info, "ModelName", "");
                data.ModelInfo.CurrentPhase = I(info, "CurrentPhase");
            }

            foreach (XElement e in root.Element("Objects")?.Elements() ?? Enumerable.Empty<XElement>())
            {
                ModelObject o = ReadObject(e, r);
                if (o != null)
                    data.Objects.Add(o);
            }
            // Fathers of booleans and rebars are the stored objects named by their owner ids.
            foreach (ModelObject o in data.Objects)
            {
                ModelObject father = o.OwnerId == null ? null : data.Find(o.OwnerId.ID);
                if (o is Boolean b) b.Father = father;
                if (o is Reinforcement rebar) rebar.Father = father;
            }

            foreach (XElement e in root.Elements("AnalysisModel"))
                data.AnalysisModels.Add(ReadAnalysisModel(e, r));
            r.Finish();
            return data;
        }

        private static ModelObject ReadObject(XElement e, Reader r)
        {
            ModelObject o;
            switch (e.Name.LocalName)
            {
                case "Grid":
                    o = new Grid { CoordinateZ = A(e, "coordinateZ", "0.00"), LabelZ = A(e, "labelZ", "+0") };
                    break;
                case "Beam":
                    o = new Beam(En(A(e, "type"), Beam.BeamTypeEnum.BEAM)) { StartPoint = Pt(A(e, "start")), EndPoint = Pt(A(e, "end")) };
                    break;
                case "Brep":
                    o = new Brep { StartPoint = Pt(A(e, "start")), EndPoint = Pt(A(e, "end")) };
                    break;
                case "PolyBeam":
                    PolyBeam poly = new PolyBeam();
                    foreach (ContourPoint p in ReadContour(e)) poly.AddContourPoint(p);
                    o = poly;
                    break;
                case "ContourPlate":
                    ContourPlate plate = new ContourPlate();
                    foreach (ContourPoint p in ReadContour(e)) plate.AddContourPoint(p);
                    o = plate;
                    break;
                case "Component":
                    o = new Component();
                    break;
                case "CustomPart":
                    o = new CustomPart();
                    break;
                case "BooleanPart":
                    BooleanPart boolean = new BooleanPart();
                    XElement operative = e.Element("OperativePart")?.Elements().FirstOrDefault();
                    if (operative != null)
                        boolean.OperativePart = (Part)ReadObject(operative, r);
                    o = boolean;
                    break;
                case "RebarGroup":
                    RebarGroup group = new RebarGroup
                    {
                        Size = A(e, "size", ""),
                        StartPoint = Pt(A(e, "start", "0 0 0")),
                        EndPoint = Pt(A(e, "end", "0 0 0")),
                        SpacingType = En(A(e, "spacingType"), BaseRebarGroup.RebarGroupSpacingTypeEnum.SPACING_TYPE_UNDEFINED),
                    };
                    foreach (double v in Nums(A(e, "spacings"))) group.Spacings.Add(v);
                    foreach (XElement polygon in e.Elements("Polygon")) group.Polygons.Add(ReadPolygon(polygon));
                    o = group;
                    break;
                case "SingleRebar":
                    SingleRebar single = new SingleRebar { Size = A(e, "size", "") };
                    XElement onePolygon = e.Element("Polygon");
                    if (onePolygon != null) single.Polygon = ReadPolygon(onePolygon);
                    o = single;
                    break;
                default:
                    return null;
            }

            bool nested = e.Parent?.Name.LocalName == "OperativePart";
            o.Identifier = nested ? new Identifier(I(e, "id"), A(e, "guid") != null ? Guid.Parse(A(e, "guid")) : Guid.Empty) : r.Id(e, true);
            if (A(e, "owner") != null)
                o.OwnerId = new Identifier(I(e, "owner"));
            foreach (XElement property in e.Elements("UserProperty"))
                o.UserProperties[A(property, "name")] = A(property, "value", "");

            if (o is Part part)
            {
                part.Name = A(e, "name", "");
                part.Class = A(e, "class", "");
                part.Profile.ProfileString = A(e, "profile", "");
                part.Material.MaterialString = A(e, "material", "");
                XElement position = e.Element("Position");
                if (position != null)
                {
                    part.Position.Depth = En(A(position, "depth"), Position.DepthEnum.MIDDLE);
                    part.Position.Plane = En(A(position, "plane"), Position.PlaneEnum.MIDDLE);
                    part.Position.Rotation = En(A(position, "rotation"), Position.RotationEnum.TOP);
                    part.Position.DepthOffset = D(position, "depthOffset");
                    part.Position.PlaneOffset = D(position, "planeOffset");
                    part.Position.RotationOffset = D(position, "rotationOffset");
                }
            }
            if (o is Reinforcement reinforcement)
            {
                reinforcement.Name = A(e, "name", "");
                reinforcement.Class = I(e, "class");
                reinforcement.Grade = A(e, "grade", "");
                foreach (double v in Nums(A(e, "radiusValues"))) reinforcement.RadiusValues.Add(v);
            }
            return o;
        }

        private static IEnumerable<ContourPoint> ReadContour(XElement e)
        {
            return e.Elements("Point").Select(p => new ContourPoint(Pt(A(p, "at")),
                new Chamfer(D(p, "chamferX"), D(p, "chamferY"), En(A(p, "chamfer"), Chamfer.ChamferTypeEnum.CHAMFER_NONE)))).ToList();
        }

        private static Polygon ReadPolygon(XElement e)
        {
            Polygon polygon = new Polygon();
            foreach (XElement p in e.Elements("Point")) polygon.Points.Add(Pt(A(p, "at")));
            return polygon;
        }

        private static AnalysisMaterial ReadMaterial(XElement e)
        {
            return new AnalysisMaterial
            {
                Name = A(e, "name", ""),
                MaterialType = En(A(e, "type"), AnalysisMaterial.MaterialTypeEnum.MATERIAL_UNKNOWN),
                Density = D(e, "density"),
                ModulusOfElasticity = D(e, "modulusOfElasticity"),
                PoissonsRatio = D(e, "poissonsRatio"),
                ThermalDilatation = D(e, "thermalDilatation"),
                DampingFactor = D(e, "dampingFactor"),
            };
        }

        private static AnalysisConnectivity ReadConnectivity(XElement e)
        {
            AnalysisConnectivity c = new AnalysisConnectivity();
            if (e == null)
                return c;
            c.Connectivity = Ens(A(e, "connectivity"), 6, AnalysisConnectivity.ConnectivityEnum.FIXED);
            c.Spring = Fixed(Nums(A(e, "springs")), 6);
            return c;
        }

        private static AnalysisModel ReadAnalysisModel(XElement e, Reader r)
        {
            AnalysisModel model = new AnalysisModel { ID = r.Id(e, false), AnalysisModelName = A(e, "name", "") };
            string name = model.AnalysisModelName;
            Dictionary<int, AnalysisNode> nodes = new Dictionary<int, AnalysisNode>();
            Func<int, AnalysisNode> node = id =>
            {
                if (!nodes.TryGetValue(id, out AnalysisNode found))
                    throw new InvalidDataException("Analysis model '" + name + "' has no node " + id + ".");
                return found;
            };
            Func<string, List<AnalysisPosition>> positions = text =>
                Nums(text).Select(id => new AnalysisPosition { Node = node((int)id), AnalysisModelName = name }).ToList();
            Func<XElement, Identifier> ident = x => { Identifier id = r.Id(x, false); return id; };

            foreach (XElement x in e.Elements("Node"))
            {
                AnalysisNode n = new AnalysisNode
                {
                    ID = ident(x),
                    AnalysisModelName = name,
                    Position = Vec(A(x, "at")),
                    IsUserSupport = A(x, "isUserSupport") == "true",
                };
                n.Support.Support = Ens(A(x, "support"), 6, AnalysisSupport.SupportEnum.NONE);
                n.Support.Spring = Fixed(Nums(A(x, "springs")), 6);
                if (A(x, "csAxisX") != null)
                    n.CoordinateSystem = new CoordinateSystem(Pt(A(x, "csOrigin", "0 0 0")), Vec(A(x, "csAxisX")), Vec(A(x, "csAxisY")));
                model.Nodes.Add(n);
                if (x.Attribute("id") != null)
                    nodes[n.ID.ID] = n;
            }

            foreach (XElement x in e.Elements("Part"))
            {
                AnalysisPart part = new AnalysisPart
                {
                    ID = ident(x),
                    AnalysisModelName = name,
                    PartID = new Identifier(I(x, "partId")),
                    PartType = En(A(x, "type"), AnalysisPart.PartTypeEnum.POINT),
                    UpDirection = Vec(A(x, "upDirection", "0 0 1")),
                };
                part.AnalysisPartAreaAttributes.AreaSupportType = En(A(x, "areaSupportType"), AnalysisPartAreaAttributes.AreaSupportTypeEnum.NONE);
                if (x.Element("Material") != null)
                    part.Material = ReadMaterial(x.Element("Material"));
                part.AnalysisPartBarAttributes.BarStartCondition.Connectivity = ReadConnectivity(x.Element("BarStart"));
                part.AnalysisPartBarAttributes.BarEndCondition.Connectivity = ReadConnectivity(x.Element("BarEnd"));

                foreach (XElement b in x.Elements("Bar"))
                {
                    AnalysisBar bar = new AnalysisBar
                    {
                        ID = ident(b),
                        AnalysisModelName = name,
                        FatherObjectID = new Identifier(part.PartID.ID),
                        Positions = positions(A(b, "nodes")),
                        CardinalPoint = En(A(b, "cardinalPoint"), AnalysisBar.CardinalPointEnum.MiddleCenter),
                        Material = b.Element("Material") != null ? ReadMaterial(b.Element("Material")) : part.Material,
                    };
                    bar.Curvature.Radius = D(b, "radius");
                    bar.Curvature.RadiusDirection = Vec(A(b, "radiusDirection", "0 0 0"));
                    foreach (XElement m in b.Elements("Member"))
                    {
                        AnalysisMember member = new AnalysisMember { ID = ident(m), AnalysisModelName = name };
                        member.FatherObjectID = new Identifier(A(m, "father") != null ? I(m, "father") : part.PartID.ID);
                        if (A(m, "father2") != null)
                            member.FatherObject2ID = new Identifier(I(m, "father2"));
                        else
                            r.Later(() => member.FatherObject2ID = new Identifier(bar.ID.ID));
                        bar.Members.Add(member);
                    }
                    part.AnalysisBars.Add(bar);
                }

                foreach (XElement a in x.Elements("Area"))
                {
                    AnalysisArea area = new AnalysisArea
                    {
                        ID = ident(a),
                        AnalysisModelName = name,
                        FatherObjectID = new Identifier(part.PartID.ID),
                        Thickness = D(a, "thickness"),
                        Material = a.Element("Material") != null ? ReadMaterial(a.Element("Material")) : part.Material,
                    };
                    Func<XElement, AnalysisAreaPolygon> polygon = p =>
                    {
                        AnalysisAreaPolygon result = new AnalysisAreaPolygon { Positions = positions(A(p, "nodes")) };
                        List<XElement> edges = p.Elements("Edge").ToList();
                        // Edge i runs from position i to the next one; missing edges are fully connected.
                        for (int i = 0; i < result.Positions.Count; i++)
                        {
                            XElement edge = i < edges.Count ? edges[i] : new XElement("Edge");
                            result.edges.Add(new AnalysisEdge { ID = ident(edge), AnalysisModelName = name, Connectivity = ReadConnectivity(edge.Attribute("connectivity") != null ? edge : null) });
                        }
                        return result;
                    };
                    XElement outer = a.Element("Outer");
                    if (outer != null)
                        area.Area = polygon(outer);
                    foreach (XElement hole in a.Elements("Hole"))
                        area.AreaHoles.Add(polygon(hole));
                    part.AnalysisAreas.Add(area);
                }
                model.Parts.Add(part);
            }

            foreach (XElement x in e.Elements("NodeLink"))
                model.NodeLinks.Add(new AnalysisNodeLink { ID = ident(x), AnalysisModelName = name, StartNode = node(I(x, "start")), EndNode = node(I(x, "end")) });

            foreach (XElement x in e.Elements("LoadGroup"))
                model.LoadGroups.Add(new AnalysisLoadGroup { ID = ident(x), AnalysisModelName = name, Name = A(x, "name", "") });

            foreach (XElement x in e.Elements("LoadCombination"))
            {
                AnalysisLoadCombination c = new AnalysisLoadCombination
                {
                    ID = ident(x),
                    AnalysisModelName = name,
                    Name = A(x, "name", ""),
                    Type = En(A(x, "type"), AnalysisLoadCombination.LoadCombinationTypeEnum.ULTIMATE),
                };
                foreach (XElement f in x.Elements("Factor"))
                {
                    c.GroupIDs.Add(new Identifier(I(f, "group")));
                    c.PartialSafetyFactors.Add(D(f, "partialSafety", 1));
                    c.ReductionFactors.Add(D(f, "reduction", 1));
                    c.ScalingFactors.Add(D(f, "scaling", 1));
                }
                model.LoadCombinations.Add(c);
            }

            foreach (XElement x in e.Elements())
            {
                AnalysisDecomposedLoad load;
                switch (x.Name.LocalName)
                {
                    case "NodeLoad":
                        load = new AnalysisDecomposedNodeLoad { F = Vec(A(x, "F", "0 0 0")), M = Vec(A(x, "M", "0 0 0")) };
                        break;
                    case "MemberLoad":
                        load = new AnalysisDecomposedMemberLoad { StartValue = D(x, "startValue"), EndValue = D(x, "endValue"), StartDistance = D(x, "startDistance"), EndDistance = D(x, "endDistance") };
                        break;
                    case "BarLoad":
                        load = new AnalysisDecomposedBarLoad { StartValue = D(x, "startValue"), EndValue = D(x, "endValue"), StartDistance = D(x, "startDistance"), EndDistance = D(x, "endDistance") };
                        break;
                    case "AreaLoad":
                        load = new AnalysisDecomposedAreaLoad
                        {
                            Magnitudes = Nums(A(x, "magnitudes")),
                            Positions = (A(x, "positions") ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(Pt).ToList(),
                        };
                        break;
                    default:
                        continue;
                }
                load.ID = ident(x);
                load.AnalysisModelName = name;
                load.ModelLoadGroupID = new Identifier(I(x, "group"));
                load.ObjectAttachedToID = new Identifier(I(x, "attachedTo"));
                load.ObjectAttachedToType = En(A(x, "attachedType"), AnalysisObject.AnalysisObjectEnum.ANALYSIS_NODE);
                load.AnalysisLoadType = En(A(x, "loadType"), AnalysisDecomposedLoad.AnalysisLoadTypeEnum.POINT_LOAD_Z);
                load.Direction = En(A(x, "direction"), AnalysisDecomposedLoad.AnalysisDecomposedLoadDirectionEnum.Z);
                model.Loads.Add(load);
            }
            return model;
        }

        // ---------------------------------------------------------------- save

        internal static void Save(ModelData data, string path)
        {
            XElement root = new XElement("TeklaModel",
                new XAttribute("lastId", data.LastId),
                new XElement("ProjectInfo",
                    new XAttribute("Name", data.ProjectInfo.Name ?? ""),
                    new XAttribute("Address", data.ProjectInfo.Address ?? ""),
                    new XAttribute("EndDate", data.ProjectInfo.EndDate ?? ""),
                    new XAttribute("ProjectNumber", data.ProjectInfo.ProjectNumber ?? "")),
                new XElement("ModelInfo",
                    new XAttribute("ModelName", data.ModelInfo.ModelName ?? ""),
                    new XAttribute("CurrentPhase", data.ModelInfo.CurrentPhase)),
                new XElement("Objects", data.Objects.Select(WriteObject)),
                data.AnalysisModels.Select(WriteAnalysisModel));
            string full = Path.GetFullPath(path);
            string temp = full + ".tmp";
            new XDocument(new XDeclaration("1.0", "utf-8", null),
                new XComment(" Model file of the stand-in for Tekla Structures (written from the TeklaApiDLL plug-in's calls); not Tekla's format. "),
                root).Save(temp);
            if (File.Exists(full))
                File.Delete(full);
            File.Move(temp, full);
        }

        private static XElement WriteObject(ModelObject o)
        {
            XElement e = new XElement(o.GetType().Name,
                new XAttribute("id", o.Identifier.ID),
                new XAttribute("guid", o.Identifier.GUID.ToString()));
            if (o.OwnerId != null)
                e.Add(new XAttribute("owner", o.OwnerId.ID));
            switch (o)
            {
                case Grid grid:
                    e.Add(new XAttribute("coordinateZ", grid.CoordinateZ), new XAttribute("labelZ", grid.LabelZ));
                    break;
                case Beam beam:
                    e.Add(new XAttribute("type", beam.Type), new XAttribute("start", Pt(beam.StartPoint)), new XAttribute("end", Pt(beam.EndPoint)));
                    break;
                case Brep brep:
                    e.Add(new XAttribute("start", Pt(brep.StartPoint)), new XAttribute("end", Pt(brep.EndPoint)));
                    break;
                case BooleanPart boolean:
                    if (boolean.OperativePart != null)
                        e.Add(new XElement("OperativePart", WriteObject(boolean.OperativePart)));
                    break;
                case RebarGroup group:
                    e.Add(new XAttribute("size", group.Size ?? ""), new XAttribute("start", Pt(group.StartPoint)), new XAttribute("end", Pt(group.EndPoint)),
                        new XAttribute("spacingType", group.SpacingType), new XAttribute("spacings", Nums(group.Spacings.Cast<object>().Select(Convert.ToDouble))));
                    foreach (object polygon in group.Polygons)
                        if (polygon is Polygon p) e.Add(WritePolygon(p));
                    break;
                case SingleRebar single:
                    e.Add(new XAttribute("size", single.Size ?? ""));
                    if (single.Polygon != null) e.Add(WritePolygon(single.Polygon));
                    break;
            }
            if (o is Part part)
            {
                e.Add(new XAttribute("name", part.Name ?? ""), new XAttribute("class", part.Class ?? ""),
                    new XAttribute("profile", part.Profile.ProfileString ?? ""), new XAttribute("material", part.Material.MaterialString ?? ""),
                    new XElement("Position",
                        new XAttribute("depth", part.Position.Depth), new XAttribute("plane", part.Position.Plane), new XAttribute("rotation", part.Position.Rotation),
                        new XAttribute("depthOffset", Num(part.Position.DepthOffset)), new XAttribute("planeOffset", Num(part.Position.PlaneOffset)),
                        new XAttribute("rotationOffset", Num(part.Position.RotationOffset))));
                Contour contour = (o as ContourPlate)?.Contour ?? (o as PolyBeam)?.Contour;
                if (contour != null)
                    foreach (ContourPoint p in contour.ContourPoints)
                        e.Add(new XElement("Point", new XAttribute("at", Pt(p)), new XAttribute("chamfer", p.Chamfer.Type),
                            new XAttribute("chamferX", Num(p.Chamfer.X)), new XAttribute("chamferY", Num(p.Chamfer.Y))));
            }
            if (o is Reinforcement reinforcement)
                e.Add(new XAttribute("name", reinforcement.Name ?? ""), new XAttribute("class", reinforcement.Class), new XAttribute("grade", reinforcement.Grade ?? ""),
                    new XAttribute("radiusValues", Nums(reinforcement.RadiusValues.Cast<object>().Select(Convert.ToDouble))));
            foreach (KeyValuePair<string, string> property in o.UserProperties)
                e.Add(new XElement("UserProperty", new XAttribute("name", property.Key), new XAttribute("value", property.Value ?? "")));
            return e;
        }

        private static XElement WritePolygon(Polygon polygon)
        {
            return new XElement("Polygon", polygon.Points.OfType<Point>().Select(p => new XElement("Point", new XAttribute("at", Pt(p)))));
        }

        private static XElement WriteMaterial(AnalysisMaterial m)
        {
            return new XElement("Material", new XAttribute("name", m.Name ?? ""), new XAttribute("type", m.MaterialType),
                new XAttribute("density", Num(m.Density)), new XAttribute("modulusOfElasticity", Num(m.ModulusOfElasticity)),
                new XAttribute("poissonsRatio", Num(m.PoissonsRatio)), new XAttribute("thermalDilatation", Num(m.ThermalDilatation)),
                new XAttribute("dampingFactor", Num(m.DampingFactor)));
        }

        private static XElement WriteConnectivity(string tag, AnalysisConnectivity c)
        {
            return new XElement(tag, new XAttribute("connectivity", string.Join(" ", c.Connectivity.Select(Name))), new XAttribute("springs", Nums(c.Spring)));
        }

        /// <summary>FIXED for the value that FIX, FIXED and Connection_static share.</summary>
        private static string Name(AnalysisConnectivity.ConnectivityEnum value)
        {
            return value == AnalysisConnectivity.ConnectivityEnum.FIXED ? "FIXED" : value.ToString();
        }

        private static string NodeList(IEnumerable<AnalysisPosition> positions)
        {
            return string.Join(" ", positions.Select(p => p.Node.ID.ID));
        }

        private static XElement WriteAnalysisModel(AnalysisModel model)
        {
            XElement e = new XElement("AnalysisModel", new XAttribute("id", model.ID.ID), new XAttribute("name", model.AnalysisModelName ?? ""));
            foreach (AnalysisNode n in model.Nodes)
                e.Add(new XElement("Node", new XAttribute("id", n.ID.ID), new XAttribute("at", Pt(n.Position)),
                    new XAttribute("support", string.Join(" ", n.Support.Support)), new XAttribute("springs", Nums(n.Support.Spring)),
                    new XAttribute("isUserSupport", n.IsUserSupport ? "true" : "false"),
                    new XAttribute("csOrigin", Pt(n.CoordinateSystem.Origin)), new XAttribute("csAxisX", Pt(n.CoordinateSystem.AxisX)),
                    new XAttribute("csAxisY", Pt(n.CoordinateSystem.AxisY))));
            foreach (AnalysisPart p in model.Parts)
            {
                XElement pe = new XElement("Part", new XAttribute("id", p.ID.ID), new XAttribute("partId", p.PartID.ID), new XAttribute("type", p.PartType),
                    new XAttribute("upDirection", Pt(p.UpDirection)), new XAttribute("areaSupportType", p.AnalysisPartAreaAttributes.AreaSupportType),
                    WriteMaterial(p.Material),
                    WriteConnectivity("BarStart", p.AnalysisPartBarAttributes.BarStartCondition.Connectivity),
                    WriteConnectivity("BarEnd", p.AnalysisPartBarAttributes.BarEndCondition.Connectivity));
                foreach (AnalysisBar b in p.AnalysisBars)
                {
                    XElement be = new XElement("Bar", new XAttribute("id", b.ID.ID), new XAttribute("nodes", NodeList(b.Positions)),
                        new XAttribute("cardinalPoint", b.CardinalPoint), new XAttribute("radius", Num(b.Curvature.Radius)),
                        new XAttribute("radiusDirection", Pt(b.Curvature.RadiusDirection)));
                    if (b.Material != p.Material) be.Add(WriteMaterial(b.Material));
                    foreach (AnalysisMember m in b.Members)
                        be.Add(new XElement("Member", new XAttribute("id", m.ID.ID), new XAttribute("father", m.FatherObjectID.ID), new XAttribute("father2", m.FatherObject2ID.ID)));
                    pe.Add(be);
                }
                foreach (AnalysisArea a in p.AnalysisAreas)
                {
                    XElement ae = new XElement("Area", new XAttribute("id", a.ID.ID), new XAttribute("thickness", Num(a.Thickness)));
                    if (a.Material != p.Material) ae.Add(WriteMaterial(a.Material));
                    Func<string, AnalysisAreaPolygon, XElement> polygon = (tag, poly) =>
                        new XElement(tag, new XAttribute("nodes", NodeList(poly.Positions)),
                            poly.Edges.Select(edge => WriteConnectivity("Edge", edge.Connectivity).AddFirstAttribute("id", edge.ID.ID)));
                    ae.Add(polygon("Outer", a.Area));
                    foreach (AnalysisAreaPolygon hole in a.AreaHoles)
                        ae.Add(polygon("Hole", hole));
                    pe.Add(ae);
                }
                e.Add(pe);
            }
            foreach (AnalysisNodeLink l in model.NodeLinks)
                e.Add(new XElement("NodeLink", new XAttribute("id", l.ID.ID), new XAttribute("start", l.StartNode.ID.ID), new XAttribute("end", l.EndNode.ID.ID)));
            foreach (AnalysisLoadGroup g in model.LoadGroups)
                e.Add(new XElement("LoadGroup", new XAttribute("id", g.ID.ID), new XAttribute("name", g.Name ?? "")));
            foreach (AnalysisLoadCombination c in model.LoadCombinations)
                e.Add(new XElement("LoadCombination", new XAttribute("id", c.ID.ID), new XAttribute("name", c.Name ?? ""), new XAttribute("type", c.Type),
                    c.GroupIDs.Select((g, i) => new XElement("Factor", new XAttribute("group", g.ID),
                        new XAttribute("partialSafety", Num(At(c.PartialSafetyFactors, i))), new XAttribute("reduction", Num(At(c.ReductionFactors, i))),
                        new XAttribute("scaling", Num(At(c.ScalingFactors, i)))))));
            foreach (AnalysisDecomposedLoad load in model.Loads)
            {
                XElement le = new XElement(load is AnalysisDecomposedNodeLoad ? "NodeLoad" : load is AnalysisDecomposedMemberLoad ? "MemberLoad" : load is AnalysisDecomposedBarLoad ? "BarLoad" : "AreaLoad",
                    new XAttribute("id", load.ID.ID), new XAttribute("group", load.ModelLoadGroupID.ID), new XAttribute("attachedTo", load.ObjectAttachedToID.ID),
                    new XAttribute("attachedType", load.ObjectAttachedToType), new XAttribute("loadType", load.AnalysisLoadType), new XAttribute("direction", load.Direction));
                switch (load)
                {
                    case AnalysisDecomposedNodeLoad n:
                        le.Add(new XAttribute("F", Pt(n.F)), new XAttribute("M", Pt(n.M)));
                        break;
                    case AnalysisDecomposedMemberLoad m:
                        le.Add(new XAttribute("startValue", Num(m.StartValue)), new XAttribute("endValue", Num(m.EndValue)),
                            new XAttribute("startDistance", Num(m.StartDistance)), new XAttribute("endDistance", Num(m.EndDistance)));
                        break;
                    case AnalysisDecomposedBarLoad b:
                        le.Add(new XAttribute("startValue", Num(b.StartValue)), new XAttribute("endValue", Num(b.EndValue)),
                            new XAttribute("startDistance", Num(b.StartDistance)), new XAttribute("endDistance", Num(b.EndDistance)));
                        break;
                    case AnalysisDecomposedAreaLoad a:
                        le.Add(new XAttribute("magnitudes", Nums(a.Magnitudes)), new XAttribute("positions", string.Join("; ", a.Positions.Select(Pt))));
                        break;
                }
                e.Add(le);
            }
            return e;
        }

        private static double At(List<double> values, int i)
        {
            return i < values.Count ? values[i] : 1.0;
        }

        private static XElement AddFirstAttribute(this XElement e, string name, object value)
        {
            e.ReplaceAttributes(new object[] { new XAttribute(name, value) }.Concat(e.Attributes()));
            return e;
        }
    }
}
