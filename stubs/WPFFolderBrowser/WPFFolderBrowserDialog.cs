// Stand-in for the WPFFolderBrowser library, which no package registry here serves. It shows
// Windows Forms' FolderBrowserDialog, owned by the WPF window that asks for the folder.
using System;
using System.Windows;
using System.Windows.Interop;
using Forms = System.Windows.Forms;

namespace WPFFolderBrowser
{
    public class WPFFolderBrowserDialog
    {
        private readonly string _title;

        public WPFFolderBrowserDialog(string title)
        {
            _title = title;
        }

        /// <summary>
        /// The folder dialog only lists folders, and a shortcut chosen in it resolves to its
        /// target either way.
        /// </summary>
        public bool DereferenceLinks { get; set; }

        public string FileName { get; private set; }

        public bool? ShowDialog(Window owner)
        {
            using (var dialog = new Forms.FolderBrowserDialog { Description = _title })
            {
                var ownerHandle = owner == null ? null : new OwnerHandle(new WindowInteropHelper(owner).Handle);
                if (dialog.ShowDialog(ownerHandle) != Forms.DialogResult.OK)
                    return false;

                FileName = dialog.SelectedPath;
                return true;
            }
        }

        private class OwnerHandle : Forms.IWin32Window
        {
            public OwnerHandle(IntPtr handle)
            {
                Handle = handle;
            }

            public IntPtr Handle { get; }
        }
    }
}
