using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace TeklaApiDLL
{
    /// <summary>
    /// The material dialog of the export. It lists the Tekla materials of the exported elements
    /// category by category, and lets the user choose for each material either the automatic
    /// recognition or a material of the AxisVM library. The choice is per material name: a material
    /// used in several categories has a row in each of them, and all its rows show and change the
    /// same choice. On OK the choice is written into the MaterialData of every element of that
    /// material; Cancel leaves the elements untouched.
    /// </summary>
    internal class MaterialSettings : Form
    {
        /// <summary>
        /// Identifies the case when the form is loading the currently saved data and not the user has fired the event.
        /// </summary>
        private bool loading;
        /// <summary>
        /// Handling all the problems related to the material files of AxisVM.
        /// </summary>
        private readonly AxisMaterials axisMaterials;
        /// <summary>
        /// The filtered materials list.
        /// </summary>
        private IEnumerable<AxisMaterial> filteredMats;
        /// <summary>
        /// The categories of the exported elements, in the order the list shows them.
        /// </summary>
        private readonly RevitCategory[] categories;
        /// <summary>
        /// All the exported elements. Null entries and elements without MaterialData are skipped.
        /// </summary>
        private readonly List<ElementData> elements;
        /// <summary>
        /// One recognition per Tekla material name, in the order they were found. It holds the
        /// choice of the dialog: RecognitionType, and the library material (null until one is
        /// chosen or pre-filled by a saved user recognition; kept while the row is Auto, so
        /// switching back to the library restores it). The item Tags of the list view are
        /// indices into this list.
        /// </summary>
        private readonly List<MaterialRecognition> recognitions = new List<MaterialRecognition>();
        /// <summary>
        /// The elements of each Tekla material name, which the choice is written to on OK.
        /// </summary>
        private readonly Dictionary<string, List<ElementData>> elementsOfMaterial = new Dictionary<string, List<ElementData>>();
        /// <summary>
        /// What "Automatic" gives for the elements that a saved user recognition pre-filled.
        /// MaterialData only ran the automatic match when no recognition was saved, so for these
        /// elements it is worked out here. Elements that MaterialData pre-filled with Auto are not
        /// in here: for them Auto keeps exactly what MaterialData computed.
        /// </summary>
        private readonly Dictionary<ElementData, AxisMaterial> automaticMaterials = new Dictionary<ElementData, AxisMaterial>();

        /// <summary>
        /// The text of the AxisVM material column for a material written with Tekla's own
        /// properties (automatic recognition without a library match).
        /// </summary>
        private const string TeklaPropertiesText = "Tekla material properties";

        /// <summary>
        /// The form constructor. 
        /// Initializes components and collects the materials of the elements.
        /// </summary>
        internal MaterialSettings(RevitCategory[] categories, List<ElementData> elements)
        {
            // Raised while the constructor fills the combo boxes, so their SelectedIndexChanged
            // handlers neither rebuild the material list nor write a material into a recognition
            // before the form is shown.
            this.loading = true;

            this.InitializeComponent();
            this.categories = categories ?? new RevitCategory[0];
            this.elements = elements ?? new List<ElementData>();
            this.axisMaterials = new AxisMaterials();
            this.CollectMaterials();

            this.FillMaterialStandards();
            this.FillMaterialTypes();
            this.FillMaterialsOf(0, 0);

            this.loading = false;
        }

        /// <summary>
        /// Builds one recognition per Tekla material name from what MaterialData already holds:
        /// a saved recognition or the automatic match.
        /// </summary>
        private void CollectMaterials()
        {
            foreach (ElementData element in this.elements)
            {
                // Elements whose material is not in the catalog are exported without material
                // data, so there is nothing to choose for them. FillListView still shows them.
                if (element?.MaterialData == null || !element.MaterialData.MaterialExists)
                {
                    continue;
                }

                MaterialData materialData = element.MaterialData;
                if (!this.elementsOfMaterial.TryGetValue(materialData.Name, out List<ElementData> materialElements))
                {
                    materialElements = new List<ElementData>();
                    this.elementsOfMaterial.Add(materialData.Name, materialElements);
                    this.recognitions.Add(new MaterialRecognition(materialData.Name, null, MaterialRecognitionType.Auto));
                }

                materialElements.Add(element);

                if (materialData.MatRecType == MaterialRecognitionType.User)
                {
                    this.automaticMaterials[element] = this.GetAutomaticMaterial(element);

                    // A saved user recognition makes the row User, even when an element listed
                    // earlier did not get it (brep parts are read without the saved recognitions).
                    var recognition = this.recognitions.First(x => x.TeklaName == materialData.Name);
                    if (recognition.RecognitionType != MaterialRecognitionType.User && materialData.AssignedMaterial != null)
                    {
                        recognition.RecognitionType = MaterialRecognitionType.User;
                        recognition.AxisMaterial = materialData.AssignedMaterial;
                    }
                }
            }
        }

        /// <summary>
        /// The automatic match of MaterialData for an element: the part's strength class first,
        /// then the Tekla material name. Without a match the material the saved recognition gave is
        /// kept, because MaterialData did not read Tekla's own material properties when a
        /// recognition was saved, and writing them would write zeros.
        /// </summary>
        private AxisMaterial GetAutomaticMaterial(ElementData element)
        {
            AxisMaterial axisMaterial = null;
            bool ok = false;
            if (element.ModelPart != null)
            {
                string strengthClass = "";
                if (element.ModelPart.GetReportProperty("MATERIAL.STRENGTH_CLASS", ref strengthClass))
                {
                    ok = this.axisMaterials.GetMaterial(strengthClass, out axisMaterial);
                }
            }

            if (!ok)
            {
                ok = this.axisMaterials.GetMaterial(element.MaterialData.Name, out axisMaterial);
            }

            return ok ? axisMaterial : element.MaterialData.AssignedMaterial;
        }

        /// <summary>
        /// Fills up the materials listview: category by category, one row per Tekla material of the
        /// category's elements. The category is a column rather than a list view group, because
        /// Mono does not draw groups in the details view.
        /// </summary>
        internal void FillListView()
        {
            this.lvMaterials.Items.Clear();
            this.lvMaterials.BeginUpdate();

            try
            {
                // The given categories come first, in their order. A category that only an element
                // knows is added after them, so no element is left out.
                var orderedCategories = this.categories
                    .Concat(this.elements.Where(x => x != null).Select(x => x.Category))
                    .Distinct();

                int number = 0;
                foreach (RevitCategory category in orderedCategories)
                {
                    var categoryElements = this.elements.Where(x => x != null && x.Category == category).ToList();
                    if (!categoryElements.Any())
                    {
                        continue;
                    }

                    string categoryText = GetCategoryText(category);

                    // Materials that are in the catalog, by name.
                    var materialNames = categoryElements
                        .Where(x => x.MaterialData != null && x.MaterialData.MaterialExists)
                        .Select(x => x.MaterialData.Name)
                        .Distinct()
                        .OrderBy(x => x, StringComparer.CurrentCultureIgnoreCase);
                    foreach (string materialName in materialNames)
                    {
                        int index = this.recognitions.FindIndex(x => x.TeklaName == materialName);
                        int partCount = categoryElements.Count(x => x.MaterialData != null && x.MaterialData.MaterialExists && x.MaterialData.Name == materialName);

                        ListViewItem item = this.lvMaterials.Items.Add((++number).ToString());
                        item.SubItems.Add(categoryText);
                        item.SubItems.Add(materialName);
                        item.SubItems.Add(partCount.ToString());
                        item.SubItems.Add(this.GetRecognitionText(index));
                        item.ImageIndex = this.recognitions[index].RecognitionType == MaterialRecognitionType.User ? 1 : 0;
                        // Tag holds the position in recognitions. Every handler reads the
                        // recognition back through it.
                        item.Tag = index;
                    }

                    // Materials that are not in the catalog are only shown, greyed. A negative Tag
                    // keeps both groups disabled when such a row is selected.
                    var missingNames = categoryElements
                        .Where(x => x.MaterialData == null || !x.MaterialData.MaterialExists)
                        .Select(x => x.ModelPart?.Material?.MaterialString ?? "")
                        .Distinct()
                        .OrderBy(x => x, StringComparer.CurrentCultureIgnoreCase);
                    foreach (string materialName in missingNames)
                    {
                        int partCount = categoryElements.Count(x => (x.MaterialData == null || !x.MaterialData.MaterialExists) && (x.ModelPart?.Material?.MaterialString ?? "") == materialName);

                        ListViewItem item = this.lvMaterials.Items.Add((++number).ToString());
                        item.SubItems.Add(categoryText);
                        item.SubItems.Add(materialName);
                        item.SubItems.Add(partCount.ToString());
                        item.SubItems.Add("Not in the material catalog");
                        item.ForeColor = SystemColors.GrayText;
                        item.Tag = -1;
                    }
                }
            }
            finally
            {
                this.lvMaterials.EndUpdate();
            }

            this.gbRecognition.Enabled = false;
            this.gbAxisLibrary.Enabled = false;
        }

        /// <summary>
        /// Fills the material standards combobox.
        /// </summary>
        private void FillMaterialStandards()
        {
            this.cbStandard.DisplayMember = "Text";
            this.cbStandard.ValueMember = "Value";

            this.cbStandard.Items.Clear();
            this.cbStandard.BeginUpdate();
            try
            {
                // Starting at -1 gives "No Filter" Value -1 and the first title Value 0. Each
                // Value therefore equals the AxisStandard number, and its combo index is Value +
                // 1. For example, standard 2 sits at index 3.
                var idx = -1;
                this.cbStandard.Items.Add(new { Text = "No Filter", Value = idx++ });
                foreach (var standard in AxisMaterials.Titles)
                {
                    this.cbStandard.Items.Add(new { Text = standard, Value = idx++ });
                }

                this.cbStandard.SelectedIndex = 0;
            }
            finally
            {
                this.cbStandard.EndUpdate();
            }
        }

        /// <summary>
        /// Fills the material types combobox.
        /// </summary>
        private void FillMaterialTypes()
        {
            this.cbMaterialTypes.DisplayMember = "Text";
            this.cbMaterialTypes.ValueMember = "Value";

            this.cbMaterialTypes.Items.Clear();
            this.cbMaterialTypes.BeginUpdate();
            try
            {
                // Same numbering as the standards: "No Filter" is -1, and type code n sits at
                // combo index n + 1.
                var idx = -1;
                this.cbMaterialTypes.Items.Add(new { Text = "No Filter", Value = idx++ });
                foreach (var materialType in AxisMaterials.MaterialTypeNames)
                {
                    this.cbMaterialTypes.Items.Add(new { Text = materialType, Value = idx++ });
                }

                this.cbMaterialTypes.SelectedIndex = 0;
            }
            finally
            {
                this.cbMaterialTypes.EndUpdate();
            }
        }

        /// <summary>
        /// Fills the materials combobox with the filtered materials.
        /// </summary>
        private void FillMaterialsOf(int standardIndex, int typeIndex)
        {
            if (standardIndex > 0 && typeIndex > 0)
            {
                var exportStandard = (AxisStandard)(standardIndex - 1);
                this.filteredMats = this.axisMaterials.GetMaterialsOf(exportStandard, typeIndex - 1);
            }
            else if (standardIndex > 0)
            {
                var exportStandard = (AxisStandard)(standardIndex - 1);
                this.filteredMats = this.axisMaterials.GetMaterialsOf(exportStandard);
            }
            else if (typeIndex > 0)
            {
                this.filteredMats = this.axisMaterials.GetMaterialsOf(typeIndex - 1);
            }
            else
            {
                this.filteredMats = this.axisMaterials.GetMaterialsOf();
            }

            // Built once, so the combo box lists the names in the same order as filteredMats,
            // which CbMaterials_SelectedIndexChanged relies on.
            this.filteredMats = this.filteredMats as AxisMaterial[] ?? this.filteredMats.ToArray();

            this.cbMaterials.Items.Clear();

            if (this.filteredMats.Any())
            {
                this.cbMaterials.Enabled = true;
                this.cbMaterials.BeginUpdate();

                try
                {
                    foreach (var mat in this.filteredMats)
                    {
                        this.cbMaterials.Items.Add(mat.Name);
                    }

                    // This raises CbMaterials_SelectedIndexChanged. Unless loading is set, it
                    // stores the first material in the selected recognition.
                    this.cbMaterials.SelectedIndex = 0;
                }
                finally
                {
                    this.cbMaterials.EndUpdate();
                }
            }
            else
            {
                this.cbMaterials.Enabled = false;
            }
        }

        /// <summary>
        /// Sets the standard, type and material combo boxes to the given material, without the
        /// handlers writing anything into a recognition.
        /// </summary>
        private void ShowMaterialInComboBoxes(AxisMaterial material)
        {
            this.loading = true;
            try
            {
                // "No Filter" sits at index 0, so standard n and type code n sit at index n + 1.
                // A value outside the lists falls back to "No Filter".
                int standardIndex = material == null ? 0 : (int)material.ExportStandard + 1;
                int typeIndex = material == null ? 0 : material.TypeCode + 1;
                this.cbStandard.SelectedIndex = standardIndex > 0 && standardIndex < this.cbStandard.Items.Count ? standardIndex : 0;
                this.cbMaterialTypes.SelectedIndex = typeIndex > 0 && typeIndex < this.cbMaterialTypes.Items.Count ? typeIndex : 0;
                // The filter handlers are muted by loading, so the material list is rebuilt here
                // for the restored standard and type.
                this.FillMaterialsOf(this.cbStandard.SelectedIndex, this.cbMaterialTypes.SelectedIndex);
                // IndexOf returns -1 if the name is not in the filtered list, and that leaves no
                // material selected; so does no material (Tekla's own properties).
                this.cbMaterials.SelectedIndex = material == null ? -1 : this.cbMaterials.Items.IndexOf(material.Name);
            }
            finally
            {
                this.loading = false;
            }
        }

        /// <summary>
        /// Here happens the loading of the properties of the current selection.
        /// </summary>
        private void LvMaterials_SelectedIndexChanged(object sender, EventArgs e)
        {
            // MultiSelect is off, so any count other than 1 means nothing is selected and both
            // groups are disabled.
            if (1 != this.lvMaterials.SelectedItems.Count)
            {
                this.gbRecognition.Enabled = false;
                this.gbAxisLibrary.Enabled = false;
                return;
            }

            var index = (int)this.lvMaterials.SelectedItems[0].Tag;
            if (0 > index)
            {
                this.gbRecognition.Enabled = false;
                this.gbAxisLibrary.Enabled = false;
                return;
            }

            this.gbRecognition.Enabled = true;

            var recognition = this.recognitions[index];
            switch (recognition.RecognitionType)
            {
                case MaterialRecognitionType.Auto:
                    this.rbAutomatic.Checked = true;
                    this.rbUser.Checked = false;
                    this.gbAxisLibrary.Enabled = false;
                    break;
                case MaterialRecognitionType.User:
                    this.rbAutomatic.Checked = false;
                    this.rbUser.Checked = true;
                    this.gbAxisLibrary.Enabled = true;
                    break;
            }

            // For Auto the disabled library group shows what the automatic recognition found.
            this.ShowMaterialInComboBoxes(recognition.RecognitionType == MaterialRecognitionType.User ? recognition.AxisMaterial : this.GetAutomaticMaterialOf(index));
        }

        private void RbUser_Click(object sender, EventArgs e)
        {
            if (1 != this.lvMaterials.SelectedIndices.Count)
            {
                return;
            }

            var index = (int)this.lvMaterials.SelectedItems[0].Tag;
            if (0 > index)
            {
                return;
            }

            var recognition = this.recognitions[index];
            recognition.RecognitionType = MaterialRecognitionType.User;
            // The library starts from the material chosen earlier, else from what the automatic
            // recognition found. A material written with Tekla's own properties has neither; it
            // takes the first one of the list, so a User row always has a material.
            if (recognition.AxisMaterial == null)
            {
                recognition.AxisMaterial = this.GetAutomaticMaterialOf(index) ?? this.filteredMats.FirstOrDefault();
            }

            this.ShowMaterialInComboBoxes(recognition.AxisMaterial);
            this.gbAxisLibrary.Enabled = true;
            this.UpdateItems(index);
        }

        private void RbAutomatic_Click(object sender, EventArgs e)
        {
            if (1 != this.lvMaterials.SelectedIndices.Count)
            {
                return;
            }

            var index = (int)this.lvMaterials.SelectedItems[0].Tag;
            if (0 > index)
            {
                return;
            }

            // The chosen library material is kept in the recognition, so switching back to the
            // library restores it. The disabled library group shows the automatic material.
            this.recognitions[index].RecognitionType = MaterialRecognitionType.Auto;
            this.ShowMaterialInComboBoxes(this.GetAutomaticMaterialOf(index));
            this.gbAxisLibrary.Enabled = false;
            this.UpdateItems(index);
        }

        private void CbMaterials_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Ignored while the form sets the combo boxes itself. Only a user's pick is stored.
            if (this.loading)
            {
                return;
            }

            if (1 != this.lvMaterials.SelectedIndices.Count)
            {
                return;
            }

            var index = (int)this.lvMaterials.SelectedItems[0].Tag;
            if (0 > index)
            {
                return;
            }

            var recognition = this.recognitions[index];
            var comboSelectedIndex = this.cbMaterials.SelectedIndex;
            // Only a library choice is changed here: an Auto row keeps what the recognition found.
            if (recognition.RecognitionType != MaterialRecognitionType.User || comboSelectedIndex < 0)
            {
                return;
            }

            // The combo index addresses filteredMats directly, because FillMaterialsOf added the
            // names in the same order.
            var selectedMaterial = this.filteredMats.ElementAt(comboSelectedIndex);
            if (selectedMaterial == null)
            {
                return;
            }

            recognition.AxisMaterial = selectedMaterial;
            this.UpdateItems(index);
        }

        private void CbStandard_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.loading)
            {
                return;
            }

            // Changing either filter rebuilds the list. When not loading, that also picks the
            // first match for the selected recognition.
            this.FillMaterialsOf(this.cbStandard.SelectedIndex, this.cbMaterialTypes.SelectedIndex);
        }

        private void CbMaterialTypes_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.loading)
            {
                return;
            }

            this.FillMaterialsOf(this.cbStandard.SelectedIndex, this.cbMaterialTypes.SelectedIndex);
        }

        /// <summary>
        /// Refreshes the icon and the AxisVM material text of every row of a recognition (a
        /// material used in several categories has one row in each).
        /// </summary>
        private void UpdateItems(int index)
        {
            foreach (ListViewItem item in this.lvMaterials.Items)
            {
                if ((int)item.Tag != index)
                {
                    continue;
                }

                item.ImageIndex = this.recognitions[index].RecognitionType == MaterialRecognitionType.User ? 1 : 0;
                item.SubItems[4].Text = this.GetRecognitionText(index);
            }
        }

        /// <summary>
        /// The text of the AxisVM material column: the chosen library material, or what the
        /// automatic recognition gives for the elements of the material (several texts when
        /// their strength classes differ).
        /// </summary>
        private string GetRecognitionText(int index)
        {
            var recognition = this.recognitions[index];
            if (recognition.RecognitionType == MaterialRecognitionType.User && recognition.AxisMaterial != null)
            {
                return GetMaterialText(recognition.AxisMaterial);
            }

            var texts = this.elementsOfMaterial[recognition.TeklaName]
                .Select(x => this.automaticMaterials.TryGetValue(x, out AxisMaterial automatic)
                    ? GetMaterialText(automatic)
                    : (x.MaterialData.IsAxisMaterial ? GetMaterialText(x.MaterialData.AssignedMaterial) : TeklaPropertiesText))
                .Distinct();
            return "Automatic: " + string.Join(", ", texts);
        }

        /// <summary>
        /// What the automatic recognition gives for the first element of a recognition's
        /// material; null for Tekla's own properties.
        /// </summary>
        private AxisMaterial GetAutomaticMaterialOf(int index)
        {
            var element = this.elementsOfMaterial[this.recognitions[index].TeklaName].First();
            if (this.automaticMaterials.TryGetValue(element, out AxisMaterial automatic))
            {
                return automatic;
            }

            return element.MaterialData.IsAxisMaterial ? element.MaterialData.AssignedMaterial : null;
        }

        private static string GetMaterialText(AxisMaterial material)
        {
            if (material?.Name == null)
            {
                return TeklaPropertiesText;
            }

            int standard = (int)material.ExportStandard;
            return standard >= 0 && standard < AxisMaterials.Titles.Count
                ? material.Name + " (" + AxisMaterials.Titles[standard] + ")"
                : material.Name;
        }

        /// <summary>
        /// The group header of a category, in Tekla's words.
        /// </summary>
        private static string GetCategoryText(RevitCategory category)
        {
            switch (category)
            {
                case RevitCategory.OST_StructuralColumns: return "Columns";
                case RevitCategory.OST_StructuralFraming: return "Beams";
                case RevitCategory.OST_Walls: return "Walls";
                case RevitCategory.OST_Floors: return "Slabs and plates";
                case RevitCategory.OST_StructuralFoundation: return "Foundations";
                case RevitCategory.OST_Roofs: return "Roofs";
                case RevitCategory.OST_Ramps: return "Ramps";
                case RevitCategory.OST_Truss: return "Trusses";
                default: return category.ToString().Replace("OST_", "");
            }
        }

        /// <summary>
        /// Writes the choices into the elements. A library choice sets the material, IsAxisMaterial
        /// and User on every element of the material. Automatic leaves the elements that
        /// MaterialData pre-filled automatically as they are (a library match, or Tekla's own
        /// properties with IsAxisMaterial false), and turns the ones a saved user recognition
        /// pre-filled into their automatic material.
        /// </summary>
        private void AssignMaterials()
        {
            foreach (MaterialRecognition recognition in this.recognitions)
            {
                foreach (ElementData element in this.elementsOfMaterial[recognition.TeklaName])
                {
                    MaterialData materialData = element.MaterialData;
                    if (recognition.RecognitionType == MaterialRecognitionType.User && recognition.AxisMaterial != null)
                    {
                        materialData.AssignedMaterial = recognition.AxisMaterial;
                        materialData.IsAxisMaterial = true;
                        materialData.MatRecType = MaterialRecognitionType.User;
                    }
                    else if (this.automaticMaterials.TryGetValue(element, out AxisMaterial automatic) && automatic != null)
                    {
                        materialData.AssignedMaterial = automatic;
                        materialData.IsAxisMaterial = true;
                        materialData.MatRecType = MaterialRecognitionType.Auto;
                    }
                }
            }
        }

        private void MaterialSettings_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only OK writes into the elements. Cancel and any other way of closing leave them as
            // they were.
            if (this.DialogResult == DialogResult.OK)
            {
                this.AssignMaterials();
            }
        }

        /// <summary>
        /// Shares the list's width out among the columns in the proportions of the designer
        /// widths. The form is scaled to the font before Load, but the column widths are not, so
        /// without this the columns could be wider than the list.
        /// </summary>
        private void MaterialSettings_Load(object sender, EventArgs e)
        {
            int available = this.lvMaterials.ClientSize.Width - SystemInformation.VerticalScrollBarWidth;
            int designed = this.lvMaterials.Columns.Cast<ColumnHeader>().Sum(x => x.Width);
            if (available <= 0 || designed <= 0)
            {
                return;
            }

            foreach (ColumnHeader column in this.lvMaterials.Columns)
            {
                column.Width = column.Width * available / designed;
            }
        }

        #region Windows Form Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.lvMaterials = new ListView();
            this.columnHeader1 = new ColumnHeader();
            this.columnHeader2 = new ColumnHeader();
            this.columnHeader3 = new ColumnHeader();
            this.columnHeader4 = new ColumnHeader();
            this.columnHeader5 = new ColumnHeader();
            this.imageList1 = new ImageList(this.components);
            this.gbAxisLibrary = new GroupBox();
            this.cbMaterials = new ComboBox();
            this.label2 = new Label();
            this.cbStandard = new ComboBox();
            this.label1 = new Label();
            this.cbMaterialTypes = new ComboBox();
            this.lbStandard = new Label();
            this.lbHint = new Label();
            this.button2 = new Button();
            this.button1 = new Button();
            this.rbAutomatic = new RadioButton();
            this.rbUser = new RadioButton();
            this.gbRecognition = new GroupBox();
            this.gbAxisLibrary.SuspendLayout();
            this.gbRecognition.SuspendLayout();
            this.SuspendLayout();
            this.lvMaterials.Activation = ItemActivation.OneClick;
            this.lvMaterials.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            this.lvMaterials.Columns.AddRange(new[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4,
            this.columnHeader5});
            this.lvMaterials.FullRowSelect = true;
            this.lvMaterials.GridLines = true;
            this.lvMaterials.HideSelection = false;
            this.lvMaterials.Location = new Point(16, 15);
            this.lvMaterials.Margin = new Padding(4);
            this.lvMaterials.MultiSelect = false;
            this.lvMaterials.Name = "lvMaterials";
            this.lvMaterials.Size = new Size(686, 559);
            this.lvMaterials.SmallImageList = this.imageList1;
            this.lvMaterials.TabIndex = 2;
            this.lvMaterials.UseCompatibleStateImageBehavior = false;
            this.lvMaterials.View = View.Details;
            this.lvMaterials.SelectedIndexChanged += new EventHandler(this.LvMaterials_SelectedIndexChanged);

            this.columnHeader1.Text = "№";
            this.columnHeader1.Width = 36;

            this.columnHeader2.Text = "Category";
            this.columnHeader2.Width = 110;

            this.columnHeader3.Text = "Material name";
            this.columnHeader3.Width = 160;

            this.columnHeader4.Text = "Parts";
            this.columnHeader4.TextAlign = HorizontalAlignment.Right;
            this.columnHeader4.Width = 50;

            this.columnHeader5.Text = "AxisVM material";
            this.columnHeader5.Width = 260;

            this.imageList1.ColorDepth = ColorDepth.Depth32Bit;
            this.imageList1.ImageSize = new Size(16, 16);
            this.imageList1.TransparentColor = Color.Transparent;
            // Blank placeholders for the Auto (0) and User (1) icons.
            this.imageList1.Images.Add("Auto", new Bitmap(16, 16));
            this.imageList1.Images.Add("User", new Bitmap(16, 16));
            this.gbAxisLibrary.Controls.Add(this.cbMaterials);
            this.gbAxisLibrary.Controls.Add(this.label2);
            this.gbAxisLibrary.Controls.Add(this.cbStandard);
            this.gbAxisLibrary.Controls.Add(this.label1);
            this.gbAxisLibrary.Controls.Add(this.cbMaterialTypes);
            this.gbAxisLibrary.Controls.Add(this.lbStandard);
            this.gbAxisLibrary.Enabled = false;
            this.gbAxisLibrary.Location = new Point(712, 113);
            this.gbAxisLibrary.Margin = new Padding(4);
            this.gbAxisLibrary.Name = "gbAxisLibrary";
            this.gbAxisLibrary.Padding = new Padding(4);
            this.gbAxisLibrary.Size = new Size(400, 129);
            this.gbAxisLibrary.TabIndex = 10;
            this.gbAxisLibrary.TabStop = false;
            this.gbAxisLibrary.Text = "AxisVM material library";

            this.cbMaterials.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbMaterials.FlatStyle = FlatStyle.Flat;
            this.cbMaterials.FormattingEnabled = true;
            this.cbMaterials.Location = new Point(146, 91);
            this.cbMaterials.Margin = new Padding(4);
            this.cbMaterials.Name = "cbMaterials";
            this.cbMaterials.Size = new Size(246, 24);
            this.cbMaterials.TabIndex = 5;
            this.cbMaterials.SelectedIndexChanged += new EventHandler(this.CbMaterials_SelectedIndexChanged);

            this.label2.ImeMode = ImeMode.NoControl;
            this.label2.Location = new Point(12, 96);
            this.label2.Margin = new Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new Size(126, 16);
            this.label2.TabIndex = 8;
            this.label2.Text = "Materials";
            this.label2.TextAlign = ContentAlignment.MiddleRight;

            this.cbStandard.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbStandard.FlatStyle = FlatStyle.Flat;
            this.cbStandard.FormattingEnabled = true;
            this.cbStandard.Location = new Point(146, 23);
            this.cbStandard.Margin = new Padding(4);
            this.cbStandard.Name = "cbStandard";
            this.cbStandard.Size = new Size(246, 24);
            this.cbStandard.TabIndex = 3;
            this.cbStandard.SelectedIndexChanged += new EventHandler(this.CbStandard_SelectedIndexChanged);

            this.label1.ImeMode = ImeMode.NoControl;
            this.label1.Location = new Point(12, 63);
            this.label1.Margin = new Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new Size(126, 16);
            this.label1.TabIndex = 7;
            this.label1.Text = "Material type";
            this.label1.TextAlign = ContentAlignment.MiddleRight;

            this.cbMaterialTypes.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbMaterialTypes.FlatStyle = FlatStyle.Flat;
            this.cbMaterialTypes.FormattingEnabled = true;
            this.cbMaterialTypes.Location = new Point(146, 58);
            this.cbMaterialTypes.Margin = new Padding(4);
            this.cbMaterialTypes.Name = "cbMaterialTypes";
            this.cbMaterialTypes.Size = new Size(246, 24);
            this.cbMaterialTypes.TabIndex = 4;
            this.cbMaterialTypes.SelectedIndexChanged += new EventHandler(this.CbMaterialTypes_SelectedIndexChanged);

            this.lbStandard.ImeMode = ImeMode.NoControl;
            this.lbStandard.Location = new Point(8, 28);
            this.lbStandard.Margin = new Padding(4, 0, 4, 0);
            this.lbStandard.Name = "lbStandard";
            this.lbStandard.Size = new Size(130, 16);
            this.lbStandard.TabIndex = 6;
            this.lbStandard.Text = "Standard";
            this.lbStandard.TextAlign = ContentAlignment.MiddleRight;

            this.lbHint.ImeMode = ImeMode.NoControl;
            this.lbHint.Location = new Point(712, 254);
            this.lbHint.Margin = new Padding(4, 0, 4, 0);
            this.lbHint.Name = "lbHint";
            this.lbHint.Size = new Size(400, 120);
            this.lbHint.TabIndex = 11;
            this.lbHint.Text = "Automatic: the AxisVM material is recognised from the strength class or the name of the Tekla material. " +
                "Without a match the Tekla material properties are exported.\r\n\r\n" +
                "The choices are saved as material recognitions for the next export.";

            this.button2.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.button2.DialogResult = DialogResult.Cancel;
            this.button2.FlatStyle = FlatStyle.Flat;
            this.button2.ImeMode = ImeMode.NoControl;
            this.button2.Location = new Point(1001, 546);
            this.button2.Margin = new Padding(4);
            this.button2.Name = "button2";
            this.button2.Size = new Size(111, 28);
            this.button2.TabIndex = 14;
            this.button2.Text = "Cancel";
            this.button2.UseVisualStyleBackColor = true;

            this.button1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.button1.DialogResult = DialogResult.OK;
            this.button1.FlatStyle = FlatStyle.Flat;
            this.button1.ImeMode = ImeMode.NoControl;
            this.button1.Location = new Point(883, 546);
            this.button1.Margin = new Padding(4);
            this.button1.Name = "button1";
            this.button1.Size = new Size(111, 28);
            this.button1.TabIndex = 13;
            this.button1.Text = "OK";
            this.button1.UseVisualStyleBackColor = true;

            this.rbAutomatic.AutoSize = true;
            this.rbAutomatic.Checked = true;
            this.rbAutomatic.ImeMode = ImeMode.NoControl;
            this.rbAutomatic.Location = new Point(28, 30);
            this.rbAutomatic.Margin = new Padding(4);
            this.rbAutomatic.Name = "rbAutomatic";
            this.rbAutomatic.Size = new Size(85, 20);
            this.rbAutomatic.TabIndex = 0;
            this.rbAutomatic.TabStop = true;
            this.rbAutomatic.Text = "Automatic";
            this.rbAutomatic.UseVisualStyleBackColor = true;
            this.rbAutomatic.Click += new EventHandler(this.RbAutomatic_Click);

            this.rbUser.AutoSize = true;
            this.rbUser.ImeMode = ImeMode.NoControl;
            this.rbUser.Location = new Point(28, 58);
            this.rbUser.Margin = new Padding(4);
            this.rbUser.Name = "rbUser";
            this.rbUser.Size = new Size(196, 20);
            this.rbUser.TabIndex = 1;
            this.rbUser.Text = "From AxisVM material library";
            this.rbUser.UseVisualStyleBackColor = true;
            this.rbUser.Click += new EventHandler(this.RbUser_Click);
            this.gbRecognition.Controls.Add(this.rbUser);
            this.gbRecognition.Controls.Add(this.rbAutomatic);
            this.gbRecognition.Enabled = false;
            this.gbRecognition.Location = new Point(712, 15);
            this.gbRecognition.Margin = new Padding(4);
            this.gbRecognition.Name = "gbRecognition";
            this.gbRecognition.Padding = new Padding(4);
            this.gbRecognition.Size = new Size(400, 91);
            this.gbRecognition.TabIndex = 3;
            this.gbRecognition.TabStop = false;
            this.gbRecognition.Text = "Recognition types";
            this.AcceptButton = this.button1;
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.button2;
            this.ClientSize = new Size(1124, 589);
            this.Controls.Add(this.lbHint);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.gbAxisLibrary);
            this.Controls.Add(this.gbRecognition);
            this.Controls.Add(this.lvMaterials);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Margin = new Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MaterialSettings";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Material settings";
            this.FormClosing += new FormClosingEventHandler(this.MaterialSettings_FormClosing);
            this.Load += new EventHandler(this.MaterialSettings_Load);
            this.gbAxisLibrary.ResumeLayout(false);
            this.gbRecognition.ResumeLayout(false);
            this.gbRecognition.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        #region Windows Form item definitions.

        private IContainer components;

        private ListView lvMaterials;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private ColumnHeader columnHeader3;
        private ColumnHeader columnHeader4;
        private ColumnHeader columnHeader5;

        private GroupBox gbAxisLibrary;
        private ComboBox cbMaterials;
        private Label label2;
        private ComboBox cbStandard;
        private Label label1;
        private ComboBox cbMaterialTypes;
        private Label lbStandard;
        private Label lbHint;
        private Button button2;
        private Button button1;

        private ImageList imageList1;

        private RadioButton rbAutomatic;
        private RadioButton rbUser;
        private GroupBox gbRecognition;
        #endregion
    }
}
