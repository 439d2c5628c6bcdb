using System;
using System.Windows.Forms;

using NppPluginNET.Properties;

namespace NppPluginNET
{
	/// <summary>
	/// Shortcut key definition for a plugin command
	/// </summary>
	public struct ShortcutKey
	{
		/// <summary>
		/// ctor
		/// </summary>
		public ShortcutKey(bool isCtrl, bool isAlt, bool isShift, Keys key)
		{
			// Each modifier is stored as 1 or 0.
			this._isCtrl = Convert.ToByte(isCtrl);
			this._isAlt = Convert.ToByte(isAlt);
			this._isShift = Convert.ToByte(isShift);
			// Keys values above 255, such as ones carrying modifier flags, throw
			// OverflowException.
			this._key = Convert.ToByte(key);
		}

		/// <summary>
		/// IsCtrl modifier
		/// </summary>
		public byte _isCtrl;

		/// <summary>
		/// IsAlt modifier
		/// </summary>
		public byte _isAlt;

		/// <summary>
		/// IsShift modifier
		/// </summary>
		public byte _isShift;

		/// <summary>
		/// key
		/// </summary>
		public byte _key;
	}
}
