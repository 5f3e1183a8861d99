namespace PATConfigurator.Procedures.configurateTestMetod
{
    partial class controlHVConfigurate
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.tableLayoutIdelta = new System.Windows.Forms.TableLayoutPanel();
            this.labelHV_time = new ComponentFactory.Krypton.Toolkit.KryptonLabel();
            this.textBoxHV_time = new ComponentFactory.Krypton.Toolkit.KryptonNumericUpDown();
            this.labelHV_TimeError = new ComponentFactory.Krypton.Toolkit.KryptonLabel();
            this.labelUn = new ComponentFactory.Krypton.Toolkit.KryptonLabel();
            this.textBoxUn = new ComponentFactory.Krypton.Toolkit.KryptonComboBox();
            this.labelHV_LimitError = new ComponentFactory.Krypton.Toolkit.KryptonLabel();
            this.textBoxHV_Limit = new ComponentFactory.Krypton.Toolkit.KryptonTextBox();
            this.labelHV_limit = new ComponentFactory.Krypton.Toolkit.KryptonLabel();
            this.tableLayoutIdelta.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.textBoxUn)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutIdelta
            // 
            this.tableLayoutIdelta.AutoSize = true;
            this.tableLayoutIdelta.ColumnCount = 4;
            this.tableLayoutIdelta.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutIdelta.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutIdelta.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutIdelta.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutIdelta.Controls.Add(this.labelHV_time, 0, 1);
            this.tableLayoutIdelta.Controls.Add(this.textBoxHV_time, 1, 1);
            this.tableLayoutIdelta.Controls.Add(this.labelHV_TimeError, 3, 1);
            this.tableLayoutIdelta.Controls.Add(this.labelUn, 0, 0);
            this.tableLayoutIdelta.Controls.Add(this.textBoxUn, 1, 0);
            this.tableLayoutIdelta.Controls.Add(this.labelHV_LimitError, 3, 2);
            this.tableLayoutIdelta.Controls.Add(this.textBoxHV_Limit, 1, 2);
            this.tableLayoutIdelta.Controls.Add(this.labelHV_limit, 0, 2);
            this.tableLayoutIdelta.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutIdelta.Enabled = false;
            this.tableLayoutIdelta.Location = new System.Drawing.Point(0, 29);
            this.tableLayoutIdelta.Name = "tableLayoutIdelta";
            this.tableLayoutIdelta.RowCount = 3;
            this.tableLayoutIdelta.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutIdelta.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutIdelta.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutIdelta.Size = new System.Drawing.Size(542, 83);
            this.tableLayoutIdelta.TabIndex = 6;
            // 
            // labelHV_time
            // 
            this.labelHV_time.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.labelHV_time.Location = new System.Drawing.Point(3, 31);
            this.labelHV_time.Name = "labelHV_time";
            this.labelHV_time.Size = new System.Drawing.Size(82, 20);
            this.labelHV_time.TabIndex = 2;
            this.labelHV_time.Values.Text = "labelHV_time";
            // 
            // textBoxHV_time
            // 
            this.textBoxHV_time.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.textBoxHV_time.Location = new System.Drawing.Point(91, 30);
            this.textBoxHV_time.Maximum = new decimal(new int[] {
            60,
            0,
            0,
            0});
            this.textBoxHV_time.Minimum = new decimal(new int[] {
            4,
            0,
            0,
            0});
            this.textBoxHV_time.Name = "textBoxHV_time";
            this.textBoxHV_time.Size = new System.Drawing.Size(113, 22);
            this.textBoxHV_time.TabIndex = 3;
            this.textBoxHV_time.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.textBoxHV_time.Value = new decimal(new int[] {
            4,
            0,
            0,
            0});
            this.textBoxHV_time.ValueChanged += new System.EventHandler(this.textBoxHV_ValueChanged);
            // 
            // labelHV_TimeError
            // 
            this.labelHV_TimeError.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelHV_TimeError.LabelStyle = ComponentFactory.Krypton.Toolkit.LabelStyle.ToolTip;
            this.labelHV_TimeError.Location = new System.Drawing.Point(230, 30);
            this.labelHV_TimeError.Name = "labelHV_TimeError";
            this.labelHV_TimeError.Size = new System.Drawing.Size(140, 22);
            this.labelHV_TimeError.StateCommon.ShortText.Color1 = System.Drawing.Color.Red;
            this.labelHV_TimeError.TabIndex = 10;
            this.labelHV_TimeError.Values.Image = global::PATConfigurator.Properties.Resources.info_16_3;
            this.labelHV_TimeError.Values.Text = "labelIdelta_TimeError";
            this.labelHV_TimeError.Visible = false;
            // 
            // labelUn
            // 
            this.labelUn.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.labelUn.Location = new System.Drawing.Point(33, 3);
            this.labelUn.Name = "labelUn";
            this.labelUn.Size = new System.Drawing.Size(52, 20);
            this.labelUn.TabIndex = 13;
            this.labelUn.Values.Text = "labelUn";
            // 
            // textBoxUn
            // 
            this.textBoxUn.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.textBoxUn.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.textBoxUn.DropDownWidth = 113;
            this.textBoxUn.Items.AddRange(new object[] {
            "0.2A",
            "10A",
            "25A"});
            this.textBoxUn.Location = new System.Drawing.Point(91, 3);
            this.textBoxUn.Name = "textBoxUn";
            this.textBoxUn.Size = new System.Drawing.Size(113, 21);
            this.textBoxUn.TabIndex = 14;
            this.textBoxUn.SelectedIndexChanged += new System.EventHandler(this.textBoxHV_ValueChanged);
            // 
            // labelHV_LimitError
            // 
            this.labelHV_LimitError.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelHV_LimitError.LabelStyle = ComponentFactory.Krypton.Toolkit.LabelStyle.ToolTip;
            this.labelHV_LimitError.Location = new System.Drawing.Point(230, 58);
            this.labelHV_LimitError.Name = "labelHV_LimitError";
            this.labelHV_LimitError.Size = new System.Drawing.Size(130, 22);
            this.labelHV_LimitError.StateCommon.ShortText.Color1 = System.Drawing.Color.Red;
            this.labelHV_LimitError.TabIndex = 17;
            this.labelHV_LimitError.Values.Image = global::PATConfigurator.Properties.Resources.info_16_3;
            this.labelHV_LimitError.Values.Text = "labelRPE_LimitError";
            this.labelHV_LimitError.Visible = false;
            // 
            // textBoxHV_Limit
            // 
            this.textBoxHV_Limit.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.textBoxHV_Limit.Location = new System.Drawing.Point(91, 59);
            this.textBoxHV_Limit.Name = "textBoxHV_Limit";
            this.textBoxHV_Limit.Size = new System.Drawing.Size(113, 20);
            this.textBoxHV_Limit.TabIndex = 16;
            this.textBoxHV_Limit.TextChanged += new System.EventHandler(this.textBoxHV_ValueChanged);
            // 
            // labelHV_limit
            // 
            this.labelHV_limit.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.labelHV_limit.Location = new System.Drawing.Point(3, 59);
            this.labelHV_limit.Name = "labelHV_limit";
            this.labelHV_limit.Size = new System.Drawing.Size(82, 20);
            this.labelHV_limit.TabIndex = 15;
            this.labelHV_limit.Values.Text = "labelHV_limit";
            // 
            // controlHVConfigurate
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add(this.tableLayoutIdelta);
            this.Name = "controlHVConfigurate";
            this.Size = new System.Drawing.Size(542, 112);
            this.Controls.SetChildIndex(this.tableLayoutIdelta, 0);
            this.tableLayoutIdelta.ResumeLayout(false);
            this.tableLayoutIdelta.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.textBoxUn)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.TableLayoutPanel tableLayoutIdelta;
        private ComponentFactory.Krypton.Toolkit.KryptonLabel labelHV_time;
        private ComponentFactory.Krypton.Toolkit.KryptonNumericUpDown textBoxHV_time;
        private ComponentFactory.Krypton.Toolkit.KryptonLabel labelHV_TimeError;
        private ComponentFactory.Krypton.Toolkit.KryptonLabel labelUn;
        private ComponentFactory.Krypton.Toolkit.KryptonComboBox textBoxUn;
        private ComponentFactory.Krypton.Toolkit.KryptonLabel labelHV_LimitError;
        private ComponentFactory.Krypton.Toolkit.KryptonTextBox textBoxHV_Limit;
        private ComponentFactory.Krypton.Toolkit.KryptonLabel labelHV_limit;
    }
}
