using System;
using System.Collections;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace WindowHider
{
	/// <summary>
	/// Registers global hotkeys on Parent's handle and raises HotKeyEvent when one is pressed.
	/// </summary>
	[Serializable]
	public class HotKeyFilter : IMessageFilter
	{
		private const int WM_HOTKEY = 0x0312;
		private ArrayList keys = new ArrayList();
		[NonSerialized]
		public Form Parent;

		public delegate void HotKeyHandler(object sender, IntPtr WParam);
		[field: NonSerialized]
		public event HotKeyHandler HotKeyEvent;

		[DllImport("user32.dll")]
		static extern bool RegisterHotKey(IntPtr hWnd, int id, KeyCodes.Modifier modifiers, KeyCodes.VirtualKey vk);
		[DllImport("user32.dll")]
		static extern bool UnregisterHotKey(IntPtr hWnd, int id);

		public void Add(HotKey key)
		{
			keys.Add(key);
			RegisterHotKey(Parent.Handle, key.Id, key.Modifiers, key.VirtualKey);
		}

		public HotKey HotKey(int index)
		{
			return (HotKey)keys[index];
		}

		public void ReleaseKeys()
		{
			foreach(HotKey key in keys)
			{
				UnregisterHotKey(Parent.Handle, key.Id);
			}
			keys.Clear();
		}

		// Keys read back by the Serializer are kept but not registered until this is called.
		public void RestoreKeys()
		{
			foreach(HotKey key in keys)
			{
				RegisterHotKey(Parent.Handle, key.Id, key.Modifiers, key.VirtualKey);
			}
		}

		public bool PreFilterMessage(ref Message m)
		{
			if(m.Msg != WM_HOTKEY)
				return false;
			if(HotKeyEvent != null)
				HotKeyEvent(this, m.WParam);
			return true;
		}
	}
}
