// Stand-in for the host application's message dialog: the shell's queued answer stands in for the user's click.
namespace Melmedex.UI.Dialogs
{
    using Melmedex.Core.Messaging;
    using Melmedex.UI.Toolkit;

    public enum MessageDialogButtons
    {
        Ok,
        OkCancel,
        YesNo,
    }

    public class MessageDialog
    {
        private readonly MessageType type;

        private readonly string caption;

        private readonly string text;

        private readonly MessageDialogButtons buttons;

        public MessageDialog(MessageType type, string caption, string text, MessageDialogButtons buttons)
        {
            this.type = type;
            this.caption = caption;
            this.text = text;
            this.buttons = buttons;
        }

        /// <summary>The queued answer; with none, Cancel or No.</summary>
        public DialogResult ShowDialog(Window owner)
        {
            DialogResult none = this.buttons == MessageDialogButtons.Ok ? DialogResult.OK : this.buttons == MessageDialogButtons.YesNo ? DialogResult.No : DialogResult.Cancel;
            return DialogAnswers.NextResult(this.type + ": " + (string.IsNullOrEmpty(this.caption) ? string.Empty : this.caption + ": ") + this.text, none);
        }
    }
}
