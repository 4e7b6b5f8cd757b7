/*
 * Dialog for the default widths and heights of nodal and linear supports, in millimetres. The
 * properties start at the same values as the text boxes and change only when OK is clicked; Cancel
 * closes without touching them.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace TeklaApiDLL {
    class DefaultSupportParams : System.Windows.Forms.Form {
        private System.ComponentModel.IContainer components = null;

        private Button btn_cancel;
        private Button btn_ok;
        private TextBox tb_nodalsupportheight;
        private Label label1;
        private TextBox tb_nodalsupportwidth;
        private Label label6;
        private TextBox tb_linearsupportheight;
        private Label label2;
        private TextBox tb_linearsupportwidth;
        private Label label3;

        /// <summary>
        /// These defaults match the initial text box contents, so reading the properties after
        /// Cancel gives 1500 and 500.
        /// </summary>
        internal double NodalSupportWidth { get; private set; } = 1500;
        internal double NodalSupportHeight { get; private set; } = 500;
        internal double LinearSupportWidth { get; private set; } = 1500;
        internal double LinearSupportHeight { get; private set; } = 500;

        internal DefaultSupportParams() {
            InitializeComponent();
        }

        /// <summary>
        /// Each box is parsed separately with the current culture. Text that does not parse keeps
        /// the previous value, so "abc" in the nodal width box leaves 1500 while the other three
        /// boxes still update.
        /// </summary>
        private void btn_ok_Click(object sender, EventArgs e) {
            double numericValue;
            if (double.TryParse(tb_nodalsupportwidth.Text, out numericValue)) {
                NodalSupportWidth = numericValue;
            }

            if (double.TryParse(tb_nodalsupportheight.Text, out numericValue)) {
                NodalSupportHeight = numericValue;
            }

            if (double.TryParse(tb_linearsupportwidth.Text, out numericValue)) {
                LinearSupportWidth = numericValue;
            }

            if (double.TryParse(tb_linearsupportheight.Text, out numericValue)) {
                LinearSupportHeight = numericValue;
            }
        }

        /// <summary>
        /// Releases the designer-created components before the base form's own disposal.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DefaultSupportParams));
            this.btn_cancel = new System.Windows.Forms.Button();
            this.btn_ok = new System.Windows.Forms.Button();
            this.tb_nodalsupportheight = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.tb_nodalsupportwidth = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.tb_linearsupportheight = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tb_linearsupportwidth = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // btn_cancel
            // 
            this.btn_cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btn_cancel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btn_cancel.Location = new System.Drawing.Point(220, 121);
            this.btn_cancel.Name = "btn_cancel";
            this.btn_cancel.Size = new System.Drawing.Size(75, 23);
            this.btn_cancel.TabIndex = 31;
            this.btn_cancel.Text = "Cancel";
            this.btn_cancel.UseVisualStyleBackColor = true;
            // 
            // btn_ok
            // 
            this.btn_ok.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_ok.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btn_ok.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btn_ok.Location = new System.Drawing.Point(136, 121);
            this.btn_ok.Name = "btn_ok";
            this.btn_ok.Size = new System.Drawing.Size(75, 23);
            this.btn_ok.TabIndex = 30;
            this.btn_ok.Text = "OK";
            this.btn_ok.UseVisualStyleBackColor = true;
            this.btn_ok.Click += new System.EventHandler(this.btn_ok_Click);
            // 
            // tb_nodalsupportheight
            // 
            this.tb_nodalsupportheight.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.tb_nodalsupportheight.Location = new System.Drawing.Point(218, 33);
            this.tb_nodalsupportheight.Name = "tb_nodalsupportheight";
            this.tb_nodalsupportheight.Size = new System.Drawing.Size(75, 20);
            this.tb_nodalsupportheight.TabIndex = 22;
            this.tb_nodalsupportheight.Text = "500";
            this.tb_nodalsupportheight.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label1.Location = new System.Drawing.Point(12, 36);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(197, 13);
            this.label1.TabIndex = 23;
            this.label1.Text = "Nodal support height [mm]";
            // 
            // tb_nodalsupportwidth
            // 
            this.tb_nodalsupportwidth.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.tb_nodalsupportwidth.Location = new System.Drawing.Point(218, 7);
            this.tb_nodalsupportwidth.Name = "tb_nodalsupportwidth";
            this.tb_nodalsupportwidth.Size = new System.Drawing.Size(75, 20);
            this.tb_nodalsupportwidth.TabIndex = 20;
            this.tb_nodalsupportwidth.Text = "1500";
            this.tb_nodalsupportwidth.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label6
            // 
            this.label6.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label6.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label6.Location = new System.Drawing.Point(12, 10);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(200, 13);
            this.label6.TabIndex = 21;
            this.label6.Text = "Nodal support width [mm]";
            // 
            // tb_linearsupportheight
            // 
            this.tb_linearsupportheight.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.tb_linearsupportheight.Location = new System.Drawing.Point(218, 85);
            this.tb_linearsupportheight.Name = "tb_linearsupportheight";
            this.tb_linearsupportheight.Size = new System.Drawing.Size(75, 20);
            this.tb_linearsupportheight.TabIndex = 34;
            this.tb_linearsupportheight.Text = "500";
            this.tb_linearsupportheight.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label2.Location = new System.Drawing.Point(12, 88);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(197, 13);
            this.label2.TabIndex = 35;
            this.label2.Text = "Linear support height [mm]";
            // 
            // tb_linearsupportwidth
            // 
            this.tb_linearsupportwidth.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.tb_linearsupportwidth.Location = new System.Drawing.Point(218, 59);
            this.tb_linearsupportwidth.Name = "tb_linearsupportwidth";
            this.tb_linearsupportwidth.Size = new System.Drawing.Size(75, 20);
            this.tb_linearsupportwidth.TabIndex = 32;
            this.tb_linearsupportwidth.Text = "1500";
            this.tb_linearsupportwidth.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label3
            // 
            this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label3.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label3.Location = new System.Drawing.Point(12, 62);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(200, 13);
            this.label3.TabIndex = 33;
            this.label3.Text = "Linear support width [mm]";
            // 
            // DefaultSupportParams
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(307, 154);
            this.Controls.Add(this.tb_linearsupportheight);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.tb_linearsupportwidth);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.btn_cancel);
            this.Controls.Add(this.btn_ok);
            this.Controls.Add(this.tb_nodalsupportheight);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.tb_nodalsupportwidth);
            this.Controls.Add(this.label6);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "DefaultSupportParams";
            this.Text = "Default support parameters";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
