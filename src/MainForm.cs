/*
 * Lets the user hide and show a chosen set of other windows from a small always-on-top panel and
 * from global hot keys. On load the form records its own handle, asks the user to pick windows,
 * loads or creates the hot keys, and then starts routing hot key messages to OnHotKey. Hiding,
 * showing and toggling all loop over the Window objects held in VisListBox. Whenever a dialog
 * opens, TopMost is switched off and then restored. Closing the form shows all listed windows
 * again.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Text;

namespace WindowHider
{
	public class MainForm : System.Windows.Forms.Form
	{
		private HotKeyFilter HotKeys;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button HideButton;
		private System.Windows.Forms.ListBox VisListBox;
		private System.Windows.Forms.Button ShowButton;
		private Window myself;
		private Window coverup;
		private System.Windows.Forms.CheckBox CoverBox;
		private System.Windows.Forms.Button PickButton;
		private System.Windows.Forms.Button SettingsButton;
		private System.Windows.Forms.Button RenameButton;
		private System.Windows.Forms.TextBox RenameText;
		private System.ComponentModel.Container components = null;

		[DllImport("user32.dll")]
		static extern bool IsWindow(IntPtr hWND);
		[DllImport("user32.dll")]
		static extern IntPtr GetForegroundWindow();
		[DllImport("user32.dll")]
		static extern int GetWindowText(IntPtr hWnd, StringBuilder title, int size);

		private void InitializeComponent()
		{
			this.HideButton = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.CoverBox = new System.Windows.Forms.CheckBox();
			this.PickButton = new System.Windows.Forms.Button();
			this.VisListBox = new System.Windows.Forms.ListBox();
			this.ShowButton = new System.Windows.Forms.Button();
			this.SettingsButton = new System.Windows.Forms.Button();
			this.RenameButton = new System.Windows.Forms.Button();
			this.RenameText = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// HideButton
			// 
			this.HideButton.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.HideButton.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.HideButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.HideButton.Location = new System.Drawing.Point(326, 65);
			this.HideButton.Name = "HideButton";
			this.HideButton.Size = new System.Drawing.Size(85, 23);
			this.HideButton.TabIndex = 2;
			this.HideButton.Text = "Hide";
			this.HideButton.Click += new System.EventHandler(this.btnHide_Click);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 7);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(100, 16);
			this.label1.TabIndex = 1;
			this.label1.Text = "Selected Windows:";
			// 
			// CoverBox
			// 
			this.CoverBox.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.CoverBox.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.CoverBox.Location = new System.Drawing.Point(8, 205);
			this.CoverBox.Name = "CoverBox";
			this.CoverBox.Size = new System.Drawing.Size(184, 16);
			this.CoverBox.TabIndex = 5;
			this.CoverBox.Text = "Activate decoy window on hide";
			this.CoverBox.CheckedChanged += new System.EventHandler(this.CoverBox_CheckedChanged);
			// 
			// PickButton
			// 
			this.PickButton.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.PickButton.Location = new System.Drawing.Point(326, 26);
			this.PickButton.Name = "PickButton";
			this.PickButton.Size = new System.Drawing.Size(85, 23);
			this.PickButton.TabIndex = 6;
			this.PickButton.Text = "Pick Windows";
			this.PickButton.Click += new System.EventHandler(this.PickButton_Click);
			// 
			// VisListBox
			// 
			this.VisListBox.Location = new System.Drawing.Point(8, 23);
			this.VisListBox.Name = "VisListBox";
			this.VisListBox.Size = new System.Drawing.Size(311, 147);
			this.VisListBox.TabIndex = 0;
			this.VisListBox.SelectedIndexChanged += new System.EventHandler(this.VisListBox_SelectedIndexChanged);
			// 
			// ShowButton
			// 
			this.ShowButton.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.ShowButton.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.ShowButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.ShowButton.Location = new System.Drawing.Point(326, 104);
			this.ShowButton.Name = "ShowButton";
			this.ShowButton.Size = new System.Drawing.Size(85, 23);
			this.ShowButton.TabIndex = 4;
			this.ShowButton.Text = "Show";
			this.ShowButton.Click += new System.EventHandler(this.btnShow_Click);
			// 
			// SettingsButton
			// 
			this.SettingsButton.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.SettingsButton.Location = new System.Drawing.Point(326, 143);
			this.SettingsButton.Name = "SettingsButton";
			this.SettingsButton.Size = new System.Drawing.Size(85, 23);
			this.SettingsButton.TabIndex = 7;
			this.SettingsButton.Text = "Settings";
			this.SettingsButton.Click += new System.EventHandler(this.SettingsButton_Click);
			// 
			// RenameButton
			// 
			this.RenameButton.Location = new System.Drawing.Point(326, 177);
			this.RenameButton.Name = "RenameButton";
			this.RenameButton.Size = new System.Drawing.Size(85, 21);
			this.RenameButton.TabIndex = 8;
			this.RenameButton.Text = "Rename";
			this.RenameButton.UseVisualStyleBackColor = true;
			this.RenameButton.Click += new System.EventHandler(this.RenameButton_Click);
			// 
			// RenameText
			// 
			this.RenameText.Location = new System.Drawing.Point(9, 177);
			this.RenameText.Name = "RenameText";
			this.RenameText.Size = new System.Drawing.Size(309, 20);
			this.RenameText.TabIndex = 9;
			// 
			// MainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(420, 226);
			this.Controls.Add(this.RenameText);
			this.Controls.Add(this.RenameButton);
			this.Controls.Add(this.SettingsButton);
			this.Controls.Add(this.PickButton);
			this.Controls.Add(this.CoverBox);
			this.Controls.Add(this.ShowButton);
			this.Controls.Add(this.HideButton);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.VisListBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "MainForm";
			this.Opacity = 0.85;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Window Hider";
			this.TopMost = true;
			this.Load += new System.EventHandler(this.MainForm_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
			
		}

		public MainForm()
		{
			InitializeComponent();
		}

		[STAThread]
		static void Main() 
		{
			Application.Run(new MainForm());
		}

		private void MainForm_Load(object sender, System.EventArgs e)
		{
			// Wraps this form's own handle so the hide hot key can toggle the panel itself.
			myself = new Window("Window Hider", this.Handle, "");
			PickWindows();
			// HotKeys stays null until this call, so it must run before the filter is added and
			// the handler is attached.
			DeserializeHotKeys();
			Application.AddMessageFilter(HotKeys);
			HotKeys.HotKeyEvent += new HotKeyFilter.HotKeyHandler(OnHotKey);
		}

		private void btnHide_Click(object sender, System.EventArgs e)
		{
			foreach(Window win in VisListBox.Items)
			{
				win.Visible = false;
			}
		}

		private void btnShow_Click(object sender, System.EventArgs e)
		{
			UnhideAll();
		}

		private void UnhideAll()
		{
			foreach(Window win in VisListBox.Items)
			{
				win.Visible = true;
			}
		}

		/// <summary>
		/// Shows every listed window before clearing the list, so no window stays hidden with
		/// nothing left to restore it. Cancelling the chooser keeps the current list.
		/// </summary>
		private void PickWindows()
		{
			this.TopMost = false;
			Chooser dlg = new Chooser();
			if(dlg.ShowDialog() == DialogResult.OK)
			{
				UnhideAll();
				VisListBox.Items.Clear();
				VisListBox.BeginUpdate();
				foreach(Window win in dlg.SelectedWindows)
				{
					VisListBox.Items.Add(win);
				}
				VisListBox.EndUpdate();
			}
			dlg.Dispose();
			this.TopMost = true;
		}

		private void OnHotKey(object sender, IntPtr WParam)
		{
			// The ids 666, 13 and 135 must match the ids passed to HotKey in DeserializeHotKeys
			// and SettingsButton_Click.
			switch(WParam.ToInt32())
			{
				case 666:	// myself
					myself.Visible = !myself.Visible;
					break;
				case 13:
					ToggleWindows();
					break;
				case 135:
					// Reads up to 256 characters of the foreground window's title and opens a
					// modeless Rename form with that title and handle.
					IntPtr hwnd = GetForegroundWindow();
					StringBuilder sb = new StringBuilder(256);
					GetWindowText(hwnd, sb, 256);
					Rename dlg = new Rename();
					dlg.RenameText.Text = sb.ToString();
					dlg.hwnd = hwnd;
					dlg.Show();
					break;
			}
		}

		/// <summary>
		/// Works on a copy because windows that no longer exist are removed from VisListBox.Items
		/// during the loop. Each live window is flipped. The decoy is activated only if at least
		/// one window became hidden, so a toggle that only shows windows leaves focus alone.
		/// </summary>
		private void ToggleWindows()
		{
			bool cover = false;

			ArrayList temp = new ArrayList(VisListBox.Items);

			foreach(Window win in temp)
			{
				if(IsWindow(win.hWnd))
				{
					win.Visible = !win.Visible;
					if(win.Visible == false)
						cover = true;
				}
				else
					VisListBox.Items.Remove(win);
			}

			if(cover && coverup != null)
				coverup.Activate();
		}

		private void CoverBox_CheckedChanged(object sender, System.EventArgs e)
		{
			this.TopMost = false;
			// Clearing the decoy first means that unchecking the box, or cancelling the chooser,
			// leaves no decoy window.
			coverup = null;
			if(CoverBox.Checked)
			{
				Chooser dlg = new Chooser();
				dlg.MultiSelect = false;
				if(dlg.ShowDialog() == DialogResult.OK && dlg.SelectedWindow != null)
					coverup = dlg.SelectedWindow;
				else
				{
					// Unchecking fires this handler again, but with Checked false it skips
					// the chooser.
					CoverBox.Checked = false;
				}
				dlg.Dispose();
			}
			this.TopMost = true;
		}

		private void SerializeHotKeys()
		{
			Serializer.Serialize(HotKeys, "KeyList.osl");
		}

		private void DeserializeHotKeys()
		{
			// Any failure, such as a missing or unreadable file, falls back to the defaults Alt+Z,
			// Alt+X and Alt+F2.
			try
			{
				HotKeys = (HotKeyFilter)Serializer.Deserialize("KeyList.osl");
				HotKeys.Parent = this;
				HotKeys.RestoreKeys();
			}
			catch
			{
				HotKeys = new HotKeyFilter();
				HotKeys.Parent = this;
				HotKeys.Add(new HotKey(666, KeyCodes.Modifier.MOD_ALT, KeyCodes.VirtualKey.VK_Z));
				HotKeys.Add(new HotKey(13, KeyCodes.Modifier.MOD_ALT, KeyCodes.VirtualKey.VK_X));
				HotKeys.Add(new HotKey(135, KeyCodes.Modifier.MOD_ALT, KeyCodes.VirtualKey.VK_F2));
			}
		}

		protected override void Dispose(bool disposing)
		{
			// Shows every listed window again, so that none is left invisible after the program
			// exits.
			UnhideAll();
			if(disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);		
		}

		private void PickButton_Click(object sender, System.EventArgs e)
		{
			PickWindows();
		}

		private void SettingsButton_Click(object sender, System.EventArgs e)
		{
			TopMost = false;
			Settings dlg = new Settings();
			dlg.Opacity = this.Opacity;
			// Indexes 0, 1 and 2 rely on the add order hide, toggle, rename; all keys share one
			// modifier set.
			dlg.Modifiers = HotKeys.HotKey(0).Modifiers;
			dlg.HideKey = HotKeys.HotKey(0).VirtualKey;
			dlg.ToggleKey = HotKeys.HotKey(1).VirtualKey;
			dlg.RenameKey = HotKeys.HotKey(2).VirtualKey;
			if(dlg.ShowDialog() == DialogResult.OK)
			{
				// The old keys are released before the new ones are added, and the new set is
				// saved so that the next start restores it.
				HotKeys.ReleaseKeys();
				HotKeys.Add(new HotKey(666, dlg.Modifiers, dlg.HideKey));
				HotKeys.Add(new HotKey(13, dlg.Modifiers, dlg.ToggleKey));
				HotKeys.Add(new HotKey(135, dlg.Modifiers, dlg.RenameKey));
				SerializeHotKeys();
				Opacity = dlg.Opacity;
			}
			dlg.Dispose();
			TopMost = true;
		}

		private void RenameButton_Click(object sender, System.EventArgs e)
		{
			if(RenameText.Text.Length > 0 && VisListBox.SelectedItem != null)
			{
				((Window)VisListBox.SelectedItem).Title = RenameText.Text;
				// Assigning the item back to its own index makes the list read its text again and
				// show the new title.
				VisListBox.Items[VisListBox.SelectedIndex] = VisListBox.SelectedItem;
				VisListBox.Refresh();
			}
		}

		private void VisListBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(VisListBox.SelectedItem != null)
			{
				RenameText.Text = ((Window)VisListBox.SelectedItem).Title;
			}
		}
	}
}
