using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace NppPluginNET
{
    /// <summary>
    /// The window handles Notepad++ hands the plug-in in setInfo.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct NppData
    {
        public IntPtr _nppHandle;
        public IntPtr _scintillaMainHandle;
        public IntPtr _scintillaSecondHandle;
    }

    /// <summary>
    /// One Plugins menu command as Notepad++ reads it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct FuncItem
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string _itemName;
        public IntPtr _pFunc;
        public int _cmdID;
        [MarshalAs(UnmanagedType.I1)]
        public bool _init2Check;
        public IntPtr _pShKey;
    }

    /// <summary>
    /// Keeps the commands, their delegates and their shortcut keys, and lays them out in native
    /// memory for getFuncsArray: the FuncItem array, then each item's ShortcutKey.
    /// </summary>
    public class FuncItems
    {
        #region " Data "
        private List<FuncItem> m_items = new List<FuncItem>();
        private List<ShortcutKey> m_keys = new List<ShortcutKey>();
        private List<Action> m_actions = new List<Action>();
        private IntPtr m_native = IntPtr.Zero;
        #endregion

        #region " Properties "
        public int Count
        {
            get
            {
                return m_items.Count;
            }
        }

        /// <summary>
        /// Built once, on the first call, and kept for as long as the plug-in is loaded.
        /// </summary>
        public IntPtr NativePointer
        {
            get
            {
                if (m_native == IntPtr.Zero)
                {
                    int isize = Marshal.SizeOf(typeof(FuncItem));
                    int ksize = Marshal.SizeOf(typeof(ShortcutKey));
                    m_native = Marshal.AllocHGlobal(m_items.Count * (isize + ksize));

                    for (int i = 0; i < m_items.Count; ++i)
                    {
                        var key = new IntPtr(m_native.ToInt64() + m_items.Count * isize + i * ksize);
                        Marshal.StructureToPtr(m_keys[i], key, false);

                        FuncItem item = m_items[i];
                        item._pShKey = key;
                        Marshal.StructureToPtr(item, new IntPtr(m_native.ToInt64() + i * isize), false);
                    }
                }

                return m_native;
            }
        }
        #endregion

        #region " Methods "
        public void Add(FuncItem item, Action action, ShortcutKey key)
        {
            m_actions.Add(action);
            item._pFunc = Marshal.GetFunctionPointerForDelegate(action);
            m_items.Add(item);
            m_keys.Add(key);
        }
        #endregion
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }

    /// <summary>
    /// A dockable panel, registered with NPPM_DMMREGASDCKDLG.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct NppTbData
    {
        public IntPtr hClient;
        public string pszName;
        public int dlgID;
        public NppTbMsg uMask;
        public IntPtr hIconTab;
        public string pszAddInfo;
        public RECT rcFloat;
        public int iPrevCont;
        public string pszModuleName;
    }

    /// <summary>
    /// The header every notification starts with; for NPPN_BUFFERACTIVATED idFrom is the buffer
    /// id.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ScNotificationHeader
    {
        public IntPtr hwndFrom;
        public IntPtr idFrom;
        public uint code;
    }
}
