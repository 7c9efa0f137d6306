/*
 * Edits a 16-bit start and entry address as four hex digits. Setting Bytes or typing in either box
 * recomputes the end address and enables OK only while both boxes parse as hex.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

namespace D77Manager
{
    // return dialog result 'OK':Change 'Cancel':No

    public partial class frmChangeAddressDialog : Form
    {
        /// <summary>
        /// Length used for the end address; left at 0, the end shows start minus one.
        /// </summary>
        int bytes = 0;

        public int Start
        {
            // int.Parse throws on empty or non-hex text, which is also the state in which the
            // handler disables OK.
            get { return int.Parse(this.txtStart.Text, NumberStyles.HexNumber); }
            set { this.txtStart.Text = (value & 0xffff).ToString("X4"); }
        }

        public int Entry
        {
            get { return int.Parse(this.txtEntry.Text, NumberStyles.HexNumber); }
            set { this.txtEntry.Text = (value & 0xffff).ToString("X4"); }
        }

        public int Bytes
        {
            set {
                this.bytes = value;
                // Recomputes the end box at once, so a new length shows without an edit.
                txtStart_TextChanged(this, EventArgs.Empty);
            }
        }

        public frmChangeAddressDialog()
        {
            InitializeComponent();
        }

        // 開始アドレスの変更に合わせて終了アドレスを表示し、開始・実行アドレスが16進数の時だけ OK を押せるようにする
        private void txtStart_TextChanged(object sender, EventArgs e)
        {
            int start, entry;
            if (int.TryParse(this.txtStart.Text, NumberStyles.HexNumber, null, out start))
                this.txtEnd.Text = ((start + this.bytes - 1) & 0xffff).ToString("X4");
            else
                this.txtEnd.Text = "";
            this.btnAddressOk.Enabled = this.txtEnd.Text != "" && int.TryParse(this.txtEntry.Text, NumberStyles.HexNumber, null, out entry);
        }
    }
}
