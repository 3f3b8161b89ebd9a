namespace Melmedex.MultiphysicsCoupling.GUI
{
    using System.Linq;
    using System.Text;
    using Melmedex.UI.Toolkit;
    using Melmedex.UI.Toolkit.Drawing;
    using Core.Core;

    /// <summary>
    /// Class responsible for updating the solution information log
    /// </summary>
    public class SCFileMonitor : RichTextBox
    {
        #region Instance Methods

        /// <summary>
        /// Constructor for SCFileMonitor
        /// </summary>
        public SCFileMonitor()
        {
            // Both delegates are created once so that every BeginInvoke call reuses the same
            // instance instead of allocating a new one per log update.
            this.updateLog = new ModifyLogDelegate(this.UpdateLog);
            this.resetLog = new ModifyLogDelegate(this.ResetLog);

            // Ctrl+End and Ctrl+Home are handled by hand in the key handler; the mouse handlers
            // record the selection so that it can be restored after later appends.
            this.KeyDown += new KeyEventDelegate(this.SCFileMonitorKeyDown);
            this.MouseDown += new MouseEventDelegate(this.SCFileMonitorMouseDown);
            this.MouseUp += new MouseEventDelegate(this.SCFileMonitorMouseUp);
            // Any font change is immediately replaced with the preferred font, so the log keeps a
            // fixed-width face whatever font a parent or theme applies.
            this.FontChanged += new EventDelegate(this.SCFileMonitor_FontChanged);
        }

        /// <summary>
        /// The current solution information item that is displayed.
        /// </summary>      
        internal SolutionInformationModel InformationFile { get; private set; }

        /// <summary>
        /// Writes the data to the text view
        /// </summary>
        /// <param name="data">Text log to be writen</param>
        public void Write(string data)
        {
            lock (this)
            {
                // This replaces the cached builder with a new one holding only this chunk, so any
                // text still in the old builder is dropped rather than carried into this write.
                this.cachedUnwrittenText = new StringBuilder(data);
                // BeginInvoke marshals the append to the UI thread and returns without waiting, so
                // the text must already be copied into a string before the builder is cleared
                // below.
                this.BeginInvoke(this.updateLog, this.cachedUnwrittenText.ToString());
                this.cachedUnwrittenText.Remove(0, this.cachedUnwrittenText.Length);
            }
        }

        /// <summary>
        /// Resets the data in the view and sets it to the given input
        /// </summary>
        /// <param name="data">Text log to be written</param>
        public void Reset(string data)
        {
            lock (this)
            {
                // Unlike Write, this appends to the existing builder, which depends on Write and
                // Reset having left it empty after each call.
                this.cachedUnwrittenText.Append(data);
                // The reset runs asynchronously on the UI thread; the string passed here is a
                // snapshot, so clearing the builder afterwards does not affect it.
                this.BeginInvoke(this.resetLog, this.cachedUnwrittenText.ToString());
                this.cachedUnwrittenText.Remove(0, this.cachedUnwrittenText.Length);
            }
        }

        /// <summary>
        /// Subscribes to the event that is fired when a new log has been written by the Core Action module.
        /// </summary>
        /// <param name="file">Solution Information Item</param>
        internal void SubscribeToLog(SolutionInformationModel file)
        {
            // A different file's handler is detached first, while the handler is attached only
            // once per file, so calling this repeatedly for one file does not cause duplicate
            // updates.
            if (this.InformationFile != file)
            {
                this.Unsubscribe();
            }

            this.InformationFile = file;

            if (!InformationFile.IsSubscribed(LogFile_LogModified))
            {
                InformationFile.LogModified += LogFile_LogModified;
            }
        }

        /// <summary>
        /// Unsubscribes to the event that is fired when a new log has been written by the Core Action module.
        /// </summary>
        internal void Unsubscribe()
        {
            // Detaching before the reference is cleared prevents a file that is no longer shown
            // from pushing its updates into this view.
            if (this.InformationFile != null)
            {
                this.InformationFile.LogModified -= this.LogFile_LogModified;
                this.InformationFile = null;
            }
        }

        /// <summary>
        /// OnGotFocus event handler. Restores Scrollbar and selection states when the log gets focus
        /// </summary>
        /// <param name="args">Event args</param>
        protected override void OnGotFocus(EventArgs args)
        {
            lock (this)
            {
                // The saved state is read before base.OnGotFocus runs, because the base handling
                // can move the caret and scrollbar and so overwrite what is being restored.
                bool shouldTail = this.scrollBarManager.GetShouldTail(this.InformationFile);
                int scrollBarValue = this.scrollBarManager.GetScrollValue(this.InformationFile, this.VerticalScrollBarMaximumValue);
                int selectionStart = this.scrollBarManager.GetSelectionStart(this.InformationFile, this.TextLength);
                // With no saved state, tailing defaults to true, so a log that has never been
                // scrolled opens at its end.
                int selectionLength = this.scrollBarManager.GetSelectionLength(this.InformationFile, 0);

                base.OnGotFocus(args);

                if (shouldTail)
                {
                    // In tail mode the caret goes to the end with an empty selection, so new
                    // output stays in view.
                    this.SelectionStart = this.TextLength;
                    this.SelectionLength = 0;
                    this.VerticalScrollBarValue = this.VerticalScrollBarMaximumValue;
                }
                else
                {
                    this.SelectionStart = selectionStart;
                    this.SelectionLength = selectionLength;
                    this.VerticalScrollBarValue = scrollBarValue;
                }

                // The applied selection is written back, so that on the next restore the stored
                // value matches what the control actually shows.
                this.scrollBarManager.SetSelectionStart(this.InformationFile, this.SelectionStart);
                this.scrollBarManager.SetSelectionLength(this.InformationFile, this.SelectionLength);
            }
        }

        /// <summary>
        /// ScrollBarValue event handler. Saves Scrollbar and selection states and decides if new text should be shown in the view.
        /// </summary>
        /// <param name="args">Event args</param>
        protected override void OnVerticalScrollBarValueChanged(ScrollBarValueChangedEventArgs args)
        {
            lock (this)
            {
                // The base handler runs first, so VerticalScrollBarValue below reflects the new
                // position.
                base.OnVerticalScrollBarValueChanged(args);

                // Tailing is on only while the view sits at or past the maximum; scrolling up by
                // even one step turns it off until the user returns to the bottom.
                bool atBottom = this.VerticalScrollBarValue >= this.VerticalScrollBarMaximumValue;

                this.scrollBarManager.SetScrollValue(this.InformationFile, this.VerticalScrollBarValue);
                this.scrollBarManager.SetShouldTail(this.InformationFile, atBottom);

                if (atBottom)
                {
                    // At the bottom, the saved caret is pinned to the current end of the text;
                    // with 500 characters the stored start becomes 500 with length 0.
                    this.scrollBarManager.SetSelectionStart(this.InformationFile, this.TextLength);
                    this.scrollBarManager.SetSelectionLength(this.InformationFile, 0);
                }
            }
        }

        /// <summary>
        /// Gets the preferred font to use
        /// </summary>
        private Font PreferredFont
        {
            get
            {
                // The font is chosen once and cached; later calls, including those from the
                // FontChanged handler, return the same instance.
                if (this.preferredFont == null)
                {
                    /**This is used to set a default font if no other font is applicable */
                    this.preferredFont = new Font("Courier", 11f);
                    string[] fontNames =
                        new string[] {
                        "Lucida Console",
                        "Courier"};
                    // Sizes pair with fontNames by index, so the two arrays must stay the same
                    // length and in the same order.
                    float[] sizes = new float[] { 8.0f, 11.0f };
                    string[] installedFamilies = InstalledFontCollection.Families;
                    System.Collections.Generic.List<string> installedFonts = new System.Collections.Generic.List<string>();
                    // If the installed family list is null, nothing can match, and the Courier 11
                    // default set above is kept.
                    if (installedFamilies != null)
                    {
                        installedFonts.AddRange(installedFamilies);
                    }
                    // The first installed name in list order wins, so Lucida Console at 8 is
                    // preferred over Courier at 11.
                    for (int i = 0; i < fontNames.Length; ++i)
                    {
                        if (installedFonts.Contains(fontNames[i]))
                        {
                            //Font appropriate for solution information can be found and set it to the standard font
                            this.preferredFont = new Font(fontNames[i], sizes[i]);
                            break;
                        }
                    }
                }
                return this.preferredFont;
            }
        }

        /// <summary>
        /// Event handler for the log being modified
        /// </summary>
        /// <param name="sender">Object that sent the event</param>
        /// <param name="eventArgs">Args from the event</param>
        private void LogFile_LogModified(object sender, SolutionInformationEventArgs eventArgs)
        {
            // This handler can run on the raising thread; Reset and Write only queue work to the
            // UI thread.
            if (eventArgs.Reset)
            {
                this.Reset(eventArgs.Data);
                this.Invalidate();
            }
            else
            {
                this.Write(eventArgs.Data);
            }
        }

        /// <summary>
        /// Initializes the text view
        /// </summary>
        private void Initialize()
        {
            // Setup runs once per log file path; a file with no path is never initialised, and its
            // state is never stored by the manager.
            if (this.InformationFile == null ||
                this.InformationFile.SolutionInformation == null ||
                this.InformationFile.SolutionInformation.FilePath == null ||
                this.initialized.Contains(this.InformationFile.SolutionInformation.FilePath))
            {
                return;
            }

            this.Font = this.PreferredFont;
            this.IsReadOnly = true;
            this.WordWrapEnabled = false;
            this.ScrollBarPolicy = RichTextBoxScrollBars.All;

            lock (this)
            {
                // On first show, the scroll position defaults to the bottom and tailing is forced
                // on, even if a false tail flag was already stored for this path.
                this.VerticalScrollBarValue = this.scrollBarManager.GetScrollValue(this.InformationFile, this.VerticalScrollBarMaximumValue);
                this.scrollBarManager.SetShouldTail(this.InformationFile, true);
                this.SelectionStart = this.scrollBarManager.GetSelectionStart(this.InformationFile, this.TextLength);
                this.SelectionLength = this.scrollBarManager.GetSelectionLength(this.InformationFile, 0);
            }
            // The path is recorded only after setup, so an exception above would let the next
            // update try again.
            this.initialized.Add(this.InformationFile.SolutionInformation.FilePath);
        }

        /// <summary>
        /// KeyDown event handler for SCFileMonitor. Used to handle the Ctrl+End and Ctrl+Home keys which do not work by default.
        /// </summary>
        /// <param name="sender">Object that sent the event</param>
        /// <param name="args">Args from the event</param>
        private void SCFileMonitorKeyDown(object sender, KeyEventArgs args)
        {
            // Only plain Ctrl+End and Ctrl+Home are handled; with Shift or Alt held, the control
            // keeps its default behaviour.
            if (args.Alt || args.Shift)
            {
                return;
            }

            switch (args.KeyCode)
            {
                case Keys.End:
                    if (args.Control)
                    {
                        this.VerticalScrollBarValue = this.VerticalScrollBarMaximumValue;
                        // Raising the scroll notification by hand lets listeners react as if the
                        // user had dragged the scrollbar, since setting the value here may not
                        // raise one.
                        this.OnVerticalScrollBarScroll(new RichTextBoxScrollBarScrollEventArgs(
                            this.VerticalScrollBarValue, 
                            this.VerticalScrollBarMaximumValue));
                        this.SelectionStart = this.TextLength;
                        // The stored caret is updated directly, because focus restore and log
                        // updates read the manager, not the control.
                        this.scrollBarManager.SetSelectionStart(this.InformationFile, this.TextLength);
                        this.scrollBarManager.SetSelectionLength(this.InformationFile, 0);
                    }
                    break;
                case Keys.Home:
                    if (args.Control)
                    {
                        this.VerticalScrollBarValue = 0;
                        this.OnVerticalScrollBarScroll(new RichTextBoxScrollBarScrollEventArgs(this.VerticalScrollBarValue, 0));
                        this.SelectionStart = 0;
                        this.scrollBarManager.SetSelectionStart(this.InformationFile, 0);
                        this.scrollBarManager.SetSelectionLength(this.InformationFile, 0);
                    }
                    break;
            }
        }

        /// <summary>
        /// MouseDown event handler. Used to save the text selection state
        /// </summary>
        /// <param name="sender">Object that sent the event</param>
        /// <param name="args">Args from the event</param>
        private void SCFileMonitorMouseDown(object sender, MouseEventArgs args)
        {
            // Saving on both press and release keeps the stored selection in step with clicks and
            // with drags that end outside a key event.
            this.scrollBarManager.SetSelectionStart(this.InformationFile, this.SelectionStart);
            this.scrollBarManager.SetSelectionLength(this.InformationFile, this.SelectionLength);
        }

        /// <summary>
        /// MouseUp event handler. Used to save the text selection state
        /// </summary>
        /// <param name="sender">Object that sent the event</param>
        /// <param name="args">Args from the event</param>
        private void SCFileMonitorMouseUp(object sender, MouseEventArgs args)
        {
            this.scrollBarManager.SetSelectionStart(this.InformationFile, this.SelectionStart);
            this.scrollBarManager.SetSelectionLength(this.InformationFile, this.SelectionLength);
        }

        /// <summary>
        /// Updates the log from the given input
        /// </summary>
        /// <param name="log">Log data that should be written</param>
        private void UpdateLog(string log)
        {
            try
            {
                lock (this)
                {
                    // Initialize must run before the saved state is read, because it may set the
                    // tail flag and scroll defaults that are read next.
                    this.Initialize();

                    bool shouldTail = this.scrollBarManager.GetShouldTail(this.InformationFile);
                    // Defaults are taken before AppendText, so an unsaved scroll position means
                    // the old bottom, not the new one.
                    int scrollBarValue = this.scrollBarManager.GetScrollValue(this.InformationFile, this.VerticalScrollBarMaximumValue);
                    int selectionStart = this.scrollBarManager.GetSelectionStart(this.InformationFile, this.TextLength);
                    int selectionLength = this.scrollBarManager.GetSelectionLength(this.InformationFile, 0);

                    // The text is appended before the position is restored, because appending
                    // moves the caret to the end.
                    this.AppendText(log);
                    if (shouldTail)
                    {
                        this.SelectionStart = this.TextLength;
                        this.SelectionLength = 0;
                        this.VerticalScrollBarValue = this.VerticalScrollBarMaximumValue;
                    }
                    else
                    {
                        // Out of tail mode, the reader's view is put back where it was even though
                        // the text grew underneath it.
                        this.SelectionStart = selectionStart;
                        this.SelectionLength = selectionLength;
                        this.VerticalScrollBarValue = scrollBarValue;
                    }

                    this.scrollBarManager.SetSelectionStart(this.InformationFile, this.SelectionStart);
                    this.scrollBarManager.SetSelectionLength(this.InformationFile, this.SelectionLength);
                }
                // Update forces a synchronous repaint and Invalidate schedules another, so large
                // appends show up at once.
                this.Update();
                this.Invalidate();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reset the log to the given input
        /// </summary>
        /// <param name="log">Log data to display</param>
        private void ResetLog(string log)
        {
            try
            {
                lock (this)
                {
                    this.Initialize();

                    bool shouldTail = this.scrollBarManager.GetShouldTail(this.InformationFile);
                    int scrollBarValue = this.scrollBarManager.GetScrollValue(this.InformationFile, this.VerticalScrollBarMaximumValue);
                    int selectionStart = this.scrollBarManager.GetSelectionStart(this.InformationFile, this.TextLength);
                    int selectionLength = this.scrollBarManager.GetSelectionLength(this.InformationFile, 0);

                    // The text is cleared and then appended, rather than assigned, so it takes the
                    // same path as incremental writes.
                    this.Text = string.Empty;
                    this.AppendText(log);

                    if (shouldTail)
                    {
                        this.SelectionStart = this.TextLength;
                        this.SelectionLength = 0;
                        this.VerticalScrollBarValue = this.VerticalScrollBarMaximumValue;
                    }
                    else
                    {
                        // Saved positions from the old text are reapplied to the new text; if the
                        // new text is shorter they may point past its end.
                        this.SelectionStart = selectionStart;
                        this.SelectionLength = selectionLength;
                        this.VerticalScrollBarValue = scrollBarValue;
                    }

                    this.scrollBarManager.SetSelectionStart(this.InformationFile, this.SelectionStart);
                    this.scrollBarManager.SetSelectionLength(this.InformationFile, this.SelectionLength);
                }
                this.Update();
                this.Invalidate();
            }
            catch
            {
            }
        }

        /// <summary>
        /// FontChanged event handler.
        /// </summary>
        /// <param name="sender">Object that sent the event</param>
        /// <param name="args">Args from the event</param>
        private void SCFileMonitor_FontChanged(object sender, EventArgs args)
        {
            // Setting Font here raises FontChanged again, but the second pass assigns the same
            // cached font, so the handler settles.
            this.Font = this.PreferredFont;
        }

        #endregion Instance Methods

        #region Instance Members

        /// <summary>
        /// This is the log text that is ready to be written out
        /// </summary>
        private StringBuilder cachedUnwrittenText = new StringBuilder();

        /// <summary>
        /// Keeps track of the log files whose view has been initialized
        /// </summary>
        private System.Collections.Generic.List<string> initialized = new System.Collections.Generic.List<string>();

        /// <summary>
        /// Used writing out data
        /// </summary>
        /// <param name="log">Data that should be written out</param>
        private delegate void ModifyLogDelegate(string log);

        /// <summary>
        /// Delegate used to update the log
        /// </summary>
        private readonly ModifyLogDelegate updateLog;

        /// <summary>
        /// Delegate used to reset the log
        /// </summary>
        private readonly ModifyLogDelegate resetLog;

        /// <summary>
        /// Preferred font
        /// </summary>
        private Font preferredFont = null;

        /// <summary>
        /// Instance of the scrollbar manager to save and load values of the scrollbar
        /// </summary>
        private VerticalScrollBarManager scrollBarManager = new VerticalScrollBarManager();

        #endregion Instance Members
    }
}
