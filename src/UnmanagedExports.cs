using System;
using System.Runtime.InteropServices;

namespace NppPluginNET
{
    /// <summary>
    /// The functions Notepad++ calls in a plug-in. On Windows a build step exports them from the
    /// DLL under these names.
    /// </summary>
    public static class UnmanagedExports
    {
        #region " Data "
        private static IntPtr m_name = IntPtr.Zero;
        #endregion

        #region " Methods "
        public static bool isUnicode()
        {
            return true;
        }

        public static void setInfo(NppData notepadPlusData)
        {
            PluginBase.m_nppData = notepadPlusData;
            Main.CommandMenuInit();
        }

        public static IntPtr getFuncsArray(ref int nbF)
        {
            nbF = PluginBase.m_funcItems.Count;
            return PluginBase.m_funcItems.NativePointer;
        }

        public static IntPtr messageProc(uint Message, IntPtr wParam, IntPtr lParam)
        {
            return new IntPtr(1);
        }

        public static IntPtr getName()
        {
            if (m_name == IntPtr.Zero)
                m_name = Marshal.StringToHGlobalUni(Main.PluginName);

            return m_name;
        }

        public static void beNotified(IntPtr notifyCode)
        {
            Main.OnNotification((ScNotificationHeader)Marshal.PtrToStructure(notifyCode, typeof(ScNotificationHeader)));
        }
        #endregion
    }
}
