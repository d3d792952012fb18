/*
 * Lists the visible, titled top-level windows in a dialog and hands back the user's pick. The list
 * is filled once, in the constructor, so it is a snapshot of that moment. Callers set MultiSelect
 * before showing the dialog and read SelectedWindows or SelectedWindow after it closes.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace WindowHider
{
	/// <summary>
	/// Lists the visible top-level windows that have a title, to pick one or several.
	/// </summary>
	public class Chooser : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListBox WindowListBox;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);
		[DllImport("user32.dll")]
		static extern bool EnumWindows(EnumWindowsProc callback, IntPtr lParam);
		[DllImport("user32.dll")]
		static extern bool IsWindowVisible(IntPtr hWnd);
		[DllImport("user32.dll")]
		static extern int GetWindowText(IntPtr hWnd, StringBuilder title, int size);
		[DllImport("user32.dll")]
		static extern int GetClassName(IntPtr hWnd, StringBuilder className, int size);

		private void InitializeComponent()
		{
			this.WindowListBox = new System.Windows.Forms.ListBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.WindowListBox.Location = new System.Drawing.Point(8, 8);
			this.WindowListBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.WindowListBox.Size = new System.Drawing.Size(311, 186);
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(153, 200);
			this.btnOK.Size = new System.Drawing.Size(80, 23);
			this.btnOK.Text = "OK";
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(239, 200);
			this.btnCancel.Size = new System.Drawing.Size(80, 23);
			this.btnCancel.Text = "Cancel";
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(327, 231);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.WindowListBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "Chooser";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Pick Windows";
			this.ResumeLayout(false);
		}

		public Chooser()
		{
			InitializeComponent();
			// EnumWindows runs the callback synchronously for each top-level window, so the
			// delegate only has to live for this call.
			EnumWindows(new EnumWindowsProc(AddWindow), IntPtr.Zero);
		}

		private bool AddWindow(IntPtr hWnd, IntPtr lParam)
		{
			StringBuilder title = new StringBuilder(256);
			// Titles longer than 255 characters are cut, as the buffer holds 256 including the
			// terminator; a window with an empty title is skipped.
			if(IsWindowVisible(hWnd) && GetWindowText(hWnd, title, 256) > 0)
			{
				StringBuilder className = new StringBuilder(256);
				GetClassName(hWnd, className, 256);
				WindowListBox.Items.Add(new Window(title.ToString(), hWnd, className.ToString()));
			}
			return true;
		}

		public bool MultiSelect
		{
			get
			{
				return WindowListBox.SelectionMode == SelectionMode.MultiExtended;
			}
			set
			{
				WindowListBox.SelectionMode = value ? SelectionMode.MultiExtended : SelectionMode.One;
			}
		}

		public ListBox.SelectedObjectCollection SelectedWindows
		{
			get
			{
				return WindowListBox.SelectedItems;
			}
		}

		public Window SelectedWindow
		{
			get
			{
				return (Window)WindowListBox.SelectedItem;
			}
		}
	}
}
