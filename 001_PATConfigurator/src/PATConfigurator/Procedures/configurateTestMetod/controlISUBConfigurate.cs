/*
 * Edits the settings of one ISUB measurement step: a duration in seconds or a continuous-time
 * flag, and a current limit typed in milliamps. SetDefault resets the fields, FillConfiguration
 * loads a stored parameter into them, and GetConfiguration builds a TestParameter from them, or
 * returns null while checkBoxEnable is unchecked. Edits to the time or limit field re-run
 * ValidateConfiguration, which shows or hides the red error label beside each field. A stored time
 * of -1 stands for the continuous-time option in both directions.
 */
using System;
using ComponentFactory.Krypton.Toolkit;
using PATDataLink.CommunicationHandlers;
using PAT815.ApplicationData;

namespace PATConfigurator.Procedures.configurateTestMetod
{
    public partial class controlISUBConfigurate : controlTestBaseConfigurate
    {
        public controlISUBConfigurate()
        {
            InitializeComponent();
            _typPomiaru = CommunicationHandler.MeasurementType.ISUB;
            // Runs after InitializeComponent, so the designer's 1..60 range on the time field is
            // replaced by timeMin..timeMax (1..180), the same bounds validISUBTime checks.
            textBoxISUB_time.Minimum = (decimal)timeMin;
            textBoxISUB_time.Maximum = (decimal)timeMax;
        }

        internal override void SetDefault()
        {
            tableLayoutISUB.BackColor = KryptonManager.CurrentGlobalPalette.GetBackColor1(PaletteBackStyle.ControlClient, PaletteState.Normal);
            textBoxISUB_time.Value = new decimal(5);
            checkIsubContinuityTime.Checked = false;
            // Formats with the current culture's decimal separator, which matches float.Parse in
            // validISUBLimit and GetConfiguration.
            textBoxISUB_Limit.Text = 0.1f.ToString();
        }

        internal override PAT815_TestProcedures.TestParameter GetConfiguration()
        {
            if (checkBoxEnable.Checked)
            {
                PAT815_TestProcedures.TestParameter parameter = new PAT815_TestProcedures.TestParameter();
                parameter.typ = CommunicationHandler.MeasurementType.ISUB;
                ApplicationSettingClass.defaultSettinTestParameterIsub settings = new ApplicationSettingClass.defaultSettinTestParameterIsub();
                if (checkIsubContinuityTime.Checked)
                {
                    // -1 marks continuous time; FillConfiguration maps it back to the check box.
                    settings.time = -1f;
                }
                else
                {
                    // The field text is parsed as a whole number of seconds; while the box is
                    // checked the field is ignored here.
                    settings.time = Convert.ToSingle(int.Parse(textBoxISUB_time.Text));
                }
                // The field holds milliamps; it is rounded to two decimals and stored in amps, e.g.
                // "0.264" becomes 0.26 mA, stored as 0.00026.
                settings.Limit = Convert.ToSingle(Math.Round((double)float.Parse(textBoxISUB_Limit.Text), 2) * 0.001);
                parameter.setting = settings;
                return parameter;
            }
            return null;
        }

        internal override bool ValidateConfiguration()
        {
            // A disabled step is always valid. Because && short-circuits, validISUBLimit runs and
            // refreshes its label only when the time passes.
            return !checkBoxEnable.Checked || validISUBTime() && validISUBLimit();
        }

        internal override void FillConfiguration(PAT815_TestProcedures.TestParameter values)
        {
            checkBoxEnable.Checked = true;
            ApplicationSettingClass.defaultSettinTestParameterIsub settings = (ApplicationSettingClass.defaultSettinTestParameterIsub)values.setting;
            // -1 is the continuous-time marker written by GetConfiguration; any other value goes
            // into the time field.
            if (settings.time == -1f)
            {
                checkIsubContinuityTime.Checked = true;
            }
            else
            {
                checkIsubContinuityTime.Checked = false;
                textBoxISUB_time.Value = Convert.ToDecimal(settings.time);
            }
            // Converts amps back to milliamps with two decimals, e.g. 0.00026 gives 0.26, with the
            // current culture's separator.
            textBoxISUB_Limit.Text = (settings.Limit * 1000d).ToString("0.00");
        }

        private void textBoxISUB_time_ValueChanged(object sender, EventArgs e)
        {
            // The result is discarded; the call runs only to update the error labels.
            ValidateConfiguration();
        }

        private bool validISUBTime()
        {
            int time;
            if (int.TryParse(textBoxISUB_time.Text, out time))
            {
                // Bounds are inclusive: 1 and 180 pass, while 0 and 181 fail.
                if (time < timeMin || time > timeMax)
                {
                    labelISUB_TimeError.Text = "t = " + timeMin + "[s]..." + timeMax + "[s]!!!";
                    labelISUB_TimeError.Visible = true;
                    return false;
                }
                labelISUB_TimeError.Visible = false;
                return true;
            }
            // Reached when the text is not a whole number, e.g. empty or "4.5".
            labelISUB_TimeError.Text = "t = ???[s]";
            labelISUB_TimeError.Visible = true;
            return false;
        }

        private void textBoxISUB_Limit_TextChanged(object sender, EventArgs e)
        {
            ValidateConfiguration();
        }

        private bool validISUBLimit()
        {
            float limit;
            if (float.TryParse(textBoxISUB_Limit.Text, out limit))
            {
                // The typed value is in milliamps and is checked before GetConfiguration rounds it
                // to two decimals; 0.01 and 9.9 themselves pass.
                if (limit < 0.01f || limit > 9.9f)
                {
                    labelISUB_LimitError.Text = "Limit = 0.01[mA]...9.9[mA] !!!";
                    labelISUB_LimitError.Visible = true;
                    return false;
                }
                labelISUB_LimitError.Visible = false;
                return true;
            }
            labelISUB_LimitError.Text = "Is not value!";
            labelISUB_LimitError.Visible = true;
            return false;
        }

        private void checkIsubContinuityTime_CheckedChanged(object sender, EventArgs e)
        {
            // Only disables the field. Its value remains, and ValidateConfiguration still checks
            // it.
            textBoxISUB_time.Enabled = !checkIsubContinuityTime.Checked;
        }
    }
}
