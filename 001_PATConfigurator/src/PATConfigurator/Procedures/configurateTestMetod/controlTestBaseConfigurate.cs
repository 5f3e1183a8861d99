using System;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;
using ComponentFactory.Krypton.Toolkit;
using PATDataLink.CommunicationHandlers;
using PAT815.ApplicationData;

namespace PATConfigurator.Procedures.configurateTestMetod
{
    /// <summary>
    /// Podstawa kontrolek kroku procedury: pole "włącz krok" u góry, które włącza i wyłącza panel
    /// z ustawieniami, typ pomiaru kroku oraz teksty etykiet z pliku językowego.
    /// </summary>
    public class controlTestBaseConfigurate : UserControl
    {
        internal protected KryptonCheckBox checkBoxEnable;
        /// <summary>
        /// MainForm matches stored tests to a step by this value; a step that keeps Null matches
        /// only tests typed Null.
        /// </summary>
        internal protected CommunicationHandler.MeasurementType _typPomiaru = CommunicationHandler.MeasurementType.Null;

        public controlTestBaseConfigurate()
        {
            checkBoxEnable = new KryptonCheckBox();
            checkBoxEnable.AutoSize = false;
            checkBoxEnable.Dock = DockStyle.Top;
            checkBoxEnable.Height = 29;
            checkBoxEnable.Name = "checkBoxEnable";
            checkBoxEnable.Values.Text = "checkBoxEnable";
            checkBoxEnable.CheckedChanged += new EventHandler(checkBoxEnable_CheckedChanged);
            Controls.Add(checkBoxEnable);
        }

        /// <summary>
        /// Base defaults: no values to reset, no test to save, always valid, nothing to fill.
        /// </summary>
        internal virtual void SetDefault() { }

        internal virtual PAT815_TestProcedures.TestParameter GetConfiguration() { return null; }

        internal virtual bool ValidateConfiguration() { return true; }

        internal virtual void FillConfiguration(PAT815_TestProcedures.TestParameter values) { }

        private void checkBoxEnable_CheckedChanged(object sender, EventArgs e)
        {
            // Every control but the checkbox follows its state; a control added later keeps its
            // own Enabled until the next change.
            foreach (Control c in Controls)
                if (c != checkBoxEnable)
                    c.Enabled = checkBoxEnable.Checked;
        }

        /// <summary>
        /// Teksty etykiet z sekcji pliku językowego o nazwie klasy kontrolki; węzeł to nazwa
        /// etykiety, atrybut Text jej tekst.
        /// </summary>
        internal void LoadLang(string langName)
        {
            XmlDocument doc = Zasoby.LoadLang(langName);
            if (doc == null)
                return;
            // The section is named after the runtime type, so each derived step reads its own
            // section.
            XmlNode sekcja = doc.SelectSingleNode("/Settings/" + GetType().Name);
            if (sekcja == null)
                return;
            foreach (XmlNode wezel in sekcja.ChildNodes)
            {
                if (wezel.Attributes == null || wezel.Attributes["Text"] == null)
                    continue;
                // Find searches nested controls too, so every control with the node's name gets
                // the text, the checkbox included.
                foreach (Control c in Controls.Find(wezel.Name, true))
                    c.Text = wezel.Attributes["Text"].Value;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The file name is the two-letter UI language in upper case, such as "PL" or "EN".
            LoadLang(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToUpperInvariant());
        }
    }
}
