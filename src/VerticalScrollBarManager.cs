namespace Melmedex.MultiphysicsCoupling.GUI
{
    using Core.Core;
    using System.Collections.Generic;

    /// <summary>
    /// Manages Scrollbar information, keeps track of all scrollbar information based off solution information objects.
    /// </summary>
    internal class VerticalScrollBarManager
    {
        #region Public Instance Methods

        /// <summary>
        /// Retrieves a boolean that determines if autotailing should be done
        /// </summary>
        /// <param name="solInfo">Solution information object to get information from</param>
        /// <returns>Returns a boolean that determines if autotailing should be done</returns>
        public bool GetShouldTail(SolutionInformationModel solInfo)
        {
            // A file with no stored flag, or no usable path, is treated as tailing, so an unknown
            // log follows new output.
            bool shouldTail = true;
            if (solInfo != null && solInfo.SolutionInformation != null &&
                solInfo.SolutionInformation.FilePath != null && this.tailSettings.ContainsKey(solInfo.SolutionInformation.FilePath))
            {
                shouldTail = this.tailSettings[solInfo.SolutionInformation.FilePath];
            }
            return shouldTail;
        }

        /// <summary>
        /// Sets the scrollbar manager depending on the value of tail
        /// </summary>
        /// <param name="solInfo">Solution information object to store information on</param>
        /// <param name="tail">Boolean that determines if autotailing should be done</param>
        public void SetShouldTail(SolutionInformationModel solInfo, bool tail)
        {
            // Settings are keyed by file path alone; two models sharing a path share one set of
            // scroll and selection state.
            if (solInfo != null && solInfo.SolutionInformation != null && solInfo.SolutionInformation.FilePath != null)
            {
                if (this.tailSettings.ContainsKey(solInfo.SolutionInformation.FilePath))
                {
                    this.tailSettings[solInfo.SolutionInformation.FilePath] = tail;
                }
                else
                {
                    // Add runs only after ContainsKey is false, so it never meets a duplicate key.
                    this.tailSettings.Add(solInfo.SolutionInformation.FilePath, tail);
                }
            }
        }

        /// <summary>
        /// Retrieves a int that determines the scrollbar value
        /// </summary>
        /// <param name="solInfo">Solution information object to get information from</param>
        /// <param name="defaultValue">Default value to set the scrollbar to if there is no scroll value stored</param>
        /// <returns>Returns an integer with the scrollbar value</returns>
        public int GetScrollValue(SolutionInformationModel solInfo, int defaultValue)
        {
            int scrollValue;
            if (solInfo != null && solInfo.SolutionInformation != null &&
                solInfo.SolutionInformation.FilePath != null && this.scrollValues.ContainsKey(solInfo.SolutionInformation.FilePath))
            {
                scrollValue = this.scrollValues[solInfo.SolutionInformation.FilePath];
            }
            else
            {
                // The caller supplies the fallback, such as the current scrollbar maximum, so a
                // missing entry resolves to a live value rather than zero.
                scrollValue = defaultValue;
            }
            return scrollValue;
        }

        /// <summary>
        /// Stores the scrollbar value in the scrollbar manager
        /// </summary>
        /// <param name="solInfo">Solution information object to store information on</param>
        /// <param name="value">Scrollbar value to store</param>
        public void SetScrollValue(SolutionInformationModel solInfo, int value)
        {
            if (solInfo != null && solInfo.SolutionInformation != null && solInfo.SolutionInformation.FilePath != null)
            {
                if (this.scrollValues.ContainsKey(solInfo.SolutionInformation.FilePath))
                {
                    this.scrollValues[solInfo.SolutionInformation.FilePath] = value;
                }
                else
                {
                    this.scrollValues.Add(solInfo.SolutionInformation.FilePath, value);
                }
            }
        }

        /// <summary>
        /// Gets the selection start value
        /// </summary>
        /// <param name="solInfo">Solution information object to get information from</param>
        /// <param name="defaultValue">Default value to set the scrollbar to if there is no scroll value stored</param>
        /// <returns>Returns an integer with selection value</returns>
        public int GetSelectionStart(SolutionInformationModel solInfo, int defaultValue)
        {
            int selectionStart;
            if (solInfo != null && solInfo.SolutionInformation != null &&
                solInfo.SolutionInformation.FilePath != null && this.selectionPositions.ContainsKey(solInfo.SolutionInformation.FilePath))
            {
                selectionStart = this.selectionPositions[solInfo.SolutionInformation.FilePath];
            }
            else
            {
                // The fallback is usually the current text length, which places an unsaved caret
                // at the end.
                selectionStart = defaultValue;
            }
            return selectionStart;
        }

        /// <summary>
        /// Stores the selection start value
        /// </summary>
        /// <param name="solInfo">Solution information object to store information on</param>
        /// <param name="start">Start position to store</param>
        public void SetSelectionStart(SolutionInformationModel solInfo, int start)
        {
            if (solInfo != null && solInfo.SolutionInformation != null && solInfo.SolutionInformation.FilePath != null)
            {
                if (this.selectionPositions.ContainsKey(solInfo.SolutionInformation.FilePath))
                {
                    this.selectionPositions[solInfo.SolutionInformation.FilePath] = start;
                }
                else
                {
                    this.selectionPositions.Add(solInfo.SolutionInformation.FilePath, start);
                }
            }
        }

        /// <summary>
        /// Gets the selection length value
        /// </summary>
        /// <param name="solInfo">Solution information object to get information from</param>
        /// <param name="defaultValue">Default value to set the scrollbar to if there is no scroll value stored</param>
        /// <returns>Returns an integer with the selection length</returns>
        public int GetSelectionLength(SolutionInformationModel solInfo, int defaultValue)
        {
            int selectionLength;
            if (solInfo != null && solInfo.SolutionInformation != null &&
                solInfo.SolutionInformation.FilePath != null && this.selectionLengths.ContainsKey(solInfo.SolutionInformation.FilePath))
            {
                selectionLength = this.selectionLengths[solInfo.SolutionInformation.FilePath];
            }
            else
            {
                // A missing length falls back to the caller's value, which is always 0 here,
                // meaning an empty selection.
                selectionLength = defaultValue;
            }
            return selectionLength;
        }

        /// <summary>
        /// Stores the selection length value
        /// </summary>
        /// <param name="solInfo">Solution information object to store information on</param>
        /// <param name="length">Length value to store</param>
        public void SetSelectionLength(SolutionInformationModel solInfo, int length)
        {
            if (solInfo != null && solInfo.SolutionInformation != null && solInfo.SolutionInformation.FilePath != null)
            {
                if (this.selectionLengths.ContainsKey(solInfo.SolutionInformation.FilePath))
                {
                    this.selectionLengths[solInfo.SolutionInformation.FilePath] = length;
                }
                else
                {
                    this.selectionLengths.Add(solInfo.SolutionInformation.FilePath, length);
                }
            }
        }

        #endregion Public Instance Methods

        #region Instance Members

        /// <summary>
        /// Dictionary that keeps track of all the tail settings
        /// </summary>
        private Dictionary<string, bool> tailSettings = new Dictionary<string, bool>();

        /// <summary>
        /// Dictionary that keeps track of all the scroll value settings
        /// </summary>
        private Dictionary<string, int> scrollValues = new Dictionary<string, int>();

        /// <summary>
        /// Dictionary that keeps track of all the selection start settings
        /// </summary>
        private Dictionary<string, int> selectionPositions = new Dictionary<string, int>();

        /// <summary>
        /// Dictionary that keeps track of all the selection length settings
        /// </summary>
        private Dictionary<string, int> selectionLengths = new Dictionary<string, int>();

        #endregion Instance Members
    }
}
