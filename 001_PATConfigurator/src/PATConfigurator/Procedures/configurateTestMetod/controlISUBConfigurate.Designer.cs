namespace PATConfigurator.Procedures.configurateTestMetod
{
    partial class controlISUBConfigurate
    {
        /// <summary> 
        /// Wymagana zmienna projektanta.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.TableLayoutPanel tableLayoutISUB;
        private ComponentFactory.Krypton.Toolkit.KryptonLabel labelISUB_time;
        private ComponentFactory.Krypton.Toolkit.KryptonNumericUpDown textBoxISUB_time;
        private ComponentFactory.Krypton.Toolkit.KryptonLabel labelISUB_Limit;
        private ComponentFactory.Krypton.Toolkit.KryptonTextBox textBoxISUB_Limit;
        private ComponentFactory.Krypton.Toolkit.KryptonLabel labelISUB_TimeError;
        private ComponentFactory.Krypton.Toolkit.KryptonLabel labelISUB_LimitError;
        private ComponentFactory.Krypton.Toolkit.KryptonCheckBox checkIsubContinuityTime;
        private int timeMin = 1;
        private int timeMax = 180;

        /// <summary> 
        /// Wyczyść wszystkie używane zasoby.
        /// </summary>
        /// <param name="disposing">prawda, jeżeli zarządzane zasoby powinny zostać zlikwidowane; Fałsz w przeciwnym wypadku.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Kod generowany przez Projektanta składników

        /// <summary> 
        /// Metoda wymagana do obsługi projektanta — nie należy modyfikować 
        /// jej zawartości w edytorze kodu.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutISUB = new System.Windows.Forms.TableLayoutPanel();
            this.labelISUB_time = new ComponentFactory.Krypton.Toolkit.KryptonLabel();
            this.textBoxISUB_time = new ComponentFactory.Krypton.Toolkit.KryptonNumericUpDown();
            this.labelISUB_Limit = new ComponentFactory.Krypton.Toolkit.KryptonLabel();
            this.textBoxISUB_Limit = new ComponentFactory.Krypton.Toolkit.KryptonTextBox();
            this.labelISUB_TimeError = new ComponentFactory.Krypton.Toolkit.KryptonLabel();
            this.labelISUB_LimitError = new ComponentFactory.Krypton.Toolkit.KryptonLabel();
            this.checkIsubContinuityTime = new ComponentFactory.Krypton.Toolkit.KryptonCheckBox();
            this.tableLayoutISUB.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutISUB
            // 
            this.tableLayoutISUB.AutoSize = true;
            this.tableLayoutISUB.ColumnCount = 4;
            this.tableLayoutISUB.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutISUB.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutISUB.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutISUB.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutISUB.Controls.Add(this.labelISUB_time, 0, 0);
            this.tableLayoutISUB.Controls.Add(this.textBoxISUB_time, 1, 0);
            this.tableLayoutISUB.Controls.Add(this.labelISUB_Limit, 0, 1);
            this.tableLayoutISUB.Controls.Add(this.textBoxISUB_Limit, 1, 1);
            this.tableLayoutISUB.Controls.Add(this.labelISUB_TimeError, 3, 0);
            this.tableLayoutISUB.Controls.Add(this.labelISUB_LimitError, 3, 1);
            this.tableLayoutISUB.Controls.Add(this.checkIsubContinuityTime, 2, 0);
            this.tableLayoutISUB.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutISUB.Enabled = false;
            this.tableLayoutISUB.Location = new System.Drawing.Point(0, 29);
            this.tableLayoutISUB.Name = "tableLayoutISUB";
            this.tableLayoutISUB.RowCount = 2;
            this.tableLayoutISUB.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutISUB.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutISUB.Size = new System.Drawing.Size(526, 56);
            this.tableLayoutISUB.TabIndex = 6;
            // 
            // labelISUB_time
            // 
            this.labelISUB_time.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.labelISUB_time.Location = new System.Drawing.Point(6, 4);
            this.labelISUB_time.Name = "labelISUB_time";
            this.labelISUB_time.Size = new System.Drawing.Size(91, 20);
            this.labelISUB_time.TabIndex = 2;
            this.labelISUB_time.Values.Text = "labelISUB_time";
            // 
            // textBoxISUB_time
            // 
            this.textBoxISUB_time.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.textBoxISUB_time.Location = new System.Drawing.Point(103, 3);
            this.textBoxISUB_time.Maximum = new decimal(new int[] {
            60,
            0,
            0,
            0});
            this.textBoxISUB_time.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.textBoxISUB_time.Name = "textBoxISUB_time";
            this.textBoxISUB_time.Size = new System.Drawing.Size(113, 22);
            this.textBoxISUB_time.TabIndex = 3;
            this.textBoxISUB_time.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.textBoxISUB_time.Value = new decimal(new int[] {
            4,
            0,
            0,
            0});
            this.textBoxISUB_time.ValueChanged += new System.EventHandler(this.textBoxISUB_time_ValueChanged);
            // 
            // labelISUB_Limit
            // 
            this.labelISUB_Limit.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.labelISUB_Limit.Location = new System.Drawing.Point(3, 32);
            this.labelISUB_Limit.Name = "labelISUB_Limit";
            this.labelISUB_Limit.Size = new System.Drawing.Size(94, 20);
            this.labelISUB_Limit.TabIndex = 5;
            this.labelISUB_Limit.Tag = "labelISUB_Limit";
            this.labelISUB_Limit.Values.Text = "labelISUB_Limit";
            // 
            // textBoxISUB_Limit
            // 
            this.textBoxISUB_Limit.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.textBoxISUB_Limit.Location = new System.Drawing.Point(103, 32);
            this.textBoxISUB_Limit.Name = "textBoxISUB_Limit";
            this.textBoxISUB_Limit.Size = new System.Drawing.Size(113, 20);
            this.textBoxISUB_Limit.TabIndex = 7;
            this.textBoxISUB_Limit.TextChanged += new System.EventHandler(this.textBoxISUB_Limit_TextChanged);
            // 
            // labelISUB_TimeError
            // 
            this.labelISUB_TimeError.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelISUB_TimeError.LabelStyle = ComponentFactory.Krypton.Toolkit.LabelStyle.AlternateControl;
            this.labelISUB_TimeError.Location = new System.Drawing.Point(388, 3);
            this.labelISUB_TimeError.Name = "labelISUB_TimeError";
            this.labelISUB_TimeError.Size = new System.Drawing.Size(135, 22);
            this.labelISUB_TimeError.StateCommon.ShortText.Color1 = System.Drawing.Color.Red;
            this.labelISUB_TimeError.TabIndex = 10;
            this.labelISUB_TimeError.Values.Image = global::PATConfigurator.Properties.Resources.info_16_3;
            this.labelISUB_TimeError.Values.Text = "labelISUB_TimeError";
            this.labelISUB_TimeError.Visible = false;
            // 
            // labelISUB_LimitError
            // 
            this.labelISUB_LimitError.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelISUB_LimitError.LabelStyle = ComponentFactory.Krypton.Toolkit.LabelStyle.AlternateControl;
            this.labelISUB_LimitError.Location = new System.Drawing.Point(388, 31);
            this.labelISUB_LimitError.Name = "labelISUB_LimitError";
            this.labelISUB_LimitError.Size = new System.Drawing.Size(135, 22);
            this.labelISUB_LimitError.StateCommon.ShortText.Color1 = System.Drawing.Color.Red;
            this.labelISUB_LimitError.TabIndex = 11;
            this.labelISUB_LimitError.Values.Image = global::PATConfigurator.Properties.Resources.info_16_3;
            this.labelISUB_LimitError.Values.Text = "labelISUB_LimitError";
            this.labelISUB_LimitError.Visible = false;
            // 
            // checkIsubContinuityTime
            // 
            this.checkIsubContinuityTime.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.checkIsubContinuityTime.LabelStyle = ComponentFactory.Krypton.Toolkit.LabelStyle.NormalControl;
            this.checkIsubContinuityTime.Location = new System.Drawing.Point(222, 4);
            this.checkIsubContinuityTime.Name = "checkIsubContinuityTime";
            this.checkIsubContinuityTime.Size = new System.Drawing.Size(160, 20);
            this.checkIsubContinuityTime.TabIndex = 12;
            this.checkIsubContinuityTime.Text = "checkIsubContinuityTime";
            this.checkIsubContinuityTime.Values.Text = "checkIsubContinuityTime";
            this.checkIsubContinuityTime.CheckedChanged += new System.EventHandler(this.checkIsubContinuityTime_CheckedChanged);
            // 
            // controlISUBConfigurate
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add(this.tableLayoutISUB);
            this.Name = "controlISUBConfigurate";
            this.Size = new System.Drawing.Size(526, 85);
            this.Controls.SetChildIndex(this.tableLayoutISUB, 0);
            this.tableLayoutISUB.ResumeLayout(false);
            this.tableLayoutISUB.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
