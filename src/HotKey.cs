/*
 * Serializable record of one global hotkey: its id, modifier flags and key, in the form
 * RegisterHotKey takes.
 */
using System;

namespace WindowHider
{
	[Serializable]
	public class HotKey
	{
		public int Id;
		public KeyCodes.Modifier Modifiers;
		public KeyCodes.VirtualKey VirtualKey;

		public HotKey(int id, KeyCodes.Modifier modifiers, KeyCodes.VirtualKey virtualKey)
		{
			Id = id;
			Modifiers = modifiers;
			VirtualKey = virtualKey;
		}
	}
}
