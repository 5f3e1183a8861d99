// Stands in for the Krypton Toolkit's controls (ComponentFactory.Krypton.Toolkit), which are not
// served: thin subclasses of the WinForms controls with the members the designers set.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ComponentFactory.Krypton.Toolkit
{
    public enum LabelStyle { NormalControl, AlternateControl, ToolTip }

    /// <summary>Text and image of a label or check box; they go to the control itself.</summary>
    public class LabelValues
    {
        private readonly Control _owner;

        public LabelValues(Control owner) { _owner = owner; }

        public string Text
        {
            get { return _owner.Text; }
            set { _owner.Text = value; }
        }

        public Image Image
        {
            get { return (_owner as Label)?.Image; }
            set
            {
                Label label = (Label)_owner;
                label.Image = value;
                label.ImageAlign = ContentAlignment.MiddleLeft;
                label.Padding = new Padding(value == null ? 0 : value.Width + 2, 0, 0, 0);
            }
        }
    }

    public class PaletteShortText
    {
        private readonly Control _owner;

        public PaletteShortText(Control owner) { _owner = owner; }

        public Color Color1
        {
            get { return _owner.ForeColor; }
            set { _owner.ForeColor = value; }
        }
    }

    public class PaletteLabelState
    {
        public PaletteLabelState(Control owner) { ShortText = new PaletteShortText(owner); }

        public PaletteShortText ShortText { get; }
    }

    public class KryptonLabel : Label
    {
        public KryptonLabel()
        {
            AutoSize = true;
            TextAlign = ContentAlignment.MiddleLeft;
            Values = new LabelValues(this);
            StateCommon = new PaletteLabelState(this);
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public LabelValues Values { get; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public PaletteLabelState StateCommon { get; }

        /// <summary>
        /// LabelStyle is only stored here; in Krypton it picks the palette style the label is drawn
        /// with.
        /// </summary>
        public LabelStyle LabelStyle { get; set; }
    }

    public class KryptonCheckBox : CheckBox
    {
        public KryptonCheckBox()
        {
            AutoSize = true;
            Values = new LabelValues(this);
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public LabelValues Values { get; }

        public LabelStyle LabelStyle { get; set; }
    }

    public class KryptonNumericUpDown : NumericUpDown
    {
        private static readonly bool mono = Type.GetType("Mono.Runtime") != null;

        /// <summary>Mono's WinForms draws no text in a right-aligned up-down box, so there it stays left-aligned.</summary>
        public new HorizontalAlignment TextAlign
        {
            get { return base.TextAlign; }
            set { if (!mono) base.TextAlign = value; }
        }
    }

    public class KryptonTextBox : TextBox { }

    public class KryptonComboBox : ComboBox, ISupportInitialize
    {
        public void BeginInit() { SuspendLayout(); }

        public void EndInit() { ResumeLayout(); }
    }
}
