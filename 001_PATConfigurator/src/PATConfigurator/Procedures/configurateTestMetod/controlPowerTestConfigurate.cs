/*
 * A WinForms control that edits the settings of a power measurement test: a time in seconds (or
 * continuous mode) and a clamp flag. The base class's enable checkbox gates everything. When it is
 * unchecked, GetConfiguration returns null and ValidateConfiguration passes. FillConfiguration
 * loads a stored parameter into the controls, and GetConfiguration builds one back, with a time of
 * -1 standing for continuous mode. Changing the time or toggling continuous mode re-runs
 * validation, which shows or hides the red error label.
 */
using ComponentFactory.Krypton.Toolkit;
using PATDataLink.CommunicationHandlers;
using PAT815.ApplicationData;
using static PAT815.ApplicationData.ApplicationSettingClass;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace PATConfigurator.Procedures.configurateTestMetod
{
    public class controlPowerTestConfigurate : controlTestBaseConfigurate
    {
        private IContainer components = null;
        private TableLayoutPanel tableLayoutIdelta;
        private KryptonLabel labelPowerTest_time;
        private KryptonNumericUpDown textBoxPowerTest_time;
        private KryptonLabel labelPowerTest_TimeError;
        private KryptonCheckBox checkBox_t_continuity;
        private KryptonCheckBox checkBoxClamp;

        /// <summary>
        /// Bounds in seconds, used both to limit the spinner and to build the range error text,
        /// e.g. "t = 1[s]...180[s]!!!".
        /// </summary>
        private int timeMin = 1;
        private int timeMax = 180;

        public controlPowerTestConfigurate()
        {
            InitializeComponent();
            _typPomiaru = CommunicationHandler.MeasurementType.POWER;

            // Set after InitializeComponent so these bounds replace the 4..60 range that the
            // designer code assigns.
            textBoxPowerTest_time.Minimum = timeMin;
            textBoxPowerTest_time.Maximum = timeMax;
        }

        internal override void SetDefault()
        {
            // Repaints the table with the current Krypton palette's client background and resets
            // the time to 10 s.
            tableLayoutIdelta.BackColor = KryptonManager.CurrentGlobalPalette.GetBackColor1(PaletteBackStyle.ControlClient, PaletteState.Normal);
            textBoxPowerTest_time.Value = 10;
        }

        internal override PAT815.ApplicationData.PAT815_TestProcedures.TestParameter GetConfiguration()
        {
            if (checkBoxEnable.Checked)
            {
                PAT815.ApplicationData.PAT815_TestProcedures.TestParameter par1 =
                    new PAT815.ApplicationData.PAT815_TestProcedures.TestParameter();
                par1.typ = CommunicationHandler.MeasurementType.POWER;

                defaultSettinTestParameterPower ustawienia = new defaultSettinTestParameterPower();
                // Continuous mode is stored as time -1; FillConfiguration maps -1 back to the
                // checkbox, so the two methods must agree on this value.
                if (checkBox_t_continuity.Checked)
                    ustawienia.time = -1;
                else
                    ustawienia.time = int.Parse(textBoxPowerTest_time.Text);
                ustawienia.clamp = checkBoxClamp.Checked;

                par1.setting = ustawienia;

                return par1;
            }
            // A disabled test yields no parameter at all, not one with empty settings.
            return null;
        }

        internal override bool ValidateConfiguration()
        {
            if (!checkBoxEnable.Checked)
                return true;

            return validPowerTestTime();
        }

        internal override void FillConfiguration(PAT815.ApplicationData.PAT815_TestProcedures.TestParameter values)
        {
            checkBoxEnable.Checked = true;
            // The direct cast assumes the stored setting is the power type; any other setting type
            // throws InvalidCastException here.
            defaultSettinTestParameterPower ustawienia = (defaultSettinTestParameterPower)values.setting;
            if (ustawienia.time == -1)
                checkBox_t_continuity.Checked = true;
            else
            {
                checkBox_t_continuity.Checked = false;
                // The time goes into the spinner only when it is not the -1 continuous marker.
                textBoxPowerTest_time.Value = Convert.ToDecimal(ustawienia.time);
            }
            checkBoxClamp.Checked = ustawienia.clamp;
        }

        private void textBoxPowerTest_time_ValueChanged(object sender, EventArgs e)
        {
            // The result is discarded; the call is made only so the error label updates.
            ValidateConfiguration();
        }

        /// <summary>
        /// Parses the displayed text rather than Value. For example, 200 gives the "t =
        /// 1[s]...180[s]!!!" message and false, unparsable text gives "t = ???[s]", and 30 hides
        /// the label and returns true.
        /// </summary>
        private bool validPowerTestTime()
        {
            if (checkBox_t_continuity.Checked)
                return true;

            int t;
            if (int.TryParse(textBoxPowerTest_time.Text, out t))
            {
                if (t < timeMin || t > timeMax)
                {
                    labelPowerTest_TimeError.Text = "t = " + timeMin + "[s]..." + timeMax + "[s]!!!";
                    labelPowerTest_TimeError.Visible = true;
                    return false;
                }
                labelPowerTest_TimeError.Visible = false;
                return true;
            }
            labelPowerTest_TimeError.Text = "t = ???[s]";
            labelPowerTest_TimeError.Visible = true;
            return false;
        }

        private void checkBox_t_continuity_CheckedChanged(object sender, EventArgs e)
        {
            // The spinner is disabled in continuous mode, and revalidating then hides any error
            // left from the time value.
            textBoxPowerTest_time.Enabled = !checkBox_t_continuity.Checked;
            ValidateConfiguration();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Only managed components are disposed, and only when called from Dispose rather than
            // a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutIdelta = new System.Windows.Forms.TableLayoutPanel();
            this.labelPowerTest_time = new ComponentFactory.Krypton.Toolkit.KryptonLabel();
            this.textBoxPowerTest_time = new ComponentFactory.Krypton.Toolkit.KryptonNumericUpDown();
            this.labelPowerTest_TimeError = new ComponentFactory.Krypton.Toolkit.KryptonLabel();
            this.checkBox_t_continuity = new ComponentFactory.Krypton.Toolkit.KryptonCheckBox();
            this.checkBoxClamp = new ComponentFactory.Krypton.Toolkit.KryptonCheckBox();
            this.tableLayoutIdelta.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutIdelta
            // 
            this.tableLayoutIdelta.AutoSize = true;
            this.tableLayoutIdelta.ColumnCount = 4;
            this.tableLayoutIdelta.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutIdelta.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutIdelta.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutIdelta.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutIdelta.Controls.Add(this.labelPowerTest_time, 0, 0);
            this.tableLayoutIdelta.Controls.Add(this.textBoxPowerTest_time, 1, 0);
            this.tableLayoutIdelta.Controls.Add(this.labelPowerTest_TimeError, 3, 0);
            this.tableLayoutIdelta.Controls.Add(this.checkBox_t_continuity, 2, 0);
            this.tableLayoutIdelta.Controls.Add(this.checkBoxClamp, 1, 1);
            this.tableLayoutIdelta.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutIdelta.Enabled = false;
            this.tableLayoutIdelta.Location = new System.Drawing.Point(0, 29);
            this.tableLayoutIdelta.Name = "tableLayoutIdelta";
            this.tableLayoutIdelta.RowCount = 2;
            this.tableLayoutIdelta.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutIdelta.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutIdelta.Size = new System.Drawing.Size(542, 54);
            this.tableLayoutIdelta.TabIndex = 6;
            // 
            // labelPowerTest_time
            // 
            this.labelPowerTest_time.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.labelPowerTest_time.Location = new System.Drawing.Point(3, 4);
            this.labelPowerTest_time.Name = "labelPowerTest_time";
            this.labelPowerTest_time.Size = new System.Drawing.Size(122, 20);
            this.labelPowerTest_time.TabIndex = 2;
            this.labelPowerTest_time.Values.Text = "labelPowerTest_time";
            // 
            // textBoxPowerTest_time
            // 
            this.textBoxPowerTest_time.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.textBoxPowerTest_time.Location = new System.Drawing.Point(131, 3);
            this.textBoxPowerTest_time.Maximum = new decimal(new int[] {
            60,
            0,
            0,
            0});
            this.textBoxPowerTest_time.Minimum = new decimal(new int[] {
            4,
            0,
            0,
            0});
            this.textBoxPowerTest_time.Name = "textBoxPowerTest_time";
            this.textBoxPowerTest_time.Size = new System.Drawing.Size(113, 22);
            this.textBoxPowerTest_time.TabIndex = 3;
            this.textBoxPowerTest_time.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.textBoxPowerTest_time.Value = new decimal(new int[] {
            4,
            0,
            0,
            0});
            this.textBoxPowerTest_time.ValueChanged += new System.EventHandler(this.textBoxPowerTest_time_ValueChanged);
            // 
            // labelPowerTest_TimeError
            // 
            this.labelPowerTest_TimeError.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelPowerTest_TimeError.LabelStyle = ComponentFactory.Krypton.Toolkit.LabelStyle.ToolTip;
            this.labelPowerTest_TimeError.Location = new System.Drawing.Point(399, 3);
            this.labelPowerTest_TimeError.Name = "labelPowerTest_TimeError";
            this.labelPowerTest_TimeError.Size = new System.Drawing.Size(140, 22);
            this.labelPowerTest_TimeError.StateCommon.ShortText.Color1 = System.Drawing.Color.Red;
            this.labelPowerTest_TimeError.TabIndex = 10;
            this.labelPowerTest_TimeError.Values.Image = global::PATConfigurator.Properties.Resources.info_16_3;
            this.labelPowerTest_TimeError.Values.Text = "labelIdelta_TimeError";
            this.labelPowerTest_TimeError.Visible = false;
            // 
            // checkBox_t_continuity
            // 
            this.checkBox_t_continuity.LabelStyle = ComponentFactory.Krypton.Toolkit.LabelStyle.NormalControl;
            this.checkBox_t_continuity.Location = new System.Drawing.Point(250, 3);
            this.checkBox_t_continuity.Name = "checkBox_t_continuity";
            this.checkBox_t_continuity.Size = new System.Drawing.Size(143, 20);
            this.checkBox_t_continuity.TabIndex = 11;
            this.checkBox_t_continuity.Text = "checkBox_t_continuity";
            this.checkBox_t_continuity.Values.Text = "checkBox_t_continuity";
            this.checkBox_t_continuity.CheckedChanged += new System.EventHandler(this.checkBox_t_continuity_CheckedChanged);
            // 
            // checkBoxClamp
            // 
            this.checkBoxClamp.LabelStyle = ComponentFactory.Krypton.Toolkit.LabelStyle.NormalControl;
            this.checkBoxClamp.Location = new System.Drawing.Point(131, 31);
            this.checkBoxClamp.Name = "checkBoxClamp";
            this.checkBoxClamp.Size = new System.Drawing.Size(109, 20);
            this.checkBoxClamp.TabIndex = 12;
            this.checkBoxClamp.Text = "checkBoxClamp";
            this.checkBoxClamp.Values.Text = "checkBoxClamp";
            // 
            // controlPowerTestConfigurate
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add(this.tableLayoutIdelta);
            this.Name = "controlPowerTestConfigurate";
            this.Size = new System.Drawing.Size(542, 83);
            this.Controls.SetChildIndex(this.tableLayoutIdelta, 0);
            this.tableLayoutIdelta.ResumeLayout(false);
            this.tableLayoutIdelta.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
