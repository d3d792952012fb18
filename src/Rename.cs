/*
 * A one-line dialog for renaming another window. The caller sets hwnd and fills RenameText before
 * showing it. Pressing Enter with non-empty text sets that window's title and closes the dialog.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace WindowHider
{
	public class Rename : System.Windows.Forms.Form
	{
		/// <summary>
		/// Handle of the window whose title is changed. It must be set before the user presses
		/// Enter.
		/// </summary>
		public IntPtr hwnd;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		public System.Windows.Forms.TextBox RenameText;

		[DllImport("user32.dll")]
		static extern bool SetWindowText(IntPtr hWnd, string title);
		
		public Rename()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		private void RenameText_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Enter on an empty box does nothing, and the dialog stays open.
			if( e.KeyCode.Equals(Keys.Return) && RenameText.Text.Length > 0)
			{
				SetWindowText(this.hwnd,RenameText.Text);
				this.Close();
			}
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
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.RenameText = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// RenameText
			// 
			this.RenameText.Location = new System.Drawing.Point(3, 4);
			this.RenameText.Name = "RenameText";
			this.RenameText.Size = new System.Drawing.Size(322, 20);
			this.RenameText.TabIndex = 0;
			this.RenameText.KeyDown += new System.Windows.Forms.KeyEventHandler(this.RenameText_KeyDown);
			// 
			// Rename
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(328, 28);
			this.Controls.Add(this.RenameText);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "Rename";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Rename Window";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
