/*
 * Lets the user edit the application's stored settings. The Load handler copies each value from
 * Properties.Settings.Default into the controls and the four font fields, and the OK handler
 * writes them all back and saves. The font buttons and the two browse buttons change only those
 * fields or text boxes, so nothing reaches the settings store until OK succeeds. If either
 * line-number box fails to parse, OK shows the error and returns before any setting is written,
 * leaving the dialog open.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace D77Manager
{
    public partial class frmSettingDialog : Form
    {
        /// <summary>
        /// Fonts chosen so far. They are loaded from settings in the Load handler and written back
        /// only by OK, so leaving through Cancel drops any change made with SetFont.
        /// </summary>
        private Font mainfont = null;
        private Font textfont = null;
        private Font kanjifont = null;
        private Font binaryfont = null;

        public frmSettingDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fills every control from the saved settings; StartLineNumber and Increment appear as
        /// text and are parsed again on OK. Each setting read here has a matching write in
        /// btnSettingOK_Click, so a new setting needs both.
        /// </summary>
        private void frmSettingDialog_Load(object sender, EventArgs e)
        {
            txtStartLine.Text = D77Manager.Properties.Settings.Default.StartLineNumber.ToString();
            txtIncLine.Text = D77Manager.Properties.Settings.Default.Increment.ToString();
            txtTextEditor.Text = Properties.Settings.Default.TextEditor;
            txtTextEditorParameter.Text = Properties.Settings.Default.TextEditorParameter;
            txtBinaryEditor.Text = Properties.Settings.Default.BinaryEditor;
            txtBinaryEditorParameter.Text = Properties.Settings.Default.BinaryEditorParameter;
            cbxEnableV34code.Checked = Properties.Settings.Default.EnableV34Code;
            cbxBinaryMode.Checked = Properties.Settings.Default.DumpBinaryOnRam;
            cbxOverWrite.Checked = Properties.Settings.Default.OverWrite;
            cbxKanjiMode.Checked = Properties.Settings.Default.TextKanji;
            cbxBackup.Checked = Properties.Settings.Default.CreateBackUp;
            cbxTempFile.Checked = Properties.Settings.Default.EditDirect;
            cbxOpenFileEditor.Checked = Properties.Settings.Default.OpenFileEditor;
            cbxOverwriteEditor.Checked = Properties.Settings.Default.OverwriteEditor;

            mainfont = Properties.Settings.Default.MainFont;
            textfont = Properties.Settings.Default.TextFont;
            kanjifont = Properties.Settings.Default.KanjiFont;
            binaryfont = Properties.Settings.Default.BinaryFont;
        }

        private void btnSettingOK_Click(object sender, EventArgs e)
        {
            try
            {
                // Both numbers are parsed before either is stored, so text such as "abc" or a
                // value past int.MaxValue throws before any setting changes.
                int start = int.Parse(txtStartLine.Text), increment = int.Parse(txtIncLine.Text);
                Properties.Settings.Default["StartLineNumber"] = start;
                Properties.Settings.Default["Increment"] = increment;
            }
            catch (Exception ex)
            {
                // The dialog stays open with all edits intact so the user can correct the value.
                MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                return;
            }
            Properties.Settings.Default["EnableV34Code"] = cbxEnableV34code.Checked;
            Properties.Settings.Default["DumpBinaryOnRam"] = cbxBinaryMode.Checked;
            Properties.Settings.Default["OverWrite"] = cbxOverWrite.Checked;
            Properties.Settings.Default["TextKanji"] = cbxKanjiMode.Checked;
            Properties.Settings.Default["CreateBackUp"] = cbxBackup.Checked;
            // The cbxTempFile checkbox in the Backup group is stored under EditDirect, matching
            // the Load handler.
            Properties.Settings.Default["EditDirect"] = cbxTempFile.Checked;
            Properties.Settings.Default["OpenFileEditor"] = cbxOpenFileEditor.Checked;
            Properties.Settings.Default["OverwriteEditor"] = cbxOverwriteEditor.Checked;

            Properties.Settings.Default["TextEditor"] = txtTextEditor.Text;
            Properties.Settings.Default["TextEditorParameter"] = txtTextEditorParameter.Text;
            Properties.Settings.Default["BinaryEditor"] = txtBinaryEditor.Text;
            Properties.Settings.Default["BinaryEditorParameter"] = txtBinaryEditorParameter.Text;

            Properties.Settings.Default["MainFont"] = mainfont;
            Properties.Settings.Default["TextFont"] = textfont;
            Properties.Settings.Default["KanjiFont"] = kanjifont;
            Properties.Settings.Default["BinaryFont"] = binaryfont;

            // The indexer writes above change only the in-memory settings; Save persists all of
            // them together.
            Properties.Settings.Default.Save();

            Close();
            Dispose();
        }

        private void btnMainFont_Click(object sender, EventArgs e)
        {
            SetFont("main");
        }

        private void btnKanjiFont_Click(object sender, EventArgs e)
        {
            SetFont("knj");
        }

        private void btnTextFont_Click(object sender, EventArgs e)
        {
            SetFont("txt");
        }

        private void btnBinaryFont_Click(object sender, EventArgs e)
        {
            SetFont("bin");
        }

        /// <summary>
        /// Opens a font picker preset to the field that key selects and, unless the user cancels,
        /// stores the chosen font back in that same field. The key strings must match in both
        /// switches and in the four click handlers. An unknown key leaves the picker at its default
        /// font and discards the result.
        /// </summary>
        private void SetFont(string key)
        {
            FontDialog fd = new FontDialog();

            switch (key)
            {
                case "main":
                    fd.Font = mainfont;
                    break;
                case "knj":
                    fd.Font = kanjifont;
                    break;
                case "txt":
                    fd.Font = textfont;
                    break;
                case "bin":
                    fd.Font = binaryfont;
                    break;
            }
            // The picker refuses names of fonts that are not installed and hides vertical fonts
            // and effects such as underline.
            fd.FontMustExist = true;
            fd.AllowVerticalFonts = false;
            fd.ShowEffects = false;
            if (fd.ShowDialog() != DialogResult.Cancel)
            {
                switch (key)
                {
                    case "main":
                        mainfont = fd.Font;
                        break;
                    case "knj":
                        kanjifont = fd.Font;
                        break;
                    case "txt":
                        textfont = fd.Font;
                        break;
                    case "bin":
                        binaryfont = fd.Font;
                        break;
                    default:
                        break;
                }
            }
        }

        private void btnTextEditor_Click(object sender, EventArgs e)
        {
            OpenFileDialog opf = new OpenFileDialog();
            // Executables are listed first, so the picker opens filtered to *.exe; the second
            // entry's label comes from D77Man.AllFiles.
            opf.Filter = string.Format("program files (*.exe)|*.exe|{0}(*.*)|*.*", D77Man.AllFiles);
            if (opf.ShowDialog() == DialogResult.OK)
            {
                // Only a confirmed pick replaces the path; the parameter box is left as it is.
                txtTextEditor.Text = opf.FileName;
            }
        }

        private void btnBinaryEditor_Click(object sender, EventArgs e)
        {
            // Same picker as btnTextEditor_Click, but the chosen path goes to the binary editor
            // box.
            OpenFileDialog opf = new OpenFileDialog();
            opf.Filter = string.Format("program files (*.exe)|*.exe|{0}(*.*)|*.*", D77Man.AllFiles);
            if (opf.ShowDialog() == DialogResult.OK)
            {
                txtBinaryEditor.Text = opf.FileName;
            }
        }
    }
}
