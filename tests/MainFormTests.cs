/*
 * Drives MainForm through its private fields and handlers by reflection, against real forms shown
 * as target windows. xUnit builds a fresh instance per test, so each test gets its own MainForm
 * and "Target" form. The saved key file is deleted first so the default keys apply, and Dispose
 * closes every open form. Modal dialogs are answered by timers set up before the call that opens
 * them, since that call blocks until the dialog closes.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Xunit;

namespace WindowHider.Tests
{
	// Runs on an X display (xvfb-run) and acts on test forms shown there.
	public class MainFormTests : IDisposable
	{
		private MainForm form = new MainForm();
		/// <summary>
		/// Shown is static because a field initializer cannot call instance members.
		/// </summary>
		private Form target = Shown("Target");
		private HotKeyFilter HotKeys { get { return Field<HotKeyFilter>("HotKeys"); } }
		private ListBox List { get { return Field<ListBox>("VisListBox"); } }
		private Window Listed { get { return (Window)List.Items[0]; } }

		[DllImport("user32.dll")]
		static extern IntPtr GetForegroundWindow();

		public MainFormTests()
		{
			File.Delete("KeyList.osl");
		}

		public void Dispose()
		{
			form.Dispose();
			foreach(Form f in Application.OpenForms.Cast<Form>().ToArray())
				f.Dispose();
		}

		private static Form Shown(string title)
		{
			Form f = new Form();
			f.Text = title;
			f.Show();
			// DoEvents lets the new window be created and shown before it is looked up.
			Application.DoEvents();
			return f;
		}

		private T Field<T>(string name)
		{
			return (T)typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
		}

		private void Click(string handler)
		{
			// The two nulls fill the handler's sender and EventArgs.
			Call(form, handler, null, null);
		}

		private static void Call(object obj, string name, params object[] args)
		{
			obj.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(obj, args);
		}

		// Answers the next dialog of type T once its modal loop runs.
		private static void OnDialog<T>(Action<T> answer) where T : Form
		{
			Timer timer = new Timer();
			timer.Tick += (s, e) =>
			{
				// Ticks run inside the dialog's modal loop, and the timer is disposed before
				// answering so the answer runs once.
				T dlg = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
				if(dlg != null)
				{
					timer.Dispose();
					answer(dlg);
				}
			};
			timer.Start();
		}

		// Selects the listed windows that have these titles and presses OK; with no titles, Cancel.
		private static void Choose(params string[] titles)
		{
			OnDialog<Chooser>(dlg =>
			{
				ListBox box = dlg.Controls.OfType<ListBox>().Single();
				for(int i = 0; i < box.Items.Count; i++)
					box.SetSelected(i, titles.Contains(box.Items[i].ToString()));
				// Setting DialogResult on a modal form closes it and ends ShowDialog.
				dlg.DialogResult = titles.Length > 0 ? DialogResult.OK : DialogResult.Cancel;
			});
		}

		private void Start(params string[] titles)
		{
			// The answer is queued first, as showing the form leads to the chooser.
			Choose(titles);
			form.Show();
		}

		private void HotKey(int id, int msg = 0x0312)
		{
			Message m = Message.Create(form.Handle, msg, (IntPtr)id, IntPtr.Zero);
			// PreFilterMessage must claim WM_HOTKEY (0x0312) and pass any other message on.
			Assert.Equal(msg == 0x0312, HotKeys.PreFilterMessage(ref m));
		}

		private static string[] Titles()
		{
			// A new Chooser reads titles from the live windows, so this sees renames that reached
			// them.
			return new Chooser().Controls.OfType<ListBox>().Single().Items.Cast<object>().Select(w => w.ToString()).ToArray();
		}

		[Fact]
		public void StartAndPickButtonListTheChosenWindows()
		{
			Shown("Other");
			Start("Target");
			Assert.Equal("Target", Listed.Title);
			// HotKey(1) is the second registered key by position, not the key with id 1.
			Assert.Equal(KeyCodes.VirtualKey.VK_X, HotKeys.HotKey(1).VirtualKey);

			Choose();
			Click("PickButton_Click");
			Assert.Equal("Target", Listed.Title);

			// A new pick shows the windows of the old list again.
			Click("btnHide_Click");
			Choose("Other");
			Click("PickButton_Click");
			Assert.Equal("Other", Listed.Title);
			Assert.True(new Window("", target.Handle, "").Visible);
		}

		[Fact]
		public void ButtonsAndCloseHideAndShowTheListedWindows()
		{
			Start("Target");
			Window win = Listed;
			Click("btnHide_Click");
			Assert.False(win.Visible);
			Click("btnShow_Click");
			Assert.True(win.Visible);
			Click("btnHide_Click");
			// Disposing the form shows the hidden windows again.
			form.Dispose();
			Assert.True(win.Visible);
		}

		[Fact]
		public void ToggleHotKeyActivatesTheDecoyAndDropsClosedWindows()
		{
			Shown("Decoy");
			Start("Target");
			CheckBox box = Field<CheckBox>("CoverBox");
			Choose();
			box.Checked = true;
			// With the chooser cancelled, the box unchecks itself and no decoy is kept.
			Assert.False(box.Checked);
			Assert.Null(Field<Window>("coverup"));
			Choose("Decoy");
			box.Checked = true;

			HotKey(13);
			Assert.False(Listed.Visible);
			// The decoy, not the hidden target, must now be the foreground window.
			Assert.Equal(Field<Window>("coverup").hWnd, GetForegroundWindow());
			HotKey(13);
			Assert.True(Listed.Visible);
			box.Checked = false;
			Assert.Null(Field<Window>("coverup"));
			// 0x0100 is not a hotkey message, so nothing toggles.
			HotKey(13, 0x0100);
			Assert.True(Listed.Visible);

			target.Dispose();
			// DoEvents lets the disposed window go away before the next toggle drops it from the
			// list.
			Application.DoEvents();
			HotKey(13);
			Assert.Empty(List.Items);
		}

		[Fact]
		public void HideMyselfHotKeyHidesAndShowsWindowHider()
		{
			Start();
			HotKey(666);
			Assert.False(Field<Window>("myself").Visible);
			HotKey(666);
			Assert.True(Field<Window>("myself").Visible);
		}

		[Fact]
		public void RenameHotKeyRenamesTheForegroundWindow()
		{
			Start();
			new Window("", target.Handle, "").Activate();
			HotKey(135);
			// The rename dialog is modeless: it is already open when HotKey returns.
			Rename dlg = Application.OpenForms.OfType<Rename>().Single();
			Assert.Equal("Target", dlg.RenameText.Text);

			dlg.RenameText.Text = "";
			Call(dlg, "RenameText_KeyDown", null, new KeyEventArgs(Keys.Return));
			// An empty name keeps the dialog open.
			Assert.True(dlg.Visible);
			dlg.RenameText.Text = "Renamed";
			Call(dlg, "RenameText_KeyDown", null, new KeyEventArgs(Keys.Return));
			Assert.Contains("Renamed", Titles());
		}

		[Fact]
		public void RenameButtonRetitlesTheSelectedWindow()
		{
			Start("Target");
			TextBox text = Field<TextBox>("RenameText");
			List.SelectedIndex = 0;
			Assert.Equal("Target", text.Text);
			text.Text = "";
			Click("RenameButton_Click");
			// An empty name leaves the real title as it was.
			Assert.Contains("Target", Titles());
			text.Text = "New title";
			Click("RenameButton_Click");
			Assert.Contains("New title", Titles());
			Assert.Equal("New title", List.Items[0].ToString());
		}

		[Fact]
		public void SettingsReregisterAndSaveTheKeysForTheNextStart()
		{
			Start();
			OnDialog<Settings>(dlg => dlg.DialogResult = DialogResult.Cancel);
			Click("SettingsButton_Click");
			// Cancel saves no key file.
			Assert.False(File.Exists("KeyList.osl"));

			OnDialog<Settings>(dlg =>
			{
				TrackBar bar = dlg.Controls.OfType<TrackBar>().Single();
				Assert.Equal(85, bar.Value);
				Assert.Equal(KeyCodes.Modifier.MOD_ALT, dlg.Modifiers);
				Assert.Equal(KeyCodes.VirtualKey.VK_Z, dlg.HideKey);
				bar.Value = 50;
				// Setting Value from code raises no Scroll, so the handler is called by hand.
				Call(dlg, "OpacityBar_Scroll", null, null);
				dlg.Modifiers = KeyCodes.Modifier.MOD_CONTROL | KeyCodes.Modifier.MOD_SHIFT;
				dlg.ToggleKey = KeyCodes.VirtualKey.VK_T;
				dlg.DialogResult = DialogResult.OK;
			});
			Click("SettingsButton_Click");
			Assert.Equal(0.5, form.Opacity);

			form.Dispose();
			form = new MainForm();
			Start();
			// The new form starts from the file saved on OK.
			Assert.Equal(KeyCodes.VirtualKey.VK_T, HotKeys.HotKey(1).VirtualKey);
			Assert.Equal(KeyCodes.VirtualKey.VK_F2, HotKeys.HotKey(2).VirtualKey);
			Assert.Equal(KeyCodes.Modifier.MOD_CONTROL | KeyCodes.Modifier.MOD_SHIFT, HotKeys.HotKey(2).Modifiers);

			// A corrupt file gives the default keys.
			File.WriteAllText("KeyList.osl", "not a key list");
			form.Dispose();
			form = new MainForm();
			Start();
			Assert.Equal(KeyCodes.VirtualKey.VK_Z, HotKeys.HotKey(0).VirtualKey);
			Assert.Equal(KeyCodes.Modifier.MOD_ALT, HotKeys.HotKey(2).Modifiers);
		}
	}
}
