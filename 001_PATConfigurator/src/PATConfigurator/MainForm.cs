using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PAT815;
using PAT815.ApplicationData;
using PATConfigurator.Procedures.configurateTestMetod;

namespace PATConfigurator
{
    /// <summary>
    /// Procedure editor: opens or creates a procedure file, lists its procedures, shows the
    /// selected one's HV, Isub and Power steps and saves it as a new procedure or updates it.
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// The meter list handed to every add and update holds only PAT815.
        /// </summary>
        private static readonly xmlConfiguration.PAT8XX[] meters = { xmlConfiguration.PAT8XX.PAT815 };

        private PAT815_TestProcedures plik;
        private readonly List<PAT815_TestProcedures.Procedure> procedury = new List<PAT815_TestProcedures.Procedure>();
        private readonly ListBox listProcedures = new ListBox { Dock = DockStyle.Left, Width = 220 };
        private readonly TextBox textShortName = new TextBox { Width = 300 };
        private readonly TextBox textName = new TextBox { Width = 300 };
        private readonly TextBox textDescription = new TextBox { Width = 300 };
        private readonly Label labelFile = new Label { AutoSize = true };
        private readonly controlTestBaseConfigurate[] kroki =
        {
            new controlHVConfigurate(), new controlISUBConfigurate(), new controlPowerTestConfigurate()
        };

        public MainForm()
        {
            Text = "PATConfigurator";
            Width = 800;
            Height = 600;

            FlowLayoutPanel przyciski = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            przyciski.Controls.Add(Przycisk("New file...", delegate { NewFile(); }));
            przyciski.Controls.Add(Przycisk("Open file...", delegate { OpenFile(); }));
            przyciski.Controls.Add(Przycisk("Save as new", delegate { Save(false); }));
            przyciski.Controls.Add(Przycisk("Update", delegate { Save(true); }));
            przyciski.Controls.Add(labelFile);

            FlowLayoutPanel edytor = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true };
            edytor.Controls.Add(new Label { Text = "Short name:", AutoSize = true });
            edytor.Controls.Add(textShortName);
            edytor.Controls.Add(new Label { Text = "Name:", AutoSize = true });
            edytor.Controls.Add(textName);
            edytor.Controls.Add(new Label { Text = "Description:", AutoSize = true });
            edytor.Controls.Add(textDescription);
            // Steps are set to defaults before they are shown, so the editor is usable before any
            // file is opened.
            foreach (controlTestBaseConfigurate krok in kroki)
            {
                krok.SetDefault();
                edytor.Controls.Add(krok);
            }

            listProcedures.SelectedIndexChanged += delegate { ShowProcedure(); };
            // WinForms docks from the last added control back: the button bar takes the full top
            // width, the list the left side below it, and the editor fills what remains.
            Controls.Add(edytor);
            Controls.Add(listProcedures);
            Controls.Add(przyciski);
        }

        private static Button Przycisk(string text, EventHandler click)
        {
            Button b = new Button { Text = text, AutoSize = true };
            b.Click += click;
            return b;
        }

        private void NewFile()
        {
            using (SaveFileDialog dlg = new SaveFileDialog { Filter = "Procedures (*.sqlite)|*.sqlite|All files|*.*" })
            {
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return;
                // The previous file is disposed and the list emptied before the dialog's file is
                // created.
                CloseFile();
                plik = new PAT815_TestProcedures(dlg.FileName, true, xmlConfiguration.PAT8XX.PAT815);
                if (!plik.CreateNew(dlg.FileName))
                    Fail("Cannot create " + dlg.FileName);
                else
                    ShowFile(dlg.FileName);
            }
        }

        private void OpenFile()
        {
            using (OpenFileDialog dlg = new OpenFileDialog { Filter = "Procedures (*.sqlite)|*.sqlite|All files|*.*" })
            {
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    OpenFile(dlg.FileName);
            }
        }

        /// <summary>Opens an existing procedure file and lists its procedures.</summary>
        public void OpenFile(string fileName)
        {
            // Closing first means a failed open leaves the list empty rather than showing the old
            // file's procedures.
            CloseFile();
            plik = new PAT815_TestProcedures(fileName, true, xmlConfiguration.PAT8XX.PAT815);
            if (!plik.Open())
                Fail("Cannot open " + fileName);
            else
                ShowFile(fileName);
        }

        private void ShowFile(string fileName)
        {
            labelFile.Text = fileName;
            RefreshList(-1);
        }

        private void CloseFile()
        {
            if (plik != null)
                plik.Dispose();
            plik = null;
            labelFile.Text = "";
            procedury.Clear();
            listProcedures.Items.Clear();
        }

        private void RefreshList(long selectId)
        {
            // procedury and the list items are kept index-aligned; ShowProcedure and Save index
            // procedury with SelectedIndex.
            procedury.Clear();
            listProcedures.Items.Clear();
            foreach (PAT815_TestProcedures.Procedure p in plik.Procedure_GetList(null))
            {
                procedury.Add(p);
                listProcedures.Items.Add(p.ShortName + " - " + p.Name);
            }
            // Setting the index raises SelectedIndexChanged, which reloads the editor from the
            // file; with no matching ID FindIndex gives -1 and nothing is selected.
            listProcedures.SelectedIndex = procedury.FindIndex(p => p.ID == selectId);
        }

        private void ShowProcedure()
        {
            if (listProcedures.SelectedIndex < 0)
                return;
            // The list entry supplies only the ID; the steps are read from the file again.
            PAT815_TestProcedures.Procedure proc = plik.Procedure_GetDetail(procedury[listProcedures.SelectedIndex].ID);
            if (proc == null)
            {
                Fail("Cannot read the procedure");
                return;
            }
            textShortName.Text = proc.ShortName;
            textName.Text = proc.Name;
            textDescription.Text = proc.Description;
            foreach (controlTestBaseConfigurate krok in kroki)
            {
                // Every step is reset and unchecked first, so a step with no stored test of its
                // type stays disabled with default values.
                krok.SetDefault();
                krok.checkBoxEnable.Checked = false;
                // Tests with a null setting are skipped; when several share the step's type, each
                // is passed to FillConfiguration in list order.
                foreach (PAT815_TestProcedures.TestParameter test in proc.configuration)
                    if (test.typ == krok._typPomiaru && test.setting != null)
                        krok.FillConfiguration(test);
            }
        }

        /// <summary>Saves the edited procedure as a new one, or over the selected one.</summary>
        private void Save(bool update)
        {
            // Update also needs a selected procedure, since it saves over that procedure's ID.
            if (plik == null || (update && listProcedures.SelectedIndex < 0))
            {
                Fail(plik == null ? "Open or create a procedure file first" : "Select a procedure to update");
                return;
            }
            PAT815_TestProcedures.Procedure proc = new PAT815_TestProcedures.Procedure();
            proc.ShortName = textShortName.Text;
            proc.Name = textName.Text;
            proc.Description = textDescription.Text;
            foreach (controlTestBaseConfigurate krok in kroki)
            {
                // Stops at the first step that fails validation, before anything is written to the
                // file.
                if (!krok.ValidateConfiguration())
                {
                    Fail("Correct the marked values");
                    return;
                }
                PAT815_TestProcedures.TestParameter test = krok.GetConfiguration();
                // A null configuration adds no test for that step; the base class always returns
                // null.
                if (test != null)
                    proc.configuration.Add(test);
            }
            if (update)
            {
                proc.ID = procedury[listProcedures.SelectedIndex].ID;
                if (!plik.UpdateProcedure(proc, meters))
                    Fail("Cannot update the procedure");
            }
            else if (plik.AddNewProcedure(proc, meters) <= 0)
                Fail("Cannot save the procedure");
            // Runs after a failed save too, reloading the list from the file and selecting the
            // entry with proc.ID if one exists.
            RefreshList(proc.ID);
        }

        private void Fail(string message)
        {
            MessageBox.Show(this, message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Releases the open procedure file when the window closes.
            CloseFile();
            base.OnFormClosed(e);
        }
    }
}
