/*
 * Lets the user review how each Tekla material name is matched to an AxisVM material: either
 * automatically or by picking one from the AxisVM library. The list view has one row per entry of
 * the recognition data, and each row's Tag holds the entry's list index. Selecting a row loads
 * that entry into the radio buttons and three combo boxes, and the radio buttons and material
 * combo write changes back into the entry. The standard and type combos filter the materials
 * offered, and the filtered sequence is kept so a combo position can be mapped back to a material.
 * A loading flag silences the combo handlers while code, not the user, changes selections. The
 * data is backed up to temp when the form is shown, then saved on OK or restored from temp on any
 * other close.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace TeklaApiDLL
{
    public class MaterialRecognitionForm : Form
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
        /// Contains all the recognitions with user selection (AxisVM materials).
        /// </summary>
        private readonly MaterialRecognitionData recognitionData;

        /// <summary>
        /// The form constructor. 
        /// Initializes components.
        /// </summary>
        public MaterialRecognitionForm(string fileName)
        {
            // The flag is set before InitializeComponent because setting SelectedIndex in the fill
            // methods raises the combo handlers. With the flag set, those handlers return early
            // instead of rebuilding the material list.
            this.loading = true;

            this.InitializeComponent();
            this.recognitionData = new MaterialRecognitionData(fileName);
            this.axisMaterials = new AxisMaterials();
            // Reads both recognitionData and axisMaterials, so it must run after both are created.
            this.FillComboBoxes();
            
            this.loading = false;
        }

        /// <summary>
        /// Fills up the material recognition listview with the recognition data and
        /// prepares the AxisVM materials combobox.
        /// </summary>
        private void FillComboBoxes()
        {
            this.lvMatRecognitions.Items.Clear();
            this.lvMatRecognitions.BeginUpdate();

            try
            {
                int index = 0;
                foreach (MaterialRecognition recognition in this.recognitionData.List)
                {
                    // The visible number is one-based, while the Tag stores the zero-based
                    // position in recognitionData.List that every handler uses to find the entry.
                    // For example, the third entry shows "3" and has Tag 2.
                    ListViewItem item = this.lvMatRecognitions.Items.Add((index + 1).ToString());
                    item.SubItems.Add(recognition.TeklaName);
                    
                    // Images 0 and 1 of imageList1 mark Auto and User; any other type leaves the
                    // item's default image index.
                    switch (recognition.RecognitionType)
                    {
                        case MaterialRecognitionType.Auto:
                            item.ImageIndex = 0;
                            break;
                        case MaterialRecognitionType.User:
                            item.ImageIndex = 1;
                            break;
                    }

                    item.Tag = index++;
                }

            }
            finally
            {
                this.lvMatRecognitions.EndUpdate();
            }

            this.FillMaterialStandards();
            this.FillMaterialTypes();
            // Both filter combos were just reset to "No Filter", so the materials combo starts
            // with the unfiltered list.
            this.FillMaterialsOf(0, 0);
        }

        /// <summary>
        /// Fills the material standards combobox.
        /// </summary>
        private void FillMaterialStandards()
        {
            this.cbStandard.DisplayMember = "Text";
            this.cbStandard.ValueMember = "Value"; // when loading it looks for the material standard ID here !

            this.cbStandard.Items.Clear();
            this.cbStandard.BeginUpdate();
            try
            {
                // Starting at -1 gives "No Filter" the Value -1 and gives each title its position
                // in Titles, so a standard's combo index is its Value plus one. For example, the
                // first title gets Value 0 at index 1; the row-selection handler matches on this
                // Value.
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
            this.cbMaterialTypes.ValueMember = "Value"; // when loading it looks for the material type ID here !

            this.cbMaterialTypes.Items.Clear();
            this.cbMaterialTypes.BeginUpdate();
            try
            {
                // Same numbering as the standards combo: type code n sits at combo index n + 1.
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
            // Index 0 of each filter combo is "No Filter", so the four branches decide which
            // filters apply. Each subtracts one to turn a combo index into a standard or type
            // code; for example, standard index 2 with type index 0 asks for all materials of
            // AxisStandard 1.
            if (standardIndex != 0 && typeIndex != 0)
            {
                var exportStandard = (AxisStandard)(standardIndex - 1);
                filteredMats = this.axisMaterials.GetMaterialsOf(exportStandard, typeIndex - 1);
            }
            else if (standardIndex != 0 && typeIndex == 0)
            {
                var exportStandard = (AxisStandard)(standardIndex - 1);
                filteredMats = this.axisMaterials.GetMaterialsOf(exportStandard);
            }
            else if (standardIndex == 0 && typeIndex != 0)
            {
                filteredMats = this.axisMaterials.GetMaterialsOf(typeIndex - 1);
            }
            else
            {
                filteredMats = this.axisMaterials.GetMaterialsOf();
            }

            this.cbMaterials.Items.Clear();

            // The array fills the combo, while filteredMats is kept for
            // CbMaterials_SelectedIndexChanged, which relies on the combo order matching the
            // sequence order.
            var materials = filteredMats as AxisMaterial[] ?? filteredMats.ToArray();
            if (materials.Any())
            {
                cbMaterials.Enabled = true;
                this.cbMaterials.BeginUpdate();

                try
                {
                    foreach (var mat in materials)
                    {
                        this.cbMaterials.Items.Add(mat.Name);
                    }

                    // Selecting the first item raises CbMaterials_SelectedIndexChanged. Outside
                    // loading, and with a row selected, this assigns the first filtered material
                    // to that row's recognition.
                    this.cbMaterials.SelectedIndex = 0;
                }
                finally
                {
                    this.cbMaterials.EndUpdate();
                }
            }
            else
            {
                // With no match the combo stays empty and disabled, and filteredMats is an empty
                // sequence.
                cbMaterials.Enabled = false;
            }
        }

        /// <summary>
        /// Here happens the loading of the properties of the current selection.
        /// </summary>
        private void LvMatRecognitions_SelectedIndexChanged(object sender, EventArgs e)
        {
            // MultiSelect is off, so the count is 0 when the selection is cleared and 1 otherwise;
            // the else branch handles the cleared case.
            if (1 == this.lvMatRecognitions.SelectedItems.Count)
            {
                var index = (int)this.lvMatRecognitions.SelectedItems[0].Tag;
                if (0 > index)
                {
                    this.gbRecognition.Enabled = false;
                    this.gbAxisLibrary.Enabled = false;
                    return;
                }

                this.gbRecognition.Enabled = true;

                var matRec = this.recognitionData.List[index];
                switch (matRec.RecognitionType)
                {
                    // Checked is set in code here. The radio buttons react only to Click, so this
                    // does not change the stored recognition type.
                    case MaterialRecognitionType.Auto:
                        this.rbAutomatic.Checked = true;
                        this.rbUser.Checked = false;
                        this.gbAxisLibrary.Enabled = false;
                       
                        break;
                    case MaterialRecognitionType.User:
                        this.rbAutomatic.Checked = false;
                        this.rbUser.Checked = true;
                        this.gbAxisLibrary.Enabled = true;

                        // A User entry with no chosen material leaves the library combos showing
                        // what they showed before.
                        if (matRec.AxisMaterial == null)
                        {
                            break;
                        }

                        // loading stops the combo handlers from rebuilding the list or overwriting
                        // AxisMaterial while the stored choice is displayed. The order matters:
                        // the filters are set first, the list is rebuilt for them, and only then
                        // is the material picked.
                        this.loading = true;
                        try
                        {
                            // Anonymous objects with the same property names and types in one
                            // assembly compare by value. So IndexOf finds the item built by
                            // FillMaterialStandards whose Text and Value match the stored
                            // standard.
                            this.cbStandard.SelectedIndex = cbStandard.Items.IndexOf(new { Text = AxisMaterials.Titles[(int)matRec.AxisMaterial.ExportStandard], Value = (int)matRec.AxisMaterial.ExportStandard });
                            this.cbMaterialTypes.SelectedIndex = 
                            cbMaterialTypes.Items.IndexOf(new { Text = AxisMaterials.MaterialTypeNames[matRec.AxisMaterial.TypeCode], Value = matRec.AxisMaterial.TypeCode });
                            this.FillMaterialsOf(cbStandard.SelectedIndex, cbMaterialTypes.SelectedIndex);
                            // If the name is not in the filtered list, IndexOf gives -1, which
                            // leaves no material selected.
                            this.cbMaterials.SelectedIndex = cbMaterials.Items.IndexOf(matRec.AxisMaterial.Name);
                        }
                        finally
                        {
                            this.loading = false;
                        }

                        break;
                }
            }
            else
            {
                this.gbRecognition.Enabled = false;
                this.gbAxisLibrary.Enabled = false;
            }
        }

        /// <summary>
        /// Marks the selected entry as a user choice and shows the User icon; the entry's
        /// AxisMaterial is left unchanged.
        /// </summary>
        private void RbUser_Click(object sender, EventArgs e)
        {
            if (1 != this.lvMatRecognitions.SelectedIndices.Count)
            {
                return;
            }

            var selectedWrapper = this.lvMatRecognitions.SelectedItems[0];
            var index = (int)selectedWrapper.Tag;

            if (0 > index)
            {
                return;
            }

            var recognition = this.recognitionData.List[index];
            recognition.RecognitionType = MaterialRecognitionType.User;
            selectedWrapper.ImageIndex = 1;
            this.gbAxisLibrary.Enabled = true;
        }

        /// <summary>
        /// Mirror of RbUser_Click. AxisMaterial stays in place, so switching back to User keeps the
        /// earlier pick.
        /// </summary>
        private void RbAutomatic_Click(object sender, EventArgs e)
        {            
            if (1 != this.lvMatRecognitions.SelectedIndices.Count)
            {
                return;
            }

            var selectedWrapper = this.lvMatRecognitions.SelectedItems[0];
            var index = (int)selectedWrapper.Tag;

            if (0 > index)
            {
                return;
            }

            var recognition = this.recognitionData.List[index];
            recognition.RecognitionType = MaterialRecognitionType.Auto;
            selectedWrapper.ImageIndex = 0;
            this.gbAxisLibrary.Enabled = false;
        }

        private void CbMaterials_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.loading)
            {
                return;
            }

            if (1 != this.lvMatRecognitions.SelectedIndices.Count)
            {
                return;
            }

            var selectedWrapper = this.lvMatRecognitions.SelectedItems[0];
            var index = (int)selectedWrapper.Tag;

            if (0 > index)
            {
                return;
            }

            var recognition = this.recognitionData.List[index];

            var comboSelectedIndex = this.cbMaterials.SelectedIndex;
            // The combo position maps to the same position in filteredMats because FillMaterialsOf
            // added the names in that order. For example, picking the fourth name takes element 3.
            var selectedMaterial = this.filteredMats.ElementAt(comboSelectedIndex);

            if (selectedMaterial == null)
                return;

            recognition.AxisMaterial = selectedMaterial;
        }

        private void CbStandard_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.loading)
            {
                return;
            }

            // Rebuilding the list selects its first material, which then becomes the selected
            // entry's AxisMaterial through CbMaterials_SelectedIndexChanged.
            this.FillMaterialsOf(cbStandard.SelectedIndex, cbMaterialTypes.SelectedIndex);
        }

        private void CbMaterialTypes_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.loading)
            {
                return;
            }

            // Same path as the standard filter: the rebuilt list's first material is assigned to
            // the selected entry.
            this.FillMaterialsOf(cbStandard.SelectedIndex, cbMaterialTypes.SelectedIndex);
        }

        /// <summary>
        /// Deletes all the material recognitions. (NOT THE UNDOABLE STEP !!!)
        /// </summary>
        private void BtnDeleteAll_Click(object sender, EventArgs e)
        {
            if (DialogResult.Yes != MessageBox.Show("Are you sure you want to delete all preferences?", "Info",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation))
            {
                return;
            }

            // Only the in-memory data is cleared here. The file changes only on OK through
            // SaveData, while other closes restore the temp backup.
            this.recognitionData.Clear();

            // loading keeps the filter resets inside FillComboBoxes from touching any entry while
            // the list is rebuilt.
            this.loading = true;
            try
            {
                this.FillComboBoxes();
            }
            finally
            {
                this.loading = false;
            }
        }

        private void MaterialRecognitionForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // OK comes from button1's DialogResult. The Cancel button, Escape (through
            // CancelButton) or the close box give another result, which restores the backup.
            if (this.DialogResult == DialogResult.OK)
            {
                this.recognitionData.SaveData();
            }
            else
            {
                this.recognitionData.LoadFromTemp();
            }
        }

        /// <summary>
        /// Saves the temporary backup of the settings at the form first appearance.
        /// </summary>
        private void MaterialRecognitionForm_Shown(object sender, EventArgs e)
        {
            // Shown runs after the constructor has loaded the file, so the backup holds the state
            // from before any edit made in this session.
            this.recognitionData.SaveToTemp();
        }

        #region Windows Form Designer generated code

        protected override void Dispose(bool disposing)
        {
            // components owns imageList1, so disposing it also releases the image list.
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
            this.lvMatRecognitions = new ListView();
            this.columnHeader1 = new ColumnHeader();
            this.columnHeader2 = new ColumnHeader();
            this.imageList1 = new ImageList(this.components);
            this.gbAxisLibrary = new GroupBox();
            this.cbMaterials = new ComboBox();
            this.label2 = new Label();
            this.cbStandard = new ComboBox();
            this.label1 = new Label();
            this.cbMaterialTypes = new ComboBox();
            this.lbStandard = new Label();
            this.button2 = new Button();
            this.button1 = new Button();
            this.btnDeleteAll = new Button();
            this.rbAutomatic = new RadioButton();
            this.rbUser = new RadioButton();
            this.gbRecognition = new GroupBox();
            this.gbAxisLibrary.SuspendLayout();
            this.gbRecognition.SuspendLayout();
            this.SuspendLayout();
            this.lvMatRecognitions.Activation = ItemActivation.OneClick;
            this.lvMatRecognitions.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            this.lvMatRecognitions.Columns.AddRange(new[] {
            this.columnHeader1,
            this.columnHeader2});
            this.lvMatRecognitions.FullRowSelect = true;
            this.lvMatRecognitions.GridLines = true;
            this.lvMatRecognitions.HideSelection = false;
            this.lvMatRecognitions.Location = new Point(16, 15);
            this.lvMatRecognitions.Margin = new Padding(4);
            this.lvMatRecognitions.MultiSelect = false;
            this.lvMatRecognitions.Name = "lvMatRecognitions";
            this.lvMatRecognitions.Size = new Size(577, 751);
            this.lvMatRecognitions.SmallImageList = this.imageList1;
            this.lvMatRecognitions.TabIndex = 2;
            this.lvMatRecognitions.UseCompatibleStateImageBehavior = false;
            this.lvMatRecognitions.View = View.Details;
            this.lvMatRecognitions.SelectedIndexChanged += new EventHandler(this.LvMatRecognitions_SelectedIndexChanged);

            this.columnHeader1.Text = "№";
            this.columnHeader1.Width = 30;

            this.columnHeader2.Text = "Material name";
            this.columnHeader2.TextAlign = HorizontalAlignment.Center;
            this.columnHeader2.Width = 390;

            this.imageList1.ColorDepth = ColorDepth.Depth8Bit;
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
            this.gbAxisLibrary.Location = new Point(603, 113);
            this.gbAxisLibrary.Margin = new Padding(4);
            this.gbAxisLibrary.Name = "gbAxisLibrary";
            this.gbAxisLibrary.Padding = new Padding(4);
            this.gbAxisLibrary.Size = new Size(509, 129);
            this.gbAxisLibrary.TabIndex = 10;
            this.gbAxisLibrary.TabStop = false;
            this.gbAxisLibrary.Text = "AxisVM material library";

            this.cbMaterials.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbMaterials.FlatStyle = FlatStyle.Flat;
            this.cbMaterials.FormattingEnabled = true;
            this.cbMaterials.Location = new Point(269, 91);
            this.cbMaterials.Margin = new Padding(4);
            this.cbMaterials.Name = "cbMaterials";
            this.cbMaterials.Size = new Size(231, 24);
            this.cbMaterials.TabIndex = 5;
            this.cbMaterials.SelectedIndexChanged += new EventHandler(this.CbMaterials_SelectedIndexChanged);

            this.label2.ImeMode = ImeMode.NoControl;
            this.label2.Location = new Point(12, 96);
            this.label2.Margin = new Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new Size(247, 16);
            this.label2.TabIndex = 8;
            this.label2.Text = "Materials";
            this.label2.TextAlign = ContentAlignment.MiddleRight;

            this.cbStandard.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbStandard.FlatStyle = FlatStyle.Flat;
            this.cbStandard.FormattingEnabled = true;
            this.cbStandard.Location = new Point(269, 23);
            this.cbStandard.Margin = new Padding(4);
            this.cbStandard.Name = "cbStandard";
            this.cbStandard.Size = new Size(231, 24);
            this.cbStandard.TabIndex = 3;
            this.cbStandard.SelectedIndexChanged += new EventHandler(this.CbStandard_SelectedIndexChanged);

            this.label1.ImeMode = ImeMode.NoControl;
            this.label1.Location = new Point(12, 63);
            this.label1.Margin = new Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new Size(247, 16);
            this.label1.TabIndex = 7;
            this.label1.Text = "Material type";
            this.label1.TextAlign = ContentAlignment.MiddleRight;

            this.cbMaterialTypes.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbMaterialTypes.FlatStyle = FlatStyle.Flat;
            this.cbMaterialTypes.FormattingEnabled = true;
            this.cbMaterialTypes.Location = new Point(269, 58);
            this.cbMaterialTypes.Margin = new Padding(4);
            this.cbMaterialTypes.Name = "cbMaterialTypes";
            this.cbMaterialTypes.Size = new Size(231, 24);
            this.cbMaterialTypes.TabIndex = 4;
            this.cbMaterialTypes.SelectedIndexChanged += new EventHandler(this.CbMaterialTypes_SelectedIndexChanged);

            this.lbStandard.ImeMode = ImeMode.NoControl;
            this.lbStandard.Location = new Point(8, 28);
            this.lbStandard.Margin = new Padding(4, 0, 4, 0);
            this.lbStandard.Name = "lbStandard";
            this.lbStandard.Size = new Size(251, 16);
            this.lbStandard.TabIndex = 6;
            this.lbStandard.Text = "Standard";
            this.lbStandard.TextAlign = ContentAlignment.MiddleRight;

            this.button2.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.button2.DialogResult = DialogResult.Cancel;
            this.button2.FlatStyle = FlatStyle.Flat;
            this.button2.ImeMode = ImeMode.NoControl;
            this.button2.Location = new Point(1001, 763);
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
            this.button1.Location = new Point(883, 763);
            this.button1.Margin = new Padding(4);
            this.button1.Name = "button1";
            this.button1.Size = new Size(111, 28);
            this.button1.TabIndex = 13;
            this.button1.Text = "OK";
            this.button1.UseVisualStyleBackColor = true;

            this.btnDeleteAll.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnDeleteAll.FlatStyle = FlatStyle.Flat;
            this.btnDeleteAll.ImeMode = ImeMode.NoControl;
            this.btnDeleteAll.Location = new Point(603, 250);
            this.btnDeleteAll.Margin = new Padding(4);
            this.btnDeleteAll.Name = "btnDeleteAll";
            this.btnDeleteAll.Size = new Size(509, 28);
            this.btnDeleteAll.TabIndex = 15;
            this.btnDeleteAll.Text = "Delete all preferences";
            this.btnDeleteAll.UseVisualStyleBackColor = true;
            this.btnDeleteAll.Click += new EventHandler(this.BtnDeleteAll_Click);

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
            this.gbRecognition.Location = new Point(603, 15);
            this.gbRecognition.Margin = new Padding(4);
            this.gbRecognition.Name = "gbRecognition";
            this.gbRecognition.Padding = new Padding(4);
            this.gbRecognition.Size = new Size(509, 91);
            this.gbRecognition.TabIndex = 3;
            this.gbRecognition.TabStop = false;
            this.gbRecognition.Text = "Recognition types";
            this.AcceptButton = this.button1;
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.button2;
            this.ClientSize = new Size(1124, 806);
            this.Controls.Add(this.btnDeleteAll);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.gbAxisLibrary);
            this.Controls.Add(this.gbRecognition);
            this.Controls.Add(this.lvMatRecognitions);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Margin = new Padding(4);
            this.MaximizeBox = false;
            this.Name = "MaterialRecognitionForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Material recognition preferences";
            this.FormClosing += new FormClosingEventHandler(this.MaterialRecognitionForm_FormClosing);
            this.Shown += new EventHandler(this.MaterialRecognitionForm_Shown);
            this.gbAxisLibrary.ResumeLayout(false);
            this.gbRecognition.ResumeLayout(false);
            this.gbRecognition.PerformLayout();
            this.ResumeLayout(false);
            
        }
        #endregion

        #region Windows Form item definitions.

        private IContainer components;

        private ListView lvMatRecognitions;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;

        private GroupBox gbAxisLibrary;
        private ComboBox cbMaterials;
        private Label label2;
        private ComboBox cbStandard;
        private Label label1;
        private ComboBox cbMaterialTypes;
        private Label lbStandard;
        private Button button2;
        /// <summary>
        /// Its DialogResult of OK is what makes FormClosing save the data.
        /// </summary>
        private Button button1;

        /// <summary>
        /// Images 0 and 1 are the Auto and User marks, set on list rows through ImageIndex.
        /// </summary>
        private ImageList imageList1;

        private Button btnDeleteAll;

        /// <summary>
        /// Both radio buttons are wired to Click, not CheckedChanged, so only user clicks change a
        /// recognition's type.
        /// </summary>
        private RadioButton rbAutomatic;
        private RadioButton rbUser;
        private GroupBox gbRecognition;
        #endregion
    }
}
