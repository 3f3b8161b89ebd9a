// Stand-in for the coupling core's solution information model: reads a run's log file and announces its text.
namespace Melmedex.MultiphysicsCoupling.Core.Core
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Melmedex.Core.DataModel.ProjectSystem;
    using Melmedex.MultiphysicsCoupling.Core.DataModel.DataObjects;

    public class SolutionInformationEventArgs : EventArgs
    {
        public SolutionInformationEventArgs(string data, bool reset)
        {
            this.Data = data;
            this.Reset = reset;
        }

        public string Data { get; }

        public bool Reset { get; }
    }

    public class SolutionInformationModel
    {
        private static readonly Dictionary<DataContainerReference, SolutionInformationModel> Instances = new Dictionary<DataContainerReference, SolutionInformationModel>();

        private SolutionInformationEntity solutionInformation;

        /// <summary>How much of the log file has been announced.</summary>
        private long readLength;

        public event EventHandler<SolutionInformationEventArgs> LogModified;

        /// <summary>The entry whose log is shown; a new entry is read from its start.</summary>
        public SolutionInformationEntity SolutionInformation
        {
            get { return this.solutionInformation; }
            set
            {
                this.solutionInformation = value;
                this.Reset();
            }
        }

        public static SolutionInformationModel GetInstance(DataContainerReference container)
        {
            if (container == null)
            {
                return null;
            }
            lock (Instances)
            {
                if (!Instances.TryGetValue(container, out SolutionInformationModel model))
                {
                    model = new SolutionInformationModel();
                    Instances.Add(container, model);
                }
                return model;
            }
        }

        public bool IsSubscribed(EventHandler<SolutionInformationEventArgs> handler)
        {
            return this.LogModified != null && Array.IndexOf(this.LogModified.GetInvocationList(), handler) >= 0;
        }

        /// <summary>Announces the whole log again, in place of what was shown.</summary>
        public void Reset()
        {
            this.readLength = 0;
            this.LogModified?.Invoke(this, new SolutionInformationEventArgs(this.ReadNewText(), true));
        }

        /// <summary>Announces what the log file has gained since it was last read.</summary>
        public void Refresh(bool force)
        {
            string text = this.ReadNewText();
            if (force || text.Length > 0)
            {
                this.LogModified?.Invoke(this, new SolutionInformationEventArgs(text, false));
            }
        }

        private string ReadNewText()
        {
            string path = this.solutionInformation?.FilePath;
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return string.Empty;
            }
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                if (stream.Length < this.readLength)
                {
                    this.readLength = 0;
                }
                stream.Seek(this.readLength, SeekOrigin.Begin);
                string text = new StreamReader(stream).ReadToEnd();
                this.readLength = stream.Length;
                return text;
            }
        }
    }
}
