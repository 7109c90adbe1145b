/*
 * Starts the program and shows a small, fixed-size window of four controls. Main loads the
 * settings, sets the change flag and checks that Excel can be used. It then refreshes the sheet
 * info, starts the export thread and runs the window. When the window closes, Main ends the thread
 * and saves the settings. The two snap buttons capture the screen for the current sheet or for a
 * new one, the check box pauses export, and the last button opens the comment dialog modally.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Evisnap
{
	/// <summary>
	/// メインのフォームクラスです。
	/// </summary>
	public class FormMain : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button buttonSnap;
		private System.Windows.Forms.Button buttonSnapNewSheet;
		private System.Windows.Forms.CheckBox checkBoxPause;
		private System.Windows.Forms.Button buttonComment;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// メインのフォームクラスのコンストラクタです。
		/// </summary>
		public FormMain()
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
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// フォームの設定を行います。
		/// </summary>
		private void InitializeComponent()
		{
			this.buttonSnap = new System.Windows.Forms.Button();
			this.buttonSnapNewSheet = new System.Windows.Forms.Button();
			this.checkBoxPause = new System.Windows.Forms.CheckBox();
			this.buttonComment = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// buttonSnap
			// 
			this.buttonSnap.Location = new System.Drawing.Point(12, 12);
			this.buttonSnap.Name = "buttonSnap";
			this.buttonSnap.Size = new System.Drawing.Size(128, 24);
			this.buttonSnap.TabIndex = 0;
			this.buttonSnap.Text = "スナップ";
			this.buttonSnap.Click += new System.EventHandler(this.buttonSnap_Click);
			// 
			// buttonSnapNewSheet
			// 
			this.buttonSnapNewSheet.Location = new System.Drawing.Point(12, 44);
			this.buttonSnapNewSheet.Name = "buttonSnapNewSheet";
			this.buttonSnapNewSheet.Size = new System.Drawing.Size(128, 24);
			this.buttonSnapNewSheet.TabIndex = 1;
			this.buttonSnapNewSheet.Text = "新規シートにスナップ";
			this.buttonSnapNewSheet.Click += new System.EventHandler(this.buttonSnapNewSheet_Click);
			// 
			// checkBoxPause
			// 
			this.checkBoxPause.Location = new System.Drawing.Point(16, 76);
			this.checkBoxPause.Name = "checkBoxPause";
			this.checkBoxPause.Size = new System.Drawing.Size(124, 16);
			this.checkBoxPause.TabIndex = 2;
			this.checkBoxPause.Text = "Excel出力を一時停止";
			this.checkBoxPause.CheckedChanged += new System.EventHandler(this.checkBoxPause_CheckedChanged);
			// 
			// buttonComment
			// 
			this.buttonComment.Location = new System.Drawing.Point(12, 100);
			this.buttonComment.Name = "buttonComment";
			this.buttonComment.Size = new System.Drawing.Size(128, 24);
			this.buttonComment.TabIndex = 3;
			this.buttonComment.Text = "コメント編集...";
			this.buttonComment.Click += new System.EventHandler(this.buttonComment_Click);
			// 
			// FormMain
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(152, 136);
			this.Controls.Add(this.buttonComment);
			this.Controls.Add(this.checkBoxPause);
			this.Controls.Add(this.buttonSnapNewSheet);
			this.Controls.Add(this.buttonSnap);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.Name = "FormMain";
			this.Text = "Evisnap";
			this.ResumeLayout(false);

		}

		/// <summary>
		/// アプリケーションのメイン エントリ ポイントです。
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Config.LoadConfigFile();
			// FetchParameter applies the settings only when this flag is set.
			Config.ExcelChangeFlag = true;

			// If Excel can't be used, Main returns before the export thread starts, so there is
			// nothing to end, and the loaded settings are not written back.
			if( ExcelExporter.IsExcelOk() == false )
			{
				MessageBox.Show("Excelが使用できません。", "Evisnap");
				return;
			}
			// 既存のブックは最後の画像の下から続ける
			ExcelExporter.ReflashSheetInfo();
			ExcelExporter.StartThread();

			// Application.Run blocks until the main window closes, so EndThread and then
			// SaveConfigFile run only after the user has finished.
			Application.Run(new FormMain());

			ExcelExporter.EndThread();
			Config.SaveConfigFile();
		}

		/// <summary>
		/// [スナップ]ボタンが押下された時の動作を行います。
		/// </summary>
		/// <param name="sender">送信元となるコントローラへの参照</param>
		/// <param name="e">イベント</param>
		private void buttonSnap_Click(object sender, System.EventArgs e)
		{
			// false keeps the snapshot on the current sheet; the new-sheet button passes true.
			Snapshooter.TakeSnapShot(false);
		}

		/// <summary>
		/// [新規シートにスナップ]ボタンが押下された時の動作を行います。
		/// </summary>
		/// <param name="sender">送信元となるコントローラへの参照</param>
		/// <param name="e">イベント</param>
		private void buttonSnapNewSheet_Click(object sender, System.EventArgs e)
		{
			Snapshooter.TakeSnapShot(true);
		}

		/// <summary>
		/// 一時停止チェックボックスが変更された時の動作を行います。
		/// </summary>
		/// <param name="sender">送信元となるコントローラへの参照</param>
		/// <param name="e">イベント</param>
		private void checkBoxPause_CheckedChanged(object sender, System.EventArgs e)
		{
			// 一時停止中のスナップショットは再開後に出力される
			ExcelExporter.PauseFlag = checkBoxPause.Checked;
		}

		/// <summary>
		/// [コメント編集]ボタンが押下された時の動作を行います。
		/// </summary>
		/// <param name="sender">送信元となるコントローラへの参照</param>
		/// <param name="e">イベント</param>
		private void buttonComment_Click(object sender, System.EventArgs e)
		{
			// A form shown with ShowDialog is not disposed when it closes, so the using block
			// disposes it after the dialog returns.
			using( FormComment formComment = new FormComment() )
			{
				formComment.ShowDialog(this);
			}
		}
	}
}
