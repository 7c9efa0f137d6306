/*
 * A modeless viewer that holds two versions of the same text and shows one of them in a read-only
 * box. The check box picks which version is shown, and the font that goes with it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using D77Manager.Properties;

namespace D77Manager
{
    // modeless text viewer (kanji / plain)

    public partial class frmTextViewerDialog : Form
    {
        string[] kanjiLines;
        string[] plainLines;

        public frmTextViewerDialog(string[] kanjiLines, string[] plainLines)
        {
            InitializeComponent();
            this.kanjiLines = kanjiLines;
            this.plainLines = plainLines;
        }

        private void frmTextViewerDialog_Load(object sender, EventArgs e)
        {
            // The setting may leave Checked at its current value, and then no CheckedChanged event
            // fires, so the handler is called directly to fill the box.
            this.chkKanji.Checked = Settings.Default.TextKanji;
            chkKanji_CheckedChanged(sender, e);
        }

        // 漢字表示とテキスト表示を切り替える
        private void chkKanji_CheckedChanged(object sender, EventArgs e)
        {
            Font font = this.chkKanji.Checked ? Settings.Default.KanjiFont : Settings.Default.TextFont;
            // When the chosen font setting is null, the box keeps the font it already has.
            if (font != null)
                this.txtText.Font = font;
            this.txtText.Lines = this.chkKanji.Checked ? this.kanjiLines : this.plainLines;
            // Puts the caret at the start with nothing selected after the text is replaced.
            this.txtText.Select(0, 0);
        }
    }
}
