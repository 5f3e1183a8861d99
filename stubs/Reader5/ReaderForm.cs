// Stands in for Reader5.ReaderForm, the base of the Reader5 meter dialogs (maker's library, not in
// this repo). The dialog lists the meters found in the folder that stands in for them
// (ReaderSettings.MeterDirectory), checks the chosen meter's PIN and hands it to Transfer.
using System;
using System.Drawing;
using System.Windows.Forms;
using ComponentFactory.Krypton.Toolkit;

namespace Reader5
{
    public abstract class ReaderForm : Form
    {
        /// <summary>Returns the PIN stored for the meter with serial number sn, or null.</summary>
        public delegate string CallbackDelegate(string sn);

        /// <summary>Stores the PIN accepted by the meter with serial number sn.</summary>
        public delegate void PinDelegate(string sn, string pin);

        public CallbackDelegate GetPinDelegate { get; set; }

        public PinDelegate SetPinDelegate { get; set; }

        protected readonly string Lang;
        protected readonly ReaderSettings Settings;
        private readonly ListBox _meters = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
        private readonly TextBox _pin = new TextBox { Dock = DockStyle.Fill, UseSystemPasswordChar = true };

        protected ReaderForm(KryptonManager manager, string lang, ReaderSettings settings, string title, string items)
        {
            Lang = lang;
            Settings = settings;
            Text = title;
            ClientSize = new Size(420, 300);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            BackColor = KryptonManager.CurrentGlobalPalette.GetBackColor1(PaletteBackStyle.PanelClient, PaletteState.Normal);

            TableLayoutPanel layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, Padding = new Padding(8) };
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 80));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            layout.Controls.Add(new Label { Text = "Meter", AutoSize = true }, 0, 0);
            layout.Controls.Add(_meters, 1, 0);
            layout.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            layout.Controls.Add(new Label { Text = "PIN", AutoSize = true }, 0, 1);
            layout.Controls.Add(_pin, 1, 1);
            layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            if (!string.IsNullOrEmpty(items))
            {
                layout.Controls.Add(new Label { Text = items, AutoSize = true }, 1, 2);
                layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            }
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            Button cancel = new Button { Text = manager.GlobalStrings.Cancel, DialogResult = DialogResult.Cancel };
            Button ok = new Button { Text = manager.GlobalStrings.OK };
            ok.Click += OnOkClick;
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            Controls.Add(layout);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;

            foreach (Meter meter in settings.FindMeters())
                _meters.Items.Add(meter);
            if (_meters.Items.Count > 0)
                _meters.SelectedIndex = 0;
            else
                _meters.Items.Add("No meter found in " + settings.MeterDirectory);
        }

        /// <summary>Moves the files between this machine and the meter; true closes the dialog.</summary>
        internal abstract bool Transfer(Meter meter);

        private void OnOkClick(object sender, EventArgs e)
        {
            Meter meter = _meters.SelectedItem as Meter;
            if (meter == null)
                return;
            string meterPin = meter.Pin;
            if (meterPin != null)
            {
                // The PIN typed in wins over the stored one; an accepted new PIN is stored back.
                string stored = GetPinDelegate != null ? GetPinDelegate(meter.SerialNo) : null;
                string given = _pin.Text.Length > 0 ? _pin.Text : stored;
                if (given != meterPin)
                {
                    MessageBox.Show(this, "Wrong PIN for " + meter, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                if (given != stored && SetPinDelegate != null)
                    SetPinDelegate(meter.SerialNo, given);
            }
            if (Transfer(meter))
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }
    }
}
