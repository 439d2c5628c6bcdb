using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;

namespace NppPluginNET
{
    /// <summary>
    /// The plug-in's calls into Windows: messages to Notepad++ and Scintilla, the shell's
    /// properties sheet and the shell's file and folder icons.
    /// </summary>
    public static class Win32
    {
        #region " Enums "
        public enum IconSize
        {
            Large,
            Small
        }

        public enum FolderType
        {
            Open,
            Closed
        }
        #endregion

        #region " Data "
        /// <summary>
        /// The WM_VSCROLL wParam sent near the bottom edge of the tree, which scrolls the view down
        /// one line (SB_LINEUP is zero).
        /// </summary>
        public static readonly IntPtr SB_LINEDOWN = new IntPtr(1);

        public const int MAX_PATH = 260;
        public const int SW_SHOW = 5;
        public const uint SEE_MASK_INVOKEIDLIST = 0x0C;

        private const uint SHGFI_ICON = 0x100;
        private const uint SHGFI_LARGEICON = 0x0;
        private const uint SHGFI_SMALLICON = 0x1;
        private const uint SHGFI_OPENICON = 0x2;
        private const uint SHGFI_USEFILEATTRIBUTES = 0x10;
        private const uint SHGFI_LINKOVERLAY = 0x8000;

        private const uint FILE_ATTRIBUTE_DIRECTORY = 0x10;
        private const uint FILE_ATTRIBUTE_NORMAL = 0x80;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct SHELLEXECUTEINFO
        {
            public int cbSize;
            public uint fMask;
            public IntPtr hwnd;
            public string lpVerb;
            public string lpFile;
            public string lpParameters;
            public string lpDirectory;
            public int nShow;
            public IntPtr hInstApp;
            public IntPtr lpIDList;
            public string lpClass;
            public IntPtr hkeyClass;
            public uint dwHotKey;
            public IntPtr hIcon;
            public IntPtr hProcess;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_PATH)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }
        #endregion

        #region " Methods "
        [DllImport("user32", EntryPoint = "SendMessageW")]
        public static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32", EntryPoint = "SendMessageW")]
        public static extern IntPtr SendMessage(IntPtr hWnd, NppMsg Msg, int wParam, IntPtr lParam);

        [DllImport("user32", EntryPoint = "SendMessageW")]
        public static extern IntPtr SendMessage(IntPtr hWnd, NppMsg Msg, int wParam, out int lParam);

        [DllImport("user32", EntryPoint = "SendMessageW", CharSet = CharSet.Unicode)]
        public static extern IntPtr SendMessage(IntPtr hWnd, NppMsg Msg, int wParam, string lParam);

        [DllImport("user32", EntryPoint = "SendMessageW", CharSet = CharSet.Unicode)]
        public static extern IntPtr SendMessage(IntPtr hWnd, NppMsg Msg, IntPtr wParam, StringBuilder lParam);

        [DllImport("user32", EntryPoint = "SendMessageW")]
        public static extern IntPtr SendMessage(IntPtr hWnd, NppMsg Msg, int wParam, NppMenuCmd lParam);

        [DllImport("user32", EntryPoint = "SendMessageW")]
        public static extern IntPtr SendMessage(IntPtr hWnd, SciMsg Msg, int wParam, int lParam);

        [DllImport("user32")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        [DllImport("shell32", EntryPoint = "ShellExecuteExW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool ShellExecuteEx(ref SHELLEXECUTEINFO lpExecInfo);

        [DllImport("shell32", EntryPoint = "SHGetFileInfoW", CharSet = CharSet.Unicode)]
        private static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

        /// <summary>
        /// The shell's icon for files of that name; the file need not exist.
        /// </summary>
        public static Icon GetFileIcon(string name, IconSize size, bool linkOverlay)
        {
            uint flags = (linkOverlay ? SHGFI_LINKOVERLAY : 0);
            return _GetIcon(name, FILE_ATTRIBUTE_NORMAL, flags, size);
        }

        public static Icon GetFolderIcon(IconSize size, FolderType folderType)
        {
            uint flags = (folderType == FolderType.Open ? SHGFI_OPENICON : 0);
            return _GetIcon("folder", FILE_ATTRIBUTE_DIRECTORY, flags, size);
        }
        #endregion

        #region " Private "
        /// <summary>
        /// Returns a managed copy, so the shell's icon handle is released at once.
        /// </summary>
        private static Icon _GetIcon(string path, uint attributes, uint flags, IconSize size)
        {
            var shfi = new SHFILEINFO();
            flags |= SHGFI_ICON | SHGFI_USEFILEATTRIBUTES | (size == IconSize.Small ? SHGFI_SMALLICON : SHGFI_LARGEICON);

            SHGetFileInfo(path, attributes, ref shfi, (uint)Marshal.SizeOf(shfi), flags);

            var icon = (Icon)Icon.FromHandle(shfi.hIcon).Clone();
            DestroyIcon(shfi.hIcon);
            return icon;
        }
        #endregion
    }
}
