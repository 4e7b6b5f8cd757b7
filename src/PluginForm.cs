/*
 * Collects export and import settings from the controls, checks them on the UI thread and hands
 * them to one of two BackgroundWorkers. Export settings are passed as values and ExportToAxis is
 * built in the worker; an import's ImportFromAxis is built and validated first and passed in ready
 * to run. RunJob starts both kinds of job: it disables the controls through SetBusy before
 * starting the worker. One shared handler clamps progress into the bar for both workers, and
 * another re-enables the controls and shows any exception the job threw. The DefaultSupportParams
 * dialog lives as long as the form, is handed to every import and is disposed with the form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using TSA = Tekla.Structures.Analysis;

namespace TeklaApiDLL {
    /// <summary>
    /// The plug-in's dialog: the start of the export (ExportToAxis), the import (ImportFromAxis) and
    /// the material preferences (MaterialRecognitionForm). The export and the import run in a
    /// BackgroundWorker; the dialogs that they open (MaterialSettings, ImportMaterialSettings,
    /// WorkflowResults) are shown modally from the worker thread. While a job runs the controls are
    /// disabled and the form cannot be closed.
    /// </summary>
    public class PluginForm : System.Windows.Forms.Form {
        /// <summary>The Importable members offered to the user, in the order of clbImportables.</summary>
        private static readonly Importable[] offeredImportables = {
            Importable.Columns, Importable.Beams, Importable.Walls,
            Importable.SlabsAndPlates, Importable.Supports, Importable.Reinforcement
        };

        /// <summary>Kept for the whole session, so the sizes typed once reach every import.</summary>
        private readonly DefaultSupportParams supportParams = new DefaultSupportParams();

        public PluginForm() {
            InitializeComponent();
            this.Text = Constants.PluginName;

            // Only AnalysisModel objects from the enumerator add a name, and any other object is
            // skipped; the first name is selected. With no models the combo stays empty, so
            // AnalysisModelName returns an empty string, which btnExport_Click rejects.
            TSA.AnalysisObjectEnumerator analysisModels = new TSA.Analysis().GetAnalysisObjectSelector().GetAnalysisModels();
            while (analysisModels.MoveNext()) {
                if (analysisModels.Current is TSA.AnalysisModel analysisModel) {
                    cbAnalysisModel.Items.Add(analysisModel.AnalysisModelName);
                }
            }
            if (cbAnalysisModel.Items.Count > 0) {
                cbAnalysisModel.SelectedIndex = 0;
            }

            // The last item is preselected, and the text of the chosen item is what ExportToAxis
            // receives.
            cbTargetVersion.Items.AddRange(new object[] { "AxisVM X5", "AxisVM X6", "AxisVM X7", "AxisVM X8" });
            cbTargetVersion.SelectedIndex = cbTargetVersion.Items.Count - 1;

            // Items are added in offeredImportables order and all start checked. A checked index
            // therefore maps straight back to offeredImportables in btnImport_Click, so reordering
            // one without the other imports the wrong elements.
            foreach (Importable importable in offeredImportables) {
                clbImportables.Items.Add(importable.ToFriendlyString(), true);
            }
        }

        /// <summary>
        /// Returns an empty string rather than null when nothing is selected, so callers can test
        /// Length and pass the value on without a null check.
        /// </summary>
        private string AnalysisModelName {
            get { return cbAnalysisModel.SelectedItem as string ?? ""; }
        }

        /// <summary>
        /// The dialog starts at the path already typed, and only OK writes a path back, so
        /// cancelling keeps the old text.
        /// </summary>
        private void btnBrowseExport_Click(object sender, EventArgs e) {
            using (SaveFileDialog dialog = new SaveFileDialog()) {
                dialog.Filter = "All files (*.*)|*.*";
                dialog.FileName = tbExportFile.Text;
                if (dialog.ShowDialog(this) == DialogResult.OK) {
                    tbExportFile.Text = dialog.FileName;
                }
            }
        }

        private void btnBrowseImport_Click(object sender, EventArgs e) {
            using (OpenFileDialog dialog = new OpenFileDialog()) {
                dialog.Filter = "All files (*.*)|*.*";
                dialog.FileName = tbImportFile.Text;
                if (dialog.ShowDialog(this) == DialogResult.OK) {
                    tbImportFile.Text = dialog.FileName;
                }
            }
        }

        /// <summary>
        /// Both checks run before anything starts. The path is trimmed, so a path of only spaces
        /// counts as empty.
        /// </summary>
        private void btnExport_Click(object sender, EventArgs e) {
            if (AnalysisModelName.Length == 0) {
                Utils.ShowErrorMessage("The model has no analysis model to export.");
                return;
            }
            if (tbExportFile.Text.Trim().Length == 0) {
                Utils.ShowErrorMessage("Please choose the output file.");
                return;
            }
            // The controls are read here on the UI thread, because DoWork runs on another thread.
            // RunWorkerAsync takes one object, so the values are packed by position, and the order
            // must match the casts in exportWorker_DoWork.
            object[] arguments = { tbExportFile.Text.Trim(), AnalysisModelName, cbTargetVersion.Text, cbWorkflowCompatible.Checked };
            RunJob(exportWorker, arguments);
        }

        /// <summary>
        /// Runs on the worker thread; ExportToAxis's own dialog (MaterialSettings) is shown from here.
        /// </summary>
        private void exportWorker_DoWork(object sender, DoWorkEventArgs e) {
            // Any exception thrown here reaches worker_RunWorkerCompleted as e.Error.
            object[] arguments = (object[])e.Argument;
            ExportToAxis export = new ExportToAxis((string)arguments[0], (string)arguments[1], (string)arguments[2], (bool)arguments[3]);
            e.Result = export.Export(exportWorker);
        }

        /// <summary>
        /// The same instance is shown each time; ShowDialog does not dispose a form, so its values
        /// persist until Dispose.
        /// </summary>
        private void btnSupportSizes_Click(object sender, EventArgs e) {
            supportParams.StartPosition = FormStartPosition.CenterParent;
            supportParams.ShowDialog(this);
        }

        /// <summary>
        /// Opens and validates the file on the UI thread (ValidateFile shows its own messages), then
        /// runs Import in the worker, which disposes the importer at the end.
        /// </summary>
        private void btnImport_Click(object sender, EventArgs e) {
            // An empty or missing path fails File.Exists and stops here, and the message names the
            // path.
            string fileName = tbImportFile.Text.Trim();
            if (!File.Exists(fileName)) {
                Utils.ShowErrorMessage("The file does not exist: " + fileName);
                return;
            }

            // With nothing checked the list is empty and is still passed on.
            List<Importable> importables = new List<Importable>();
            foreach (int index in clbImportables.CheckedIndices) {
                importables.Add(offeredImportables[index]);
            }

            ImportOptions options = new ImportOptions();
            options.filename = fileName;
            // Overwrite is the default, so any state other than Update checked maps to Overwrite.
            options.modelHandling = rbUpdate.Checked ? ModelHandling.Update : ModelHandling.Overwrite;
            options.analysisModelName = AnalysisModelName;
            // The range and step of nudTolerance are set in InitializeComponent; its decimal Value
            // is cast to double for ImportOptions.
            options.editingTolerance = (double)nudTolerance.Value;
            options.fitWorkArea = cbFitWorkArea.Checked;

            // importer is declared outside the try so the catch can dispose a partly set-up
            // importer. Once RunJob is reached, importWorker_DoWork owns it and disposes it.
            ImportFromAxis importer = null;
            try {
                importer = new ImportFromAxis(fileName);
                // ValidateFile shows its own messages, so a false result only disposes the
                // importer and returns, with no second message.
                if (!importer.ValidateFile()) {
                    importer.Dispose();
                    return;
                }
                importer.Init(options, supportParams, importables);
            } catch (Exception ex) {
                if (importer != null) {
                    importer.Dispose();
                }
                Utils.ShowErrorMessage(ex.Message);
                return;
            }
            RunJob(importWorker, importer);
        }

        private void importWorker_DoWork(object sender, DoWorkEventArgs e) {
            // The using disposes the importer whether Import returns or throws; a thrown exception
            // then reaches worker_RunWorkerCompleted as e.Error.
            using (ImportFromAxis importer = (ImportFromAxis)e.Argument) {
                e.Result = importer.Import(importWorker);
            }
        }

        /// <summary>
        /// The using disposes the preferences form once its modal dialog closes.
        /// </summary>
        private void btnMaterialPreferences_Click(object sender, EventArgs e) {
            using (MaterialRecognitionForm form = new MaterialRecognitionForm(Constants.GetMaterialRecognitionFilePath())) {
                form.ShowDialog(this);
            }
        }

        private void btnClose_Click(object sender, EventArgs e) {
            Close();
        }

        /// <summary>
        /// The bar is reset so that a previous job's value is not shown. RunWorkerAsync throws if
        /// the worker is already busy, and SetBusy(true) prevents that by disabling the group boxes
        /// that hold both start buttons.
        /// </summary>
        private void RunJob(BackgroundWorker worker, object argument) {
            SetBusy(true);
            progressBar.Value = 0;
            worker.RunWorkerAsync(argument);
        }

        /// <summary>
        /// Disables everything that could start a second job, open another dialog or close the
        /// form; btnSupportSizes is inside gbImport, so it is disabled too. The progress bar stays
        /// enabled.
        /// </summary>
        private void SetBusy(bool busy) {
            gbExport.Enabled = !busy;
            gbImport.Enabled = !busy;
            cbAnalysisModel.Enabled = !busy;
            btnMaterialPreferences.Enabled = !busy;
            btnClose.Enabled = !busy;
            UseWaitCursor = busy;
        }

        /// <summary>
        /// Setting ProgressBar.Value outside Minimum..Maximum throws, so the value is clamped. With
        /// the default 0 to 100 range, a report of 120 shows as 100 and a report of -5 as 0.
        /// </summary>
        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e) {
            progressBar.Value = Math.Max(progressBar.Minimum, Math.Min(progressBar.Maximum, e.ProgressPercentage));
        }

        /// <summary>
        /// Runs on the UI thread for both workers. The controls are re-enabled first, so the form
        /// stays usable after a failure; on error the bar is cleared and only the exception's
        /// message is shown.
        /// </summary>
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            SetBusy(false);
            if (e.Error != null) {
                progressBar.Value = 0;
                Utils.ShowErrorMessage(e.Error.Message);
            }
        }

        /// <summary>
        /// btnClose is already disabled during a job, so this blocks the title-bar close and other
        /// close requests while a worker still uses the form.
        /// </summary>
        private void PluginForm_FormClosing(object sender, FormClosingEventArgs e) {
            if (exportWorker.IsBusy || importWorker.IsBusy) {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// supportParams comes from a field initializer and is not in components, so it has to be
        /// disposed here explicitly.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
                supportParams.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.lbAnalysisModel = new System.Windows.Forms.Label();
            this.cbAnalysisModel = new System.Windows.Forms.ComboBox();
            this.gbExport = new System.Windows.Forms.GroupBox();
            this.lbTargetVersion = new System.Windows.Forms.Label();
            this.cbTargetVersion = new System.Windows.Forms.ComboBox();
            this.cbWorkflowCompatible = new System.Windows.Forms.CheckBox();
            this.lbExportFile = new System.Windows.Forms.Label();
            this.tbExportFile = new System.Windows.Forms.TextBox();
            this.btnBrowseExport = new System.Windows.Forms.Button();
            this.btnExport = new System.Windows.Forms.Button();
            this.gbImport = new System.Windows.Forms.GroupBox();
            this.lbImportFile = new System.Windows.Forms.Label();
            this.tbImportFile = new System.Windows.Forms.TextBox();
            this.btnBrowseImport = new System.Windows.Forms.Button();
            this.lbModelHandling = new System.Windows.Forms.Label();
            this.rbOverwrite = new System.Windows.Forms.RadioButton();
            this.rbUpdate = new System.Windows.Forms.RadioButton();
            this.lbTolerance = new System.Windows.Forms.Label();
            this.nudTolerance = new System.Windows.Forms.NumericUpDown();
            this.cbFitWorkArea = new System.Windows.Forms.CheckBox();
            this.lbImportables = new System.Windows.Forms.Label();
            this.clbImportables = new System.Windows.Forms.CheckedListBox();
            this.btnSupportSizes = new System.Windows.Forms.Button();
            this.btnImport = new System.Windows.Forms.Button();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.btnMaterialPreferences = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.exportWorker = new System.ComponentModel.BackgroundWorker();
            this.importWorker = new System.ComponentModel.BackgroundWorker();
            this.gbExport.SuspendLayout();
            this.gbImport.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudTolerance)).BeginInit();
            this.SuspendLayout();
            // 
            // lbAnalysisModel
            // 
            this.lbAnalysisModel.Location = new System.Drawing.Point(12, 15);
            this.lbAnalysisModel.Name = "lbAnalysisModel";
            this.lbAnalysisModel.Size = new System.Drawing.Size(100, 13);
            this.lbAnalysisModel.TabIndex = 0;
            this.lbAnalysisModel.Text = "Analysis model";
            // 
            // cbAnalysisModel
            // 
            this.cbAnalysisModel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbAnalysisModel.Location = new System.Drawing.Point(122, 12);
            this.cbAnalysisModel.Name = "cbAnalysisModel";
            this.cbAnalysisModel.Size = new System.Drawing.Size(296, 21);
            this.cbAnalysisModel.TabIndex = 1;
            // 
            // gbExport
            // 
            this.gbExport.Controls.Add(this.lbTargetVersion);
            this.gbExport.Controls.Add(this.cbTargetVersion);
            this.gbExport.Controls.Add(this.cbWorkflowCompatible);
            this.gbExport.Controls.Add(this.lbExportFile);
            this.gbExport.Controls.Add(this.tbExportFile);
            this.gbExport.Controls.Add(this.btnBrowseExport);
            this.gbExport.Controls.Add(this.btnExport);
            this.gbExport.Location = new System.Drawing.Point(12, 42);
            this.gbExport.Name = "gbExport";
            this.gbExport.Size = new System.Drawing.Size(406, 110);
            this.gbExport.TabIndex = 2;
            this.gbExport.TabStop = false;
            this.gbExport.Text = "Export";
            // 
            // lbTargetVersion
            // 
            this.lbTargetVersion.Location = new System.Drawing.Point(10, 24);
            this.lbTargetVersion.Name = "lbTargetVersion";
            this.lbTargetVersion.Size = new System.Drawing.Size(98, 13);
            this.lbTargetVersion.TabIndex = 0;
            this.lbTargetVersion.Text = "Target version";
            // 
            // cbTargetVersion
            // 
            this.cbTargetVersion.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbTargetVersion.Location = new System.Drawing.Point(110, 21);
            this.cbTargetVersion.Name = "cbTargetVersion";
            this.cbTargetVersion.Size = new System.Drawing.Size(120, 21);
            this.cbTargetVersion.TabIndex = 1;
            // 
            // cbWorkflowCompatible
            // 
            this.cbWorkflowCompatible.Location = new System.Drawing.Point(246, 22);
            this.cbWorkflowCompatible.Name = "cbWorkflowCompatible";
            this.cbWorkflowCompatible.Size = new System.Drawing.Size(150, 19);
            this.cbWorkflowCompatible.TabIndex = 2;
            this.cbWorkflowCompatible.Text = "Workflow compatible";
            this.cbWorkflowCompatible.UseVisualStyleBackColor = true;
            // 
            // lbExportFile
            // 
            this.lbExportFile.Location = new System.Drawing.Point(10, 53);
            this.lbExportFile.Name = "lbExportFile";
            this.lbExportFile.Size = new System.Drawing.Size(98, 13);
            this.lbExportFile.TabIndex = 3;
            this.lbExportFile.Text = "Output file";
            // 
            // tbExportFile
            // 
            this.tbExportFile.Location = new System.Drawing.Point(110, 50);
            this.tbExportFile.Name = "tbExportFile";
            this.tbExportFile.Size = new System.Drawing.Size(250, 20);
            this.tbExportFile.TabIndex = 4;
            // 
            // btnBrowseExport
            // 
            this.btnBrowseExport.Location = new System.Drawing.Point(366, 49);
            this.btnBrowseExport.Name = "btnBrowseExport";
            this.btnBrowseExport.Size = new System.Drawing.Size(30, 22);
            this.btnBrowseExport.TabIndex = 5;
            this.btnBrowseExport.Text = "...";
            this.btnBrowseExport.UseVisualStyleBackColor = true;
            this.btnBrowseExport.Click += new System.EventHandler(this.btnBrowseExport_Click);
            // 
            // btnExport
            // 
            this.btnExport.Location = new System.Drawing.Point(321, 78);
            this.btnExport.Name = "btnExport";
            this.btnExport.Size = new System.Drawing.Size(75, 23);
            this.btnExport.TabIndex = 6;
            this.btnExport.Text = "Export";
            this.btnExport.UseVisualStyleBackColor = true;
            this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
            // 
            // gbImport
            // 
            this.gbImport.Controls.Add(this.lbImportFile);
            this.gbImport.Controls.Add(this.tbImportFile);
            this.gbImport.Controls.Add(this.btnBrowseImport);
            this.gbImport.Controls.Add(this.lbModelHandling);
            this.gbImport.Controls.Add(this.rbOverwrite);
            this.gbImport.Controls.Add(this.rbUpdate);
            this.gbImport.Controls.Add(this.lbTolerance);
            this.gbImport.Controls.Add(this.nudTolerance);
            this.gbImport.Controls.Add(this.cbFitWorkArea);
            this.gbImport.Controls.Add(this.lbImportables);
            this.gbImport.Controls.Add(this.clbImportables);
            this.gbImport.Controls.Add(this.btnSupportSizes);
            this.gbImport.Controls.Add(this.btnImport);
            this.gbImport.Location = new System.Drawing.Point(12, 160);
            this.gbImport.Name = "gbImport";
            this.gbImport.Size = new System.Drawing.Size(406, 212);
            this.gbImport.TabIndex = 3;
            this.gbImport.TabStop = false;
            this.gbImport.Text = "Import";
            // 
            // lbImportFile
            // 
            this.lbImportFile.Location = new System.Drawing.Point(10, 24);
            this.lbImportFile.Name = "lbImportFile";
            this.lbImportFile.Size = new System.Drawing.Size(98, 13);
            this.lbImportFile.TabIndex = 0;
            this.lbImportFile.Text = "Input file";
            // 
            // tbImportFile
            // 
            this.tbImportFile.Location = new System.Drawing.Point(110, 21);
            this.tbImportFile.Name = "tbImportFile";
            this.tbImportFile.Size = new System.Drawing.Size(250, 20);
            this.tbImportFile.TabIndex = 1;
            // 
            // btnBrowseImport
            // 
            this.btnBrowseImport.Location = new System.Drawing.Point(366, 20);
            this.btnBrowseImport.Name = "btnBrowseImport";
            this.btnBrowseImport.Size = new System.Drawing.Size(30, 22);
            this.btnBrowseImport.TabIndex = 2;
            this.btnBrowseImport.Text = "...";
            this.btnBrowseImport.UseVisualStyleBackColor = true;
            this.btnBrowseImport.Click += new System.EventHandler(this.btnBrowseImport_Click);
            // 
            // lbModelHandling
            // 
            this.lbModelHandling.Location = new System.Drawing.Point(10, 51);
            this.lbModelHandling.Name = "lbModelHandling";
            this.lbModelHandling.Size = new System.Drawing.Size(98, 13);
            this.lbModelHandling.TabIndex = 3;
            this.lbModelHandling.Text = "Model handling";
            // 
            // rbOverwrite
            // 
            this.rbOverwrite.Checked = true;
            this.rbOverwrite.Location = new System.Drawing.Point(110, 49);
            this.rbOverwrite.Name = "rbOverwrite";
            this.rbOverwrite.Size = new System.Drawing.Size(85, 17);
            this.rbOverwrite.TabIndex = 4;
            this.rbOverwrite.TabStop = true;
            this.rbOverwrite.Text = "Overwrite";
            this.rbOverwrite.UseVisualStyleBackColor = true;
            // 
            // rbUpdate
            // 
            this.rbUpdate.Location = new System.Drawing.Point(220, 49);
            this.rbUpdate.Name = "rbUpdate";
            this.rbUpdate.Size = new System.Drawing.Size(85, 17);
            this.rbUpdate.TabIndex = 5;
            this.rbUpdate.Text = "Update";
            this.rbUpdate.UseVisualStyleBackColor = true;
            // 
            // lbTolerance
            // 
            this.lbTolerance.Location = new System.Drawing.Point(10, 78);
            this.lbTolerance.Name = "lbTolerance";
            this.lbTolerance.Size = new System.Drawing.Size(98, 13);
            this.lbTolerance.TabIndex = 6;
            this.lbTolerance.Text = "Tolerance [mm]";
            // 
            // nudTolerance
            // 
            this.nudTolerance.DecimalPlaces = 3;
            this.nudTolerance.Increment = new decimal(new int[] { 1, 0, 0, 131072 });
            this.nudTolerance.Location = new System.Drawing.Point(110, 76);
            this.nudTolerance.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            this.nudTolerance.Name = "nudTolerance";
            this.nudTolerance.Size = new System.Drawing.Size(100, 20);
            this.nudTolerance.TabIndex = 7;
            this.nudTolerance.Value = new decimal(new int[] { 1, 0, 0, 131072 });
            // 
            // cbFitWorkArea
            // 
            this.cbFitWorkArea.Location = new System.Drawing.Point(220, 77);
            this.cbFitWorkArea.Name = "cbFitWorkArea";
            this.cbFitWorkArea.Size = new System.Drawing.Size(150, 19);
            this.cbFitWorkArea.TabIndex = 8;
            this.cbFitWorkArea.Text = "Fit work area";
            this.cbFitWorkArea.UseVisualStyleBackColor = true;
            // 
            // lbImportables
            // 
            this.lbImportables.Location = new System.Drawing.Point(10, 106);
            this.lbImportables.Name = "lbImportables";
            this.lbImportables.Size = new System.Drawing.Size(98, 13);
            this.lbImportables.TabIndex = 9;
            this.lbImportables.Text = "Elements";
            // 
            // clbImportables
            // 
            this.clbImportables.CheckOnClick = true;
            this.clbImportables.IntegralHeight = false;
            this.clbImportables.Location = new System.Drawing.Point(110, 104);
            this.clbImportables.Name = "clbImportables";
            this.clbImportables.Size = new System.Drawing.Size(170, 98);
            this.clbImportables.TabIndex = 10;
            // 
            // btnSupportSizes
            // 
            this.btnSupportSizes.Location = new System.Drawing.Point(290, 104);
            this.btnSupportSizes.Name = "btnSupportSizes";
            this.btnSupportSizes.Size = new System.Drawing.Size(106, 23);
            this.btnSupportSizes.TabIndex = 11;
            this.btnSupportSizes.Text = "Support sizes...";
            this.btnSupportSizes.UseVisualStyleBackColor = true;
            this.btnSupportSizes.Click += new System.EventHandler(this.btnSupportSizes_Click);
            // 
            // btnImport
            // 
            this.btnImport.Location = new System.Drawing.Point(321, 179);
            this.btnImport.Name = "btnImport";
            this.btnImport.Size = new System.Drawing.Size(75, 23);
            this.btnImport.TabIndex = 12;
            this.btnImport.Text = "Import";
            this.btnImport.UseVisualStyleBackColor = true;
            this.btnImport.Click += new System.EventHandler(this.btnImport_Click);
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(12, 382);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(406, 20);
            this.progressBar.TabIndex = 4;
            // 
            // btnMaterialPreferences
            // 
            this.btnMaterialPreferences.Location = new System.Drawing.Point(12, 412);
            this.btnMaterialPreferences.Name = "btnMaterialPreferences";
            this.btnMaterialPreferences.Size = new System.Drawing.Size(140, 23);
            this.btnMaterialPreferences.TabIndex = 5;
            this.btnMaterialPreferences.Text = "Material preferences...";
            this.btnMaterialPreferences.UseVisualStyleBackColor = true;
            this.btnMaterialPreferences.Click += new System.EventHandler(this.btnMaterialPreferences_Click);
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(343, 412);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 6;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // exportWorker
            // 
            this.exportWorker.WorkerReportsProgress = true;
            this.exportWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.exportWorker_DoWork);
            this.exportWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.worker_ProgressChanged);
            this.exportWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.worker_RunWorkerCompleted);
            // 
            // importWorker
            // 
            this.importWorker.WorkerReportsProgress = true;
            this.importWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.importWorker_DoWork);
            this.importWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.worker_ProgressChanged);
            this.importWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.worker_RunWorkerCompleted);
            // 
            // PluginForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(430, 447);
            this.Controls.Add(this.lbAnalysisModel);
            this.Controls.Add(this.cbAnalysisModel);
            this.Controls.Add(this.gbExport);
            this.Controls.Add(this.gbImport);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.btnMaterialPreferences);
            this.Controls.Add(this.btnClose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "PluginForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PluginForm_FormClosing);
            this.gbExport.ResumeLayout(false);
            this.gbExport.PerformLayout();
            this.gbImport.ResumeLayout(false);
            this.gbImport.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudTolerance)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        #region Windows Form item definitions.

        private IContainer components;

        private Label lbAnalysisModel;
        private ComboBox cbAnalysisModel;

        private GroupBox gbExport;
        private Label lbTargetVersion;
        private ComboBox cbTargetVersion;
        private CheckBox cbWorkflowCompatible;
        private Label lbExportFile;
        private TextBox tbExportFile;
        private Button btnBrowseExport;
        private Button btnExport;

        private GroupBox gbImport;
        private Label lbImportFile;
        private TextBox tbImportFile;
        private Button btnBrowseImport;
        private Label lbModelHandling;
        private RadioButton rbOverwrite;
        private RadioButton rbUpdate;
        private Label lbTolerance;
        private NumericUpDown nudTolerance;
        private CheckBox cbFitWorkArea;
        private Label lbImportables;
        private CheckedListBox clbImportables;
        private Button btnSupportSizes;
        private Button btnImport;

        private ProgressBar progressBar;
        private Button btnMaterialPreferences;
        private Button btnClose;

        /// <summary>
        /// Both workers share the progress and completion handlers, and each has its own DoWork.
        /// </summary>
        private BackgroundWorker exportWorker;
        private BackgroundWorker importWorker;
        #endregion
    }
}
