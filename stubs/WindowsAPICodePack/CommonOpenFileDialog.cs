// Stand-in for Microsoft.WindowsAPICodePack.Dialogs (not served by NuGet): the open-file and
// folder dialogs this program calls, done with the framework's own dialogs.
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        Ok,
        Cancel
    }

    /// <summary>
    /// A file type choice: a name and its extensions ("zip", "mot", "*").
    /// </summary>
    public class CommonFileDialogFilter
    {
        public CommonFileDialogFilter()
        {
        }

        /// <summary>
        /// extensionList such as "*.mot" or "*.bin;*.hex".
        /// </summary>
        public CommonFileDialogFilter(string displayName, string extensionList)
        {
            DisplayName = displayName;
            foreach (string ext in extensionList.Split(',', ';'))
            {
                Extensions.Add(ext.Trim().TrimStart('*').TrimStart('.'));
            }
        }

        public string DisplayName { get; set; }

        public List<string> Extensions { get; } = new List<string>();

        internal string Patterns
        {
            get { return string.Join(";", Extensions.Select(ext => "*." + (ext.Length == 0 ? "*" : ext))); }
        }

        public override string ToString()
        {
            return string.Format("{0} ({1})", DisplayName, Patterns);
        }
    }

    /// <summary>
    /// Picks a file (Microsoft.Win32.OpenFileDialog) or, with IsFolderPicker, a folder
    /// (System.Windows.Forms.FolderBrowserDialog); FileName holds the choice.
    /// </summary>
    public class CommonOpenFileDialog
    {
        private readonly string _title;

        public CommonOpenFileDialog(string title)
        {
            _title = title;
        }

        public string DefaultDirectory { get; set; }

        public bool IsFolderPicker { get; set; }

        public List<CommonFileDialogFilter> Filters { get; } = new List<CommonFileDialogFilter>();

        public string FileName { get; private set; }

        public CommonFileDialogResult ShowDialog()
        {
            if (IsFolderPicker)
            {
                using (var dlg = new System.Windows.Forms.FolderBrowserDialog())
                {
                    dlg.Description = _title;
                    dlg.SelectedPath = DefaultDirectory;
                    if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    {
                        return CommonFileDialogResult.Cancel;
                    }
                    FileName = dlg.SelectedPath;
                    return CommonFileDialogResult.Ok;
                }
            }
            var fileDlg = new Microsoft.Win32.OpenFileDialog();
            fileDlg.Title = _title;
            fileDlg.InitialDirectory = DefaultDirectory;
            fileDlg.Filter = string.Join("|", Filters.Select(f => f + "|" + f.Patterns));
            if (fileDlg.ShowDialog() != true)
            {
                return CommonFileDialogResult.Cancel;
            }
            FileName = fileDlg.FileName;
            return CommonFileDialogResult.Ok;
        }
    }
}
