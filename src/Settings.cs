/*
 * Dialog for the form opacity, one set of hotkey modifiers and three key choices. Callers set
 * Opacity and the key properties before showing it and read them back after OK. Dragging the bar
 * sets this dialog's own Opacity at once, and that is the value read back.
 */
using System;
using System.Windows.Forms;

namespace WindowHider
{
	public class Settings : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label OpacityLabel;
		private System.Windows.Forms.TrackBar OpacityBar;
		private System.Windows.Forms.CheckBox AltBox;
		private System.Windows.Forms.CheckBox CtrlBox;
		private System.Windows.Forms.CheckBox ShiftBox;
		private System.Windows.Forms.CheckBox WinBox;
		private System.Windows.Forms.Label HideLabel;
		private System.Windows.Forms.ComboBox HideBox;
		private System.Windows.Forms.Label ToggleLabel;
		private System.Windows.Forms.ComboBox ToggleBox;
		private System.Windows.Forms.Label RenameLabel;
		private System.Windows.Forms.ComboBox RenameBox;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		private void InitializeComponent()
		{
			this.OpacityLabel = new System.Windows.Forms.Label();
			this.OpacityBar = new System.Windows.Forms.TrackBar();
			this.AltBox = new System.Windows.Forms.CheckBox();
			this.CtrlBox = new System.Windows.Forms.CheckBox();
			this.ShiftBox = new System.Windows.Forms.CheckBox();
			this.WinBox = new System.Windows.Forms.CheckBox();
			this.HideLabel = new System.Windows.Forms.Label();
			this.HideBox = new System.Windows.Forms.ComboBox();
			this.ToggleLabel = new System.Windows.Forms.Label();
			this.ToggleBox = new System.Windows.Forms.ComboBox();
			this.RenameLabel = new System.Windows.Forms.Label();
			this.RenameBox = new System.Windows.Forms.ComboBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.OpacityLabel.Location = new System.Drawing.Point(8, 14);
			this.OpacityLabel.Size = new System.Drawing.Size(60, 16);
			this.OpacityLabel.Text = "Opacity:";
			this.OpacityBar.Location = new System.Drawing.Point(70, 8);
			this.OpacityBar.Maximum = 100;
			this.OpacityBar.Minimum = 10;
			this.OpacityBar.Size = new System.Drawing.Size(210, 45);
			this.OpacityBar.TickFrequency = 10;
			this.AltBox.Location = new System.Drawing.Point(8, 56);
			this.AltBox.Size = new System.Drawing.Size(64, 20);
			this.AltBox.Text = "Alt";
			this.CtrlBox.Location = new System.Drawing.Point(78, 56);
			this.CtrlBox.Size = new System.Drawing.Size(64, 20);
			this.CtrlBox.Text = "Ctrl";
			this.ShiftBox.Location = new System.Drawing.Point(148, 56);
			this.ShiftBox.Size = new System.Drawing.Size(64, 20);
			this.ShiftBox.Text = "Shift";
			this.WinBox.Location = new System.Drawing.Point(218, 56);
			this.WinBox.Size = new System.Drawing.Size(64, 20);
			this.WinBox.Text = "Win";
			this.HideLabel.Location = new System.Drawing.Point(8, 86);
			this.HideLabel.Size = new System.Drawing.Size(100, 16);
			this.HideLabel.Text = "Hide myself:";
			this.HideBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.HideBox.Location = new System.Drawing.Point(110, 83);
			this.HideBox.Size = new System.Drawing.Size(170, 21);
			this.ToggleLabel.Location = new System.Drawing.Point(8, 113);
			this.ToggleLabel.Size = new System.Drawing.Size(100, 16);
			this.ToggleLabel.Text = "Toggle windows:";
			this.ToggleBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ToggleBox.Location = new System.Drawing.Point(110, 110);
			this.ToggleBox.Size = new System.Drawing.Size(170, 21);
			this.RenameLabel.Location = new System.Drawing.Point(8, 140);
			this.RenameLabel.Size = new System.Drawing.Size(100, 16);
			this.RenameLabel.Text = "Rename window:";
			this.RenameBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.RenameBox.Location = new System.Drawing.Point(110, 137);
			this.RenameBox.Size = new System.Drawing.Size(170, 21);
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(114, 170);
			this.btnOK.Size = new System.Drawing.Size(80, 23);
			this.btnOK.Text = "OK";
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(200, 170);
			this.btnCancel.Size = new System.Drawing.Size(80, 23);
			this.btnCancel.Text = "Cancel";
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(288, 201);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.RenameBox);
			this.Controls.Add(this.RenameLabel);
			this.Controls.Add(this.ToggleBox);
			this.Controls.Add(this.ToggleLabel);
			this.Controls.Add(this.HideBox);
			this.Controls.Add(this.HideLabel);
			this.Controls.Add(this.WinBox);
			this.Controls.Add(this.ShiftBox);
			this.Controls.Add(this.CtrlBox);
			this.Controls.Add(this.AltBox);
			this.Controls.Add(this.OpacityBar);
			this.Controls.Add(this.OpacityLabel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "Settings";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Settings";
			this.Load += new System.EventHandler(this.Settings_Load);
			this.ResumeLayout(false);
		}

		public Settings()
		{
			InitializeComponent();
			// Each combo box gets every VirtualKey value in enum order, so any value the key
			// setters receive is in the list.
			foreach(KeyCodes.VirtualKey key in Enum.GetValues(typeof(KeyCodes.VirtualKey)))
			{
				HideBox.Items.Add(key);
				ToggleBox.Items.Add(key);
				RenameBox.Items.Add(key);
			}
		}

		/// <summary>
		/// Rounding guards against products like 0.57 * 100 = 56.99999999999999, which a plain cast
		/// would cut to 56. Opacity must lie between 0.1 and 1, as TrackBar.Value throws outside
		/// the bar's 10 to 100 range.
		/// </summary>
		private void Settings_Load(object sender, System.EventArgs e)
		{
			// The caller passes the opacity through Opacity. Scroll is attached only now, as Mono's
			// TrackBar raises it on creating its handle, which would overwrite that opacity.
			OpacityBar.Value = (int)Math.Round(Opacity * 100);
			OpacityBar.Scroll += new System.EventHandler(this.OpacityBar_Scroll);
		}

		private void OpacityBar_Scroll(object sender, System.EventArgs e)
		{
			Opacity = OpacityBar.Value / 100.0;
		}

		public KeyCodes.Modifier Modifiers
		{
			get
			{
				// One flag is ORed in per checked box; with Alt and Shift checked this gives 0x1 |
				// 0x4 = 5.
				return (AltBox.Checked ? KeyCodes.Modifier.MOD_ALT : 0)
					| (CtrlBox.Checked ? KeyCodes.Modifier.MOD_CONTROL : 0)
					| (ShiftBox.Checked ? KeyCodes.Modifier.MOD_SHIFT : 0)
					| (WinBox.Checked ? KeyCodes.Modifier.MOD_WIN : 0);
			}
			set
			{
				// Each box follows its own bit, so a value of 6 checks Ctrl and Shift and clears
				// Alt and Win.
				AltBox.Checked = (value & KeyCodes.Modifier.MOD_ALT) != 0;
				CtrlBox.Checked = (value & KeyCodes.Modifier.MOD_CONTROL) != 0;
				ShiftBox.Checked = (value & KeyCodes.Modifier.MOD_SHIFT) != 0;
				WinBox.Checked = (value & KeyCodes.Modifier.MOD_WIN) != 0;
			}
		}

		public KeyCodes.VirtualKey HideKey
		{
			get
			{
				// Needs a selected item, as unboxing a null SelectedItem throws.
				return (KeyCodes.VirtualKey)HideBox.SelectedItem;
			}
			set
			{
				HideBox.SelectedItem = value;
			}
		}

		public KeyCodes.VirtualKey ToggleKey
		{
			get
			{
				return (KeyCodes.VirtualKey)ToggleBox.SelectedItem;
			}
			set
			{
				ToggleBox.SelectedItem = value;
			}
		}

		public KeyCodes.VirtualKey RenameKey
		{
			get
			{
				return (KeyCodes.VirtualKey)RenameBox.SelectedItem;
			}
			set
			{
				RenameBox.SelectedItem = value;
			}
		}
	}
}
