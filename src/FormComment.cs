/*
 * A modal dialog for editing the comment settings: two message strings, whether to output the date
 * and time, and which date-time format to use. On Load it copies those four values from Config
 * into the controls, and OK or Apply writes them back. Each radio button's Text is both its label
 * and the exact format string kept in Config, so loading picks a button by string equality and
 * saving stores the chosen button's Text. The Apply button is enabled by every edit handler and
 * disabled again after loading and after applying.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Evisnap
{
	/// <summary>
	/// コメント編集のフォームクラスです。
	/// </summary>
	public class FormComment : System.Windows.Forms.Form
	{
		/// <summary>メッセージ１</summary>
		protected string m_strMessage1;

		/// <summary>メッセージ２</summary>
		protected string m_strMessage2;

		/// <summary>日時を出力するかどうかのフラグ</summary>
		protected bool m_blDateTime;

		/// <summary>日時形式</summary>
		protected int m_inDateTimeType;

		private System.Windows.Forms.CheckBox checkBoxDateTime;
		/// <summary>
		/// Putting the three radio buttons in one container is what lets WinForms keep only one of
		/// them checked at a time.
		/// </summary>
		private System.Windows.Forms.GroupBox groupBoxDateTime;
		/// <summary>
		/// The Text of this button and its two siblings is the stored format value, so changing a
		/// label also changes what is saved and what an existing Config value matches on load.
		/// </summary>
		private System.Windows.Forms.RadioButton radioButtonDateTime1;
		private System.Windows.Forms.RadioButton radioButtonDateTime2;
		private System.Windows.Forms.RadioButton radioButtonDateTime3;
		private System.Windows.Forms.Button buttonOk;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Label labelMessage1;
		private System.Windows.Forms.Label labelMessage2;
		private System.Windows.Forms.TextBox textBoxMessage1;
		private System.Windows.Forms.TextBox textBoxMessage2;
		/// <summary>
		/// Starts disabled. It is enabled by any text, checkbox or radio change and disabled after
		/// Load and after a successful Apply.
		/// </summary>
		private System.Windows.Forms.Button buttonApply;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// コメント編集のフォームクラスのコンストラクタです。
		/// </summary>
		public FormComment()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// disposing is true on an explicit Dispose call and false from the finalizer; the
			// designer container is only released in the first case.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			// The base Form disposes itself, including its child controls.
			base.Dispose( disposing );
		}

		/// <summary>
		/// フォームの設定を行います。
		/// </summary>
		private void InitializeComponent()
		{
			this.checkBoxDateTime = new System.Windows.Forms.CheckBox();
			this.textBoxMessage1 = new System.Windows.Forms.TextBox();
			this.textBoxMessage2 = new System.Windows.Forms.TextBox();
			this.groupBoxDateTime = new System.Windows.Forms.GroupBox();
			this.radioButtonDateTime3 = new System.Windows.Forms.RadioButton();
			this.radioButtonDateTime2 = new System.Windows.Forms.RadioButton();
			this.radioButtonDateTime1 = new System.Windows.Forms.RadioButton();
			this.buttonOk = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.labelMessage1 = new System.Windows.Forms.Label();
			this.labelMessage2 = new System.Windows.Forms.Label();
			this.buttonApply = new System.Windows.Forms.Button();
			this.groupBoxDateTime.SuspendLayout();
			this.SuspendLayout();
			// 
			// checkBoxDateTime
			// 
			this.checkBoxDateTime.Checked = true;
			this.checkBoxDateTime.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxDateTime.Location = new System.Drawing.Point(16, 44);
			this.checkBoxDateTime.Name = "checkBoxDateTime";
			this.checkBoxDateTime.Size = new System.Drawing.Size(128, 16);
			this.checkBoxDateTime.TabIndex = 1;
			this.checkBoxDateTime.Text = "日時を出力する";
			this.checkBoxDateTime.CheckedChanged += new System.EventHandler(this.checkBoxDateTime_CheckedChanged);
			// 
			// textBoxMessage1
			// 
			this.textBoxMessage1.Location = new System.Drawing.Point(76, 12);
			this.textBoxMessage1.Name = "textBoxMessage1";
			this.textBoxMessage1.Size = new System.Drawing.Size(196, 19);
			this.textBoxMessage1.TabIndex = 3;
			this.textBoxMessage1.Text = "";
			this.textBoxMessage1.TextChanged += new System.EventHandler(this.textBoxMessage1_TextChanged);
			// 
			// textBoxMessage2
			// 
			this.textBoxMessage2.Location = new System.Drawing.Point(76, 176);
			this.textBoxMessage2.Name = "textBoxMessage2";
			this.textBoxMessage2.Size = new System.Drawing.Size(196, 19);
			this.textBoxMessage2.TabIndex = 4;
			this.textBoxMessage2.Text = "";
			this.textBoxMessage2.TextChanged += new System.EventHandler(this.textBoxMessage2_TextChanged);
			// 
			// groupBoxDateTime
			// 
			this.groupBoxDateTime.Controls.Add(this.radioButtonDateTime3);
			this.groupBoxDateTime.Controls.Add(this.radioButtonDateTime2);
			this.groupBoxDateTime.Controls.Add(this.radioButtonDateTime1);
			this.groupBoxDateTime.Location = new System.Drawing.Point(24, 64);
			this.groupBoxDateTime.Name = "groupBoxDateTime";
			this.groupBoxDateTime.Size = new System.Drawing.Size(248, 96);
			this.groupBoxDateTime.TabIndex = 5;
			this.groupBoxDateTime.TabStop = false;
			this.groupBoxDateTime.Text = "日時形式";
			// 
			// radioButtonDateTime3
			// 
			this.radioButtonDateTime3.Location = new System.Drawing.Point(16, 20);
			this.radioButtonDateTime3.Name = "radioButtonDateTime3";
			this.radioButtonDateTime3.Size = new System.Drawing.Size(164, 16);
			this.radioButtonDateTime3.TabIndex = 2;
			this.radioButtonDateTime3.Text = "yyyyMMdd HHmmssfff";
			this.radioButtonDateTime3.CheckedChanged += new System.EventHandler(this.radioButtonDateTime3_CheckedChanged);
			// 
			// radioButtonDateTime2
			// 
			this.radioButtonDateTime2.Location = new System.Drawing.Point(16, 68);
			this.radioButtonDateTime2.Name = "radioButtonDateTime2";
			this.radioButtonDateTime2.Size = new System.Drawing.Size(228, 16);
			this.radioButtonDateTime2.TabIndex = 1;
			this.radioButtonDateTime2.Text = "yyyy年MM月dd日 HH時mm分ss秒fff";
			this.radioButtonDateTime2.CheckedChanged += new System.EventHandler(this.radioButtonDateTime2_CheckedChanged);
			// 
			// radioButtonDateTime1
			// 
			this.radioButtonDateTime1.Location = new System.Drawing.Point(16, 44);
			this.radioButtonDateTime1.Name = "radioButtonDateTime1";
			this.radioButtonDateTime1.Size = new System.Drawing.Size(184, 16);
			this.radioButtonDateTime1.TabIndex = 0;
			this.radioButtonDateTime1.Text = "yyyy/MM/dd HH:mm:ss.fff";
			this.radioButtonDateTime1.CheckedChanged += new System.EventHandler(this.radioButtonDateTime1_CheckedChanged);
			// 
			// buttonOk
			// 
			this.buttonOk.Location = new System.Drawing.Point(20, 216);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.Size = new System.Drawing.Size(76, 24);
			this.buttonOk.TabIndex = 6;
			this.buttonOk.Text = "OK";
			this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.Location = new System.Drawing.Point(108, 216);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(76, 24);
			this.buttonCancel.TabIndex = 7;
			this.buttonCancel.Text = "キャンセル";
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// labelMessage1
			// 
			this.labelMessage1.Location = new System.Drawing.Point(12, 16);
			this.labelMessage1.Name = "labelMessage1";
			this.labelMessage1.Size = new System.Drawing.Size(64, 16);
			this.labelMessage1.TabIndex = 8;
			this.labelMessage1.Text = "メッセージ1：";
			// 
			// labelMessage2
			// 
			this.labelMessage2.Location = new System.Drawing.Point(12, 180);
			this.labelMessage2.Name = "labelMessage2";
			this.labelMessage2.Size = new System.Drawing.Size(64, 16);
			this.labelMessage2.TabIndex = 9;
			this.labelMessage2.Text = "メッセージ2：";
			// 
			// buttonApply
			// 
			this.buttonApply.Enabled = false;
			this.buttonApply.Location = new System.Drawing.Point(196, 216);
			this.buttonApply.Name = "buttonApply";
			this.buttonApply.Size = new System.Drawing.Size(76, 24);
			this.buttonApply.TabIndex = 10;
			this.buttonApply.Text = "適用";
			this.buttonApply.Click += new System.EventHandler(this.buttonApply_Click);
			// 
			// FormComment
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(286, 248);
			this.Controls.Add(this.buttonApply);
			this.Controls.Add(this.labelMessage2);
			this.Controls.Add(this.labelMessage1);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOk);
			this.Controls.Add(this.groupBoxDateTime);
			this.Controls.Add(this.textBoxMessage2);
			this.Controls.Add(this.textBoxMessage1);
			this.Controls.Add(this.checkBoxDateTime);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormComment";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "コメント編集";
			this.Load += new System.EventHandler(this.FormComment_Load);
			this.groupBoxDateTime.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// 日時出力チェックボックスの有効無効を設定します。
		/// </summary>
		/// <param name="sender">送信元となるコントローラへの参照</param>
		/// <param name="e">イベント</param>
		private void checkBoxDateTime_CheckedChanged(object sender, System.EventArgs e)
		{
			// Disabling the group box only greys out the radio buttons; their checked state stays,
			// so OK and Apply still save the selected format even when the date-time output is
			// off.
			if( checkBoxDateTime.Checked == true )
			{
				groupBoxDateTime.Enabled = true;
			}
			else
			{
				groupBoxDateTime.Enabled = false;
			}

			// 適用ボタン有効
			buttonApply.Enabled = true;
		}

		/// <summary>
		/// フォームを表示を行います。
		/// </summary>
		/// <param name="sender">送信元となるコントローラへの参照</param>
		/// <param name="e">イベント</param>
		private void FormComment_Load(object sender, System.EventArgs e)
		{
			// コメント入力文字列
			textBoxMessage1.Text = Config.ExcelCommentMessage1;
			// Setting Text raises TextChanged, and setting Checked below raises CheckedChanged
			// when the value differs from the designer default of true; both handlers enable
			// Apply, which is why this method disables it again at the end. If the stored format
			// equals none of the three labels, no button is checked.
			textBoxMessage2.Text = Config.ExcelCommentMessage2;

			// 日時チェックボックス
			checkBoxDateTime.Checked = Config.ExcelCommentDatetimeFlag;

			// 日時オプション
			if( Config.ExcelCommentDatetimeFormat.Equals(radioButtonDateTime1.Text) )
			{
				// yyyy/MM/dd HH:mm:ss.fff
				radioButtonDateTime1.Checked = true;
			}
			else if( Config.ExcelCommentDatetimeFormat.Equals(radioButtonDateTime2.Text) )
			{
				// yyyy年MM月dd日 HH時mm分ss秒fff
				radioButtonDateTime2.Checked = true;
			}
			else if( Config.ExcelCommentDatetimeFormat.Equals(radioButtonDateTime3.Text) )
			{
				// yyyyMMdd HHmmssfff
				radioButtonDateTime3.Checked = true;
			}

			// 適用ボタン無効
			buttonApply.Enabled = false;
		}

		/// <summary>
		/// [OK]ボタンが押下された時の動作を行います。
		/// </summary>
		/// <param name="sender">送信元となるコントローラへの参照</param>
		/// <param name="e">イベント</param>
		private void buttonOk_Click(object sender, System.EventArgs e)
		{
			// コンフィグ保存
			Config.ExcelCommentMessage1 = textBoxMessage1.Text;
			Config.ExcelCommentMessage2 = textBoxMessage2.Text;
			// These are the same save steps as buttonApply_Click. If no radio button is checked,
			// none of the branches below runs and the stored format is left as it was.
			Config.ExcelCommentDatetimeFlag = checkBoxDateTime.Checked;

			// 日時オプション
			if( radioButtonDateTime1.Checked == true )
			{
				// yyyy/MM/dd HH:mm:ss.fff
				Config.ExcelCommentDatetimeFormat = radioButtonDateTime1.Text;
			}
			else if( radioButtonDateTime2.Checked == true )
			{
				// yyyy年MM月dd日 HH時mm分ss秒fff
				Config.ExcelCommentDatetimeFormat = radioButtonDateTime2.Text;
			}
			else if( radioButtonDateTime3.Checked == true )
			{
				// yyyyMMdd HHmmssfff
				Config.ExcelCommentDatetimeFormat = radioButtonDateTime3.Text;
			}

			// 戻り値は true
			this.DialogResult = DialogResult.OK;
			// DialogResult is set before Close so that the caller of ShowDialog receives OK. The
			// values are already in Config by this point.
			this.Close();
		}

		/// <summary>
		/// [キャンセル]ボタンが押下された時の動作を行います。
		/// </summary>
		/// <param name="sender">送信元となるコントローラへの参照</param>
		/// <param name="e">イベント</param>
		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			// 戻り値を false にして、フォームを閉じます
			this.DialogResult = DialogResult.Cancel;
			// Cancel writes nothing to Config, but values saved earlier with Apply remain saved.
			this.Close();
		}

		/// <summary>
		/// [適用]ボタンが押下された時の動作を行います。
		/// </summary>
		/// <param name="sender">送信元となるコントローラへの参照</param>
		/// <param name="e">イベント</param>
		private void buttonApply_Click(object sender, System.EventArgs e)
		{
			// コンフィグ保存
			Config.ExcelCommentMessage1 = textBoxMessage1.Text;
			Config.ExcelCommentMessage2 = textBoxMessage2.Text;
			// If no radio button is checked, the stored format is kept unchanged, as in
			// buttonOk_Click.
			Config.ExcelCommentDatetimeFlag = checkBoxDateTime.Checked;

			// 日時オプション
			if( radioButtonDateTime1.Checked == true )
			{
				// yyyy/MM/dd HH:mm:ss.fff
				Config.ExcelCommentDatetimeFormat = radioButtonDateTime1.Text;
			}
			else if( radioButtonDateTime2.Checked == true )
			{
				// yyyy年MM月dd日 HH時mm分ss秒fff
				Config.ExcelCommentDatetimeFormat = radioButtonDateTime2.Text;
			}
			else if( radioButtonDateTime3.Checked == true )
			{
				// yyyyMMdd HHmmssfff
				Config.ExcelCommentDatetimeFormat = radioButtonDateTime3.Text;
			}

			// 適用ボタン無効
			buttonApply.Enabled = false;
		}

		/// <summary>
		/// メッセージ1テキストボックスが変更された時の動作を行います。
		/// </summary>
		/// <param name="sender">送信元となるコントローラへの参照</param>
		/// <param name="e">イベント</param>
		private void textBoxMessage1_TextChanged(object sender, System.EventArgs e)
		{
			// 適用ボタン有効
			buttonApply.Enabled = true;
		}

		/// <summary>
		/// メッセージ2テキストボックスが変更された時の動作を行います。
		/// </summary>
		/// <param name="sender">送信元となるコントローラへの参照</param>
		/// <param name="e">イベント</param>
		private void textBoxMessage2_TextChanged(object sender, System.EventArgs e)
		{
			// 適用ボタン有効
			buttonApply.Enabled = true;
		}

		/// <summary>
		/// (yyyyMMdd HHmmssfff)ラジオボタンが選択された時の動作を行います。
		/// </summary>
		/// <param name="sender">送信元となるコントローラへの参照</param>
		/// <param name="e">イベント</param>
		private void radioButtonDateTime3_CheckedChanged(object sender, System.EventArgs e)
		{
			// 適用ボタン有効
			buttonApply.Enabled = true;
		}

		/// <summary>
		/// (yyyy/MM/dd HH:mm:ss.fff)ラジオボタンが選択された時の動作を行います。
		/// </summary>
		/// <param name="sender">送信元となるコントローラへの参照</param>
		/// <param name="e">イベント</param>
		private void radioButtonDateTime1_CheckedChanged(object sender, System.EventArgs e)
		{
			// 適用ボタン有効
			buttonApply.Enabled = true;
		}

		/// <summary>
		/// (yyyy年MM月dd日 HH時mm分ss秒fff)ラジオボタンが選択された時の動作を行います。
		/// </summary>
		/// <param name="sender">送信元となるコントローラへの参照</param>
		/// <param name="e">イベント</param>
		private void radioButtonDateTime2_CheckedChanged(object sender, System.EventArgs e)
		{
			// 適用ボタン有効
			buttonApply.Enabled = true;
		}
	}
}
