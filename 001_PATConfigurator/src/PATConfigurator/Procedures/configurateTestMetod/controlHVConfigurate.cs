/*
 * Configures a high-voltage test: a voltage mode list, a test time and a current limit. The user
 * types the limit in mA, and it is held as amperes in the settings (×0.001 one way, ×1000 back).
 * SetDefault binds the mode list to an HVMode-to-label dictionary, so GetConfiguration and
 * FillConfiguration work through the item's Key. Every edit of the three inputs runs validation,
 * which shows or hides the red error labels.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ComponentFactory.Krypton.Toolkit;
using PATDataLink.CommunicationHandlers;
using PATDataLink.CommunicationHandlers.ProcedureSettings.HVTestSettings;
using static PAT815.ApplicationData.PAT815_TestProcedures;
using static PAT815.ApplicationData.ApplicationSettingClass;

namespace PATConfigurator.Procedures.configurateTestMetod
{
    // test napięcia

    public partial class controlHVConfigurate : controlTestBaseConfigurate
    {
        /// <summary>
        /// Allowed test time in seconds, used by both the spin box bounds and validHVTestTime.
        /// </summary>
        int timeMin = 2;
        int timeMax = 180;

        public controlHVConfigurate()
        {
            InitializeComponent();
            _typPomiaru = CommunicationHandler.MeasurementType.HV;
            // Replaces the 4..60 bounds set in InitializeComponent with 2..180.
            textBoxHV_time.Minimum = timeMin;
            textBoxHV_time.Maximum = timeMax;


        }
        internal override void SetDefault()
        {
            this.tableLayoutIdelta.BackColor = KryptonManager.CurrentGlobalPalette.GetBackColor1(PaletteBackStyle.PanelClient, PaletteState.Normal);
            Dictionary<HVMode, string> sourceMode_HV = new Dictionary<HVMode, string>();
            sourceMode_HV.Add(HVMode.U1500, "1500 V");
            sourceMode_HV.Add(HVMode.U3000, "3000 V");
            // Binding replaces the designer's fixed items, so SelectedItem becomes a
            // KeyValuePair<HVMode, string>.
            textBoxUn.DataSource = new BindingSource(sourceMode_HV, null);
            textBoxUn.DisplayMember = "Value";
            textBoxUn.ValueMember = "Key";

            textBoxUn.SelectedIndex = 0;
            textBoxHV_time.Value = 10;
            textBoxHV_Limit.Text = (0.5f).ToString();
        }


        /// <summary>
        /// Returns null when the test is disabled. Otherwise it parses the text fields directly, so
        /// invalid input throws rather than being reported.
        /// </summary>
        internal override TestParameter GetConfiguration()
        {
            if (checkBoxEnable.Checked)
            {
                TestParameter testParameterHV = new TestParameter();
                testParameterHV.typ = CommunicationHandler.MeasurementType.HV;
                defaultSettinTestParameterHV d = new defaultSettinTestParameterHV();
                d.time = int.Parse(textBoxHV_time.Text);
                d.U = (int)((KeyValuePair<HVMode, string>)textBoxUn.SelectedItem).Key;
                // mA to A, e.g. "0.5" gives 0.0005.
                d.limitI = decimal.Parse(textBoxHV_Limit.Text) * 0.001m;

                testParameterHV.setting = d;
                return testParameterHV;
            }
            return null;
        }
        internal override bool ValidateConfiguration()
        {
            // The && stops at the first failure, so when the time is invalid the limit label is
            // left in its previous state. A disabled test always passes.
            return checkBoxEnable.Checked ? (validHVTestTime() && valiedHVLimit()) : true;
        }

        internal override void FillConfiguration(TestParameter values)
        {
            checkBoxEnable.Checked = true;
            defaultSettinTestParameterHV t = (defaultSettinTestParameterHV)values.setting;
            textBoxUn.SelectedValue = (HVMode)t.U;
            textBoxHV_time.Value = Convert.ToDecimal(t.time);
            // A back to mA; decimal keeps the scale, so 0.0005 comes back as "0.5000".
            textBoxHV_Limit.Text = (t.limitI * 1000m).ToString();
        }
        private void textBoxHV_ValueChanged(object sender, EventArgs e)
        {
            ValidateConfiguration();
        }


        private bool validHVTestTime()
        {
            int value;

            if (int.TryParse(textBoxHV_time.Text, out value))
            {
                if (value < timeMin || value > timeMax)
                {
                    labelHV_TimeError.Text = "t = " + this.timeMin + "[s]..." + this.timeMax + "[s]!!!";
                    labelHV_TimeError.Visible = true;
                    return false;
                }
                else
                {
                    labelHV_TimeError.Visible = false;
                    return true;
                }
            }
            else
            {
                labelHV_TimeError.Text = "t = ???[s]";
                labelHV_TimeError.Visible = true;
                return false;
            }
        }

        private bool valiedHVLimit()
        {
            float limitOfCurrent;
            if (float.TryParse(textBoxHV_Limit.Text, out limitOfCurrent))
            {
                limitOfCurrent = limitOfCurrent * 0.001f;
                // Accepts 0.01 mA to 2.5 mA after conversion, e.g. "3" gives 0.003 A and is
                // rejected.
                if (limitOfCurrent < 10e-6f || limitOfCurrent > 2.5e-3f)
                {
                    labelHV_LimitError.Text = "Limit = 0.01[mA]...2.5[mA] !!!";
                    labelHV_LimitError.Visible = true;
                    return false;
                }
                else
                {
                    labelHV_LimitError.Visible = false;
                    return true;
                }
            }
            else
            {
                labelHV_LimitError.Text = "Is not value!";
                labelHV_LimitError.Visible = true;
                return false;
            }
        }
    }
}
