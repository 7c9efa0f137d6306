/*
 * Dialog for editing a file's attribute byte and timestamp, with the layout chosen by the target
 * file system. The caller sets OSType first, optionally fills Attr and Date, and after OK reads
 * IsAttr, IsDate and SubDir to see which changes the user wants applied. Load chooses the label
 * text and which of the eight bit checkboxes are shown or editable for OS9, FLEX or MSDOS. Attr
 * converts between the byte and the checkboxes, masking for FLEX and shifting by two bits for
 * MSDOS. Because both Attr accessors read OSType, set OSType before assigning Attr.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using D77Library;

namespace D77Manager
{
	/// <summary>
	/// フォルダー/ファイル属性/時刻の指定ダイアログ
	/// </summary>
	public class frmFileAttrDialog : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// cbxAttrN stands for bit N of the displayed byte, cbxAttr0 the lowest, before any MSDOS
		/// shift.
		/// </summary>
		private System.Windows.Forms.CheckBox cbxAttr7;
		private System.Windows.Forms.CheckBox cbxAttr6;
		private System.Windows.Forms.CheckBox cbxAttr5;
		private System.Windows.Forms.CheckBox cbxAttr4;
		private System.Windows.Forms.CheckBox cbxAttr3;
		private System.Windows.Forms.CheckBox cbxAttr2;
		private System.Windows.Forms.CheckBox cbxAttr1;
		private System.Windows.Forms.CheckBox cbxAttr0;
		private System.Windows.Forms.Label lblAttr;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.GroupBox grpAttr;
		private System.Windows.Forms.GroupBox grpTime;
		private System.Windows.Forms.DateTimePicker dtpTime;
		private System.Windows.Forms.DateTimePicker dtpDate;
		private System.Windows.Forms.CheckBox cbxSubDir;
		private System.Windows.Forms.CheckBox cbxAttr;
		private System.Windows.Forms.CheckBox cbxDate;

		// テキスト
		static string[] attrText = new string[]
		{
			" d    s    e   w    r    e   w    r",
			" w    d    r   c",
			" a    d    v   s    h    r"
		};

		/// <summary>ファイルシステムタイプを設定する。OS.OS9/Dragon/FM（/OS.CMT)</summary>
		public OS OSType { get; set; } = OS.OS9;

		/// <summary>属性変更をチェック状態を取得する</summary>
		public bool IsAttr
		{
			get
			{
				return cbxAttr.Checked;
			}
		}

		/// <summary>日付変更をチェック状態を取得する</summary>
		public bool IsDate
		{
			get
			{
				return cbxDate.Checked;
			}
		}

		/// <summary>サブディレクトリ変更をチェック状態を取得する</summary>
		public bool SubDir
		{
			get
			{
				return cbxSubDir.Checked;
			}
		}

		/// <summary>日付を取得・設定する</summary>
		public DateTime Date
		{
			get
			{
				// Joins the date part of one picker and the time part of the other by formatting
				// and re-parsing in the current culture. The short time format usually leaves out
				// seconds, so they are normally lost.
				return DateTime.Parse(dtpDate.Value.ToShortDateString() +" "+ dtpTime.Value.ToShortTimeString());
			}
			set
			{
				// Both pickers get the same value; each shows only its own part.
				dtpDate.Value = dtpTime.Value = value;
			}
		}

		/// <summary>
		/// ファイル属性を取得・設定する
		/// </summary>
		public byte Attr
		{
			get
			{
				// Each checked box adds its bit value; for example, boxes 0 and 2 checked give
				// 0x05.
				byte attr = (byte)((cbxAttr0.Checked ? 0x01 : 0) +
								   (cbxAttr1.Checked ? 0x02 : 0) +
								   (cbxAttr2.Checked ? 0x04 : 0) +
								   (cbxAttr3.Checked ? 0x08 : 0) +
								   (cbxAttr4.Checked ? 0x10 : 0) +
								   (cbxAttr5.Checked ? 0x20 : 0) +
								   (cbxAttr6.Checked ? 0x40 : 0) +
								   (cbxAttr7.Checked ? 0x80 : 0));
				if (OSType == OS.FLEX)
				{
					// FLEX keeps only the upper four bits, which match the only boxes it shows (4
					// to 7).
					attr &= 0xf0;
				}
				if (OSType == OS.MSDOS)
				{
					// MSDOS bits are moved down by two, so box 2 becomes bit 0 and box 7 (0x80)
					// becomes 0x20.
					attr >>= 2;
				}
				return attr;
			}
			set
			{
				byte attr = value;
				if (OSType == OS.FLEX)
				{
					attr &= 0xf0;
				}
				if (OSType == OS.MSDOS)
				{
					// Reverse of the getter: 0x20 becomes 0x80 and checks box 7. Value bits 6 and
					// 7 drop off the byte.
					attr <<= 2;
				}
				cbxAttr7.Checked = (attr & 0x80) != 0;
				cbxAttr6.Checked = (attr & 0x40) != 0;
				cbxAttr5.Checked = (attr & 0x20) != 0;
				cbxAttr4.Checked = (attr & 0x10) != 0;
				cbxAttr3.Checked = (attr & 0x08) != 0;
				cbxAttr2.Checked = (attr & 0x04) != 0;
				cbxAttr1.Checked = (attr & 0x02) != 0;
				cbxAttr0.Checked = (attr & 0x01) != 0;
			}
		}

		//--------------------
		// コンストラクタ
		//--------------------
		public frmFileAttrDialog()
		{
			InitializeComponent();
		}

		//--------------------
		// フォームロード
		//--------------------
		private void frmFileAttrDialog_Load(object sender, System.EventArgs e)
		{
			// OS types other than these three keep the designer's control state.
			switch(OSType)
			{
				// OS-9 属性
				case OS.OS9:
					lblAttr.Text = attrText[ 0 ];
					cbxAttr0.Enabled = true;
					cbxAttr0.Visible = true;
					cbxAttr1.Enabled = true;
					cbxAttr1.Visible = true;
					cbxAttr2.Enabled = true;
					cbxAttr2.Visible = true;
					cbxAttr3.Enabled = true;
					cbxAttr3.Visible = true;
					cbxAttr4.Enabled = true;
					cbxAttr4.Visible = true;
					cbxAttr5.Enabled = true;
					cbxAttr5.Visible = true;
					cbxAttr6.Enabled = true;
					cbxAttr6.Visible = true;
					// OS-9 shows bit 7 but does not allow it to be edited.
					cbxAttr7.Enabled = false;
					cbxAttr7.Visible = true;
					cbxSubDir.Enabled = true;
					break;

				// Dragon 属性
				case OS.FLEX:
					lblAttr.Text = attrText[ 1 ];
					cbxAttr0.Enabled = false;
					cbxAttr0.Visible = false;
					cbxAttr1.Enabled = false;
					cbxAttr1.Visible = false;
					cbxAttr2.Enabled = false;
					cbxAttr2.Visible = false;
					cbxAttr3.Enabled = false;
					cbxAttr3.Visible = false;
					cbxAttr4.Enabled = true;
					cbxAttr4.Visible = true;
					cbxAttr5.Enabled = true;
					cbxAttr5.Visible = true;
					cbxAttr6.Enabled = true;
					cbxAttr6.Visible = true;
					cbxAttr7.Enabled = true;
					cbxAttr7.Visible = true;
					cbxSubDir.Enabled = false;
					break;

				// FM 属性
				case OS.MSDOS:
					lblAttr.Text = attrText[ 2 ];
					cbxAttr0.Enabled = false;
					cbxAttr0.Visible = false;
					cbxAttr1.Enabled = false;
					cbxAttr1.Visible = false;
					cbxAttr2.Enabled = true;
					cbxAttr2.Visible = true;
					cbxAttr3.Enabled = true;
					cbxAttr3.Visible = true;
					cbxAttr4.Enabled = true;
					cbxAttr4.Visible = true;
					// Boxes 5 and 6 (MSDOS bits 3 and 4 after the shift) are shown read-only.
					cbxAttr5.Enabled = false;
					cbxAttr5.Visible = true;
					cbxAttr6.Enabled = false;
					cbxAttr6.Visible = true;
					cbxAttr7.Enabled = true;
					cbxAttr7.Visible = true;
					cbxSubDir.Enabled = true;
					break;
			}
		}

		//--------------------
		// OK ボタン
		//--------------------
		private void btnOk_Click(object sender, System.EventArgs e)
		{
			// The caller reads the properties after the dialog closes with OK; Cancel is handled
			// by the designer-set CancelButton.
			DialogResult = DialogResult.OK;
			Close();
		}

		//--------------------
		// 終了処理
		//--------------------
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		//--------------------
		// 呪文
		//--------------------
		#region Windows フォーム デザイナで生成されたコード 
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( frmFileAttrDialog ) );
			this.cbxAttr7 = new System.Windows.Forms.CheckBox();
			this.cbxAttr6 = new System.Windows.Forms.CheckBox();
			this.cbxAttr5 = new System.Windows.Forms.CheckBox();
			this.cbxAttr4 = new System.Windows.Forms.CheckBox();
			this.cbxAttr3 = new System.Windows.Forms.CheckBox();
			this.cbxAttr2 = new System.Windows.Forms.CheckBox();
			this.cbxAttr1 = new System.Windows.Forms.CheckBox();
			this.cbxAttr0 = new System.Windows.Forms.CheckBox();
			this.lblAttr = new System.Windows.Forms.Label();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.grpAttr = new System.Windows.Forms.GroupBox();
			this.cbxAttr = new System.Windows.Forms.CheckBox();
			this.grpTime = new System.Windows.Forms.GroupBox();
			this.dtpTime = new System.Windows.Forms.DateTimePicker();
			this.dtpDate = new System.Windows.Forms.DateTimePicker();
			this.cbxSubDir = new System.Windows.Forms.CheckBox();
			this.cbxDate = new System.Windows.Forms.CheckBox();
			this.grpAttr.SuspendLayout();
			this.grpTime.SuspendLayout();
			this.SuspendLayout();
			// 
			// cbxAttr7
			// 
			resources.ApplyResources( this.cbxAttr7, "cbxAttr7" );
			this.cbxAttr7.Name = "cbxAttr7";
			this.cbxAttr7.UseVisualStyleBackColor = true;
			// 
			// cbxAttr6
			// 
			resources.ApplyResources( this.cbxAttr6, "cbxAttr6" );
			this.cbxAttr6.Name = "cbxAttr6";
			this.cbxAttr6.UseVisualStyleBackColor = true;
			// 
			// cbxAttr5
			// 
			resources.ApplyResources( this.cbxAttr5, "cbxAttr5" );
			this.cbxAttr5.Name = "cbxAttr5";
			this.cbxAttr5.UseVisualStyleBackColor = true;
			// 
			// cbxAttr4
			// 
			resources.ApplyResources( this.cbxAttr4, "cbxAttr4" );
			this.cbxAttr4.Name = "cbxAttr4";
			this.cbxAttr4.UseVisualStyleBackColor = true;
			// 
			// cbxAttr3
			// 
			resources.ApplyResources( this.cbxAttr3, "cbxAttr3" );
			this.cbxAttr3.Name = "cbxAttr3";
			this.cbxAttr3.UseVisualStyleBackColor = true;
			// 
			// cbxAttr2
			// 
			resources.ApplyResources( this.cbxAttr2, "cbxAttr2" );
			this.cbxAttr2.Name = "cbxAttr2";
			this.cbxAttr2.UseVisualStyleBackColor = true;
			// 
			// cbxAttr1
			// 
			resources.ApplyResources( this.cbxAttr1, "cbxAttr1" );
			this.cbxAttr1.Name = "cbxAttr1";
			this.cbxAttr1.UseVisualStyleBackColor = true;
			// 
			// cbxAttr0
			// 
			resources.ApplyResources( this.cbxAttr0, "cbxAttr0" );
			this.cbxAttr0.Name = "cbxAttr0";
			this.cbxAttr0.UseVisualStyleBackColor = true;
			// 
			// lblAttr
			// 
			resources.ApplyResources( this.lblAttr, "lblAttr" );
			this.lblAttr.Name = "lblAttr";
			// 
			// btnOk
			// 
			resources.ApplyResources( this.btnOk, "btnOk" );
			this.btnOk.Name = "btnOk";
			this.btnOk.UseVisualStyleBackColor = true;
			this.btnOk.Click += new System.EventHandler( this.btnOk_Click );
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources( this.btnCancel, "btnCancel" );
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// grpAttr
			// 
			this.grpAttr.Controls.Add( this.cbxAttr );
			this.grpAttr.Controls.Add( this.lblAttr );
			this.grpAttr.Controls.Add( this.cbxAttr7 );
			this.grpAttr.Controls.Add( this.cbxAttr6 );
			this.grpAttr.Controls.Add( this.cbxAttr5 );
			this.grpAttr.Controls.Add( this.cbxAttr0 );
			this.grpAttr.Controls.Add( this.cbxAttr4 );
			this.grpAttr.Controls.Add( this.cbxAttr1 );
			this.grpAttr.Controls.Add( this.cbxAttr3 );
			this.grpAttr.Controls.Add( this.cbxAttr2 );
			resources.ApplyResources( this.grpAttr, "grpAttr" );
			this.grpAttr.Name = "grpAttr";
			this.grpAttr.TabStop = false;
			// 
			// cbxAttr
			// 
			resources.ApplyResources( this.cbxAttr, "cbxAttr" );
			this.cbxAttr.Checked = true;
			this.cbxAttr.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbxAttr.Name = "cbxAttr";
			this.cbxAttr.UseVisualStyleBackColor = true;
			// 
			// grpTime
			// 
			this.grpTime.Controls.Add( this.dtpTime );
			this.grpTime.Controls.Add( this.dtpDate );
			resources.ApplyResources( this.grpTime, "grpTime" );
			this.grpTime.Name = "grpTime";
			this.grpTime.TabStop = false;
			// 
			// dtpTime
			// 
			this.dtpTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
			resources.ApplyResources( this.dtpTime, "dtpTime" );
			this.dtpTime.Name = "dtpTime";
			this.dtpTime.ShowUpDown = true;
			// 
			// dtpDate
			// 
			this.dtpDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			resources.ApplyResources( this.dtpDate, "dtpDate" );
			this.dtpDate.Name = "dtpDate";
			// 
			// cbxSubDir
			// 
			resources.ApplyResources( this.cbxSubDir, "cbxSubDir" );
			this.cbxSubDir.Name = "cbxSubDir";
			this.cbxSubDir.UseVisualStyleBackColor = true;
			// 
			// cbxDate
			// 
			resources.ApplyResources( this.cbxDate, "cbxDate" );
			this.cbxDate.Checked = true;
			this.cbxDate.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbxDate.Name = "cbxDate";
			this.cbxDate.UseVisualStyleBackColor = true;
			// 
			// frmFileAttrDialog
			// 
			this.AcceptButton = this.btnOk;
			resources.ApplyResources( this, "$this" );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.Controls.Add( this.cbxDate );
			this.Controls.Add( this.cbxSubDir );
			this.Controls.Add( this.grpTime );
			this.Controls.Add( this.grpAttr );
			this.Controls.Add( this.btnCancel );
			this.Controls.Add( this.btnOk );
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmFileAttrDialog";
			this.Load += new System.EventHandler( this.frmFileAttrDialog_Load );
			this.grpAttr.ResumeLayout( false );
			this.grpAttr.PerformLayout();
			this.grpTime.ResumeLayout( false );
			this.ResumeLayout( false );
			this.PerformLayout();

		}
		#endregion
	}
}
