/*
 * Wraps the handle of another program's top-level window. Title keeps a cached copy that ToString
 * shows in list boxes, while Visible reads and sets the live state through user32.
 */
using System;
using System.Runtime.InteropServices;

namespace WindowHider
{
	/// <summary>
	/// A top-level window of another program, shown in the list boxes by its title.
	/// </summary>
	public class Window
	{
		private const int SW_HIDE = 0;
		private const int SW_SHOW = 5;
		public IntPtr hWnd;
		private string title;

		[DllImport("user32.dll")]
		static extern bool IsWindowVisible(IntPtr hWnd);
		[DllImport("user32.dll")]
		static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
		[DllImport("user32.dll")]
		static extern bool SetWindowText(IntPtr hWnd, string title);
		[DllImport("user32.dll")]
		static extern bool SetForegroundWindow(IntPtr hWnd);

		public Window(string title, IntPtr hWnd, string className)
		{
			this.title = title;
			this.hWnd = hWnd;
		}

		public string Title
		{
			get
			{
				return title;
			}
			set
			{
				// Only this setter changes the cached title, so a rename made by the window's own
				// program does not show here.
				title = value;
				SetWindowText(hWnd, value);
			}
		}

		public bool Visible
		{
			get
			{
				return IsWindowVisible(hWnd);
			}
			set
			{
				// SW_SHOW (5) shows the window at its current size and position; SW_HIDE (0) hides
				// it.
				ShowWindow(hWnd, value ? SW_SHOW : SW_HIDE);
			}
		}

		public void Activate()
		{
			SetForegroundWindow(hWnd);
		}

		public override string ToString()
		{
			return Title;
		}
	}
}
