/*
 * Responds to monitor-file update events by pointing each coupling solution's default
 * solution-information entity at the scratch log file found in a design point working directory,
 * then refreshing the solution information view. The public handler filters on the event name and
 * reads the command context and design point directories from the event. For each Solution
 * container it resolves the data object container, the information model and the default entity,
 * and builds a log path relative to a design point directory. It then hands the candidate
 * directories to the private overload, which uses the first directory that holds the file. The
 * view is refreshed once, after all containers, and only if some container found a file.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Melmedex.Core.Commands;
using Melmedex.Core.DataModel;
using Melmedex.Core.DataModel.DataObjects;
using Melmedex.Core.DataModel.ProjectSystem;
using Melmedex.Core.Events;
using Melmedex.MultiphysicsCoupling.Core;
using Melmedex.MultiphysicsCoupling.Core.Core;
using Melmedex.MultiphysicsCoupling.Core.DataModel.DataObjects;
using Melmedex.ParameterManager.Queries;

namespace Melmedex.MultiphysicsCoupling.GUI.MultiphysicsCoupling.GUI.RSM
{
    internal static class UpdateSolutionInformation
    {
        internal static void UpdateSystemCouplingLog(IEvent eventInformation)
        {
            // Every other event name returns at once; the event data keys read below are expected
            // only on this event.
            if (eventInformation.Name != "AddinMonitorFilesUpdated")
            {
                return;
            }
            // The event carries the command context and a map from design point reference to that
            // design point's working directory; both casts throw if the data has another type.
            var context = (IProtectedContext)eventInformation.GetData("CommandContext");
            var dpdirectories = (Dictionary<DataReference, string>)eventInformation.GetData("WorkingDirectories");
            // Set when any container's search finds a file, so the view refresh below runs at most
            // once per event however many Solution containers match.
            bool updateInformation = false;

            // A solution container lacking its objects, model or default entry is skipped.
            foreach (var systemContainerReference in context.Project.GetContainersByType("Melmedex.MultiphysicsCoupling.Core.Addin:Solution"))
            {
                // A container without data objects or an information model is skipped, as is one
                // with no default entity below.
                var dataObjectContainer = (DataObjectContainer)context.Project.GetContainerObject(systemContainerReference, SCConstants.MagicKey);
                var informationModel = SolutionInformationModel.GetInstance(systemContainerReference);
                if (dataObjectContainer == null || informationModel == null)
                {
                    continue;
                }
                SolutionInformationEntity scSolnInformationEntity = dataObjectContainer.GetDataObjectsByType<SolutionInformationEntity>()
                                                                .FirstOrDefault(solutionInformationEntity => solutionInformationEntity.IsDefault);
                if (scSolnInformationEntity == null)
                {
                    continue;
                }
                var filesHandler = ((CouplingSolutionComponent)CouplingComponentsFactory.Instance.GetComponent(systemContainerReference)).FilesHandler;
                // The result is a relative path (system directory name, "SC", scratch file name)
                // that the overload joins onto each design point directory. For example, a system
                // directory "SYS" gives "SYS/SC/<scratch name>" under each design point directory.
                var sclLogFile = Path.Combine(context.Project.GetUniqueSystemDirectoryName(systemContainerReference), "SC",  filesHandler.ScratchSCLFileName);

                DataReference activeDesignPoint = null;
                // Any exception from the query is swallowed and leaves the reference null, which
                // routes the search to the branch that tries every design point directory.
                try
                {
                    activeDesignPoint = GetActiveDesignPointQuery.InvokeAndWait();
                }
                catch { /* do nothing, will be null */}

                // When the active design point has a working directory, only that directory is
                // searched, so a file under another design point cannot be chosen. Otherwise every
                // directory is tried, in dictionary order.
                if (activeDesignPoint != null && dpdirectories.ContainsKey(activeDesignPoint))
                {
                    if (UpdateSystemCouplingLog(new Dictionary<DataReference, string> { { activeDesignPoint, dpdirectories[activeDesignPoint] } }, sclLogFile, informationModel, scSolnInformationEntity))
                    {
                        updateInformation = true;
                    }

                }
                else if (UpdateSystemCouplingLog(dpdirectories, sclLogFile, informationModel, scSolnInformationEntity))
                {
                    updateInformation = true;
                }
            }
            if (updateInformation)
            {
                Addin.RefreshSolutionInformationView();
            }
        }

        /// <summary>
        /// Returns true as soon as the log file exists under one of the directories, after pointing
        /// the entity at it and refreshing the model. Returns false when no directory has it,
        /// leaving entity and model untouched.
        /// </summary>
        private static bool UpdateSystemCouplingLog(Dictionary<DataReference, string> dpdirectories, string sclLogFile, SolutionInformationModel informationModel, SolutionInformationEntity scSolnInformationEntity)
        {
            foreach (var directory in dpdirectories)
            {
                // The first directory that holds the file wins, and later entries are not checked.
                string scInformationFile = Path.Combine(directory.Value, sclLogFile);
                if (File.Exists(scInformationFile))
                {
                    // Only a changed absolute path leads to the reset check; an unchanged path
                    // goes straight to the refresh.
                    if (scSolnInformationEntity.FilePath == null || scSolnInformationEntity.FilePath != scInformationFile)
                    {
                        // The comparison is made on the path relative to the add-in directory. If
                        // the absolute path changes but the relative path stays the same, FilePath
                        // is updated without clearing the entity or the model.
                        string relativePath = string.IsNullOrEmpty(scInformationFile) ? null : Core.Utilities.GetRelativePath(scInformationFile, scSolnInformationEntity.FilesHandler.AddinDirectory);
                        if (scSolnInformationEntity.RelativePath != relativePath)
                        {
                            // The entity and the model are cleared before the new path is stored,
                            // so the refresh below starts from an empty state for the newly chosen
                            // file.
                            scSolnInformationEntity.Reset();
                            informationModel.Reset();
                        }
                        scSolnInformationEntity.FilePath = scInformationFile;
                    }
                    // The refresh runs even when the path is unchanged, so further content written
                    // to the same file is picked up on each event.
                    informationModel.Refresh(true);
                    return true;
                }
            }
            return false;

        }
    }
}
