// Stand-in for the host application's message box and windows: the shell's queued answer stands in for the user's click.
namespace Melmedex.UI.Toolkit
{
    using System;
    using System.Collections.Generic;

    public enum DialogResult
    {
        None,
        OK,
        Ok = OK,
        Cancel,
        Yes,
        No,
        All,
    }

    public enum MessageBoxType
    {
        Info,
        Warning,
        Error,
    }

    public enum MessageBoxButtons
    {
        OK,
        OKCancel,
        YesNo,
        YesNoAll,
    }

    public class Window
    {
    }

    public class Image
    {
        public Image(string name)
        {
            this.Name = name;
        }

        public string Name { get; }
    }

    /// <summary>The user's answers to the dialogs to come, in order, and what the dialogs showed.</summary>
    public static class DialogAnswers
    {
        public static Queue<string> Pending { get; } = new Queue<string>();

        public static event Action<string> Shown;

        /// <summary>The next queued answer; null when none is queued.</summary>
        public static string Next(string shown)
        {
            Shown?.Invoke(shown);
            return Pending.Count > 0 ? Pending.Dequeue() : null;
        }

        public static DialogResult NextResult(string shown, DialogResult whenNone)
        {
            string answer = Next(shown);
            return answer != null && Enum.TryParse(answer, true, out DialogResult result) ? result : whenNone;
        }
    }

    public static class MessageBox
    {
        /// <summary>Shows the message; with no answer queued the user cancels (No, or OK where that is the only button).</summary>
        public static DialogResult Show(Window owner, string text, string caption, MessageBoxType type, MessageBoxButtons buttons)
        {
            DialogResult none = buttons == MessageBoxButtons.OK ? DialogResult.OK : buttons == MessageBoxButtons.OKCancel ? DialogResult.Cancel : DialogResult.No;
            return DialogAnswers.NextResult(type + ": " + caption + ": " + text, none);
        }
    }
}

namespace Melmedex.UI.Toolkit
{
    using System;

    public static class FileDialog
    {
        /// <summary>The queued answer is the chosen file; none queued, or "cancel", is Cancel.</summary>
        public static DialogResult ShowOpenDialog(Window owner, out string fileName, string title)
        {
            return Choose("Open: " + title, out fileName);
        }

        public static DialogResult ShowOpenDialog(string initialFileOrDirectory, out string fileName)
        {
            return Choose("Open: a file in " + initialFileOrDirectory, out fileName);
        }

        internal static DialogResult Choose(string shown, out string path)
        {
            path = DialogAnswers.Next(shown);
            if (string.IsNullOrEmpty(path) || path.Equals("cancel", StringComparison.OrdinalIgnoreCase))
            {
                path = null;
                return DialogResult.Cancel;
            }
            return DialogResult.OK;
        }
    }

    public static class FolderBrowserDialog
    {
        /// <summary>The queued answer is the chosen folder; none queued, or "cancel", is Cancel.</summary>
        public static DialogResult ShowFolderBrowserDialog(Window owner, string initialFolder, out string selectedFolder)
        {
            return FileDialog.Choose("Choose a folder (from " + initialFolder + ")", out selectedFolder);
        }
    }
}
