/*
 * A modeless find and replace dialog that holds no search logic of its own. Each button copies the
 * find text, the replace text and the case option into CommonCode's static fields, then calls
 * CommonCode.ExecFind with the target TextBox, this dialog and a direction. Those static fields
 * keep their values after the dialog closes.
 */
using System;
using System.Windows.Forms;

namespace D77Manager
{
    // modeless find / replace dialog for a TextBox

    public partial class frmFindDialog : Form
    {
        /// <summary>
        /// The TextBox that every search or replace from this dialog works on. It is fixed when the
        /// dialog is built.
        /// </summary>
        TextBox target;

        public frmFindDialog(TextBox target)
        {
            InitializeComponent();
            this.target = target;
        }

        // 検索条件を設定して検索・置換する
        private void Find(bool isFind, bool forward)
        {
            CommonCode.FindString = this.txtFind.Text;
            CommonCode.ReplaceString = this.txtReplace.Text;
            CommonCode.NotIgnoreCase = this.chkNotIgnoreCase.Checked;
            CommonCode.IsFind = isFind;
            // Replace always passes isFind false and forward true, so it only ever moves forward.
            CommonCode.ExecFind(this.target, this, forward);
        }

        private void btnFindNext_Click(object sender, EventArgs e)
        {
            Find(true, true);
        }

        private void btnFindPrevious_Click(object sender, EventArgs e)
        {
            Find(true, false);
        }

        private void btnReplace_Click(object sender, EventArgs e)
        {
            Find(false, true);
        }

        private void btnFindClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
