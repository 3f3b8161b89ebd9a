// Stand-in for the host application's rich text box: text, selection and vertical scroll bar kept in memory.
namespace Melmedex.UI.Toolkit
{
    using System;

    public enum RichTextBoxScrollBars
    {
        None,
        All,
    }

    public class ScrollBarValueChangedEventArgs : EventArgs
    {
        public ScrollBarValueChangedEventArgs(int value)
        {
            this.Value = value;
        }

        public int Value { get; }
    }

    public class RichTextBoxScrollBarScrollEventArgs : EventArgs
    {
        public RichTextBoxScrollBarScrollEventArgs(int value, int maximum)
        {
            this.Value = value;
            this.Maximum = maximum;
        }

        public int Value { get; }

        public int Maximum { get; }
    }

    public class RichTextBox : Control
    {
        private string text = string.Empty;

        private int selectionStart;

        private int verticalScrollBarValue;

        public string Text
        {
            get { return this.text; }
            set
            {
                this.text = value ?? string.Empty;
                this.selectionStart = Math.Min(this.selectionStart, this.text.Length);
                this.SelectionLength = Math.Min(this.SelectionLength, this.text.Length - this.selectionStart);
                this.VerticalScrollBarValue = Math.Min(this.verticalScrollBarValue, this.VerticalScrollBarMaximumValue);
            }
        }

        public int TextLength
        {
            get { return this.text.Length; }
        }

        public int SelectionStart
        {
            get { return this.selectionStart; }
            set { this.selectionStart = Math.Max(0, Math.Min(value, this.text.Length)); }
        }

        public int SelectionLength { get; set; }

        public bool IsReadOnly { get; set; }

        public bool WordWrapEnabled { get; set; }

        public RichTextBoxScrollBars ScrollBarPolicy { get; set; }

        /// <summary>Visible lines; the scroll bar's maximum is the count of lines past them.</summary>
        public int VisibleLines { get; set; } = 20;

        public int VerticalScrollBarMaximumValue
        {
            get { return Math.Max(0, this.text.Split('\n').Length - this.VisibleLines); }
        }

        /// <summary>Setting it from code moves the bar without a change notification, as a program's scroll does.</summary>
        public int VerticalScrollBarValue
        {
            get { return this.verticalScrollBarValue; }
            set { this.verticalScrollBarValue = Math.Max(0, Math.Min(value, this.VerticalScrollBarMaximumValue)); }
        }

        public void AppendText(string value)
        {
            this.text += value;
            this.selectionStart = this.text.Length;
            this.SelectionLength = 0;
        }

        /// <summary>The reader drags the scroll bar.</summary>
        public void ScrollTo(int value)
        {
            this.VerticalScrollBarValue = value;
            this.OnVerticalScrollBarValueChanged(new ScrollBarValueChangedEventArgs(this.verticalScrollBarValue));
        }

        protected virtual void OnVerticalScrollBarValueChanged(ScrollBarValueChangedEventArgs args)
        {
        }

        protected virtual void OnVerticalScrollBarScroll(RichTextBoxScrollBarScrollEventArgs args)
        {
        }
    }
}
