/*
 * Handles the contacts load-file step. It checks that the chosen path is not blank and exists,
 * then stores the path under "filename". It reads only the header line, splits it on commas and
 * stores the resulting Column list under "columns" for the configuration steps. Every failure sets
 * the workflow's ErrorMessage and returns the error view. The parameterless Process moves back a
 * step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MigrateOnTime.MVC.Controllers;
using MigrateOnTime.WPF.Importer.Models;
using MigrateOnTime.WPF.Importer.ViewModels.ContactsCSV;
using MigrateOnTime.Utility.Logging;

namespace MigrateOnTime.WPF.Importer.Controllers.ContactsCSV.Workflow
{
    public class LoadFileController<V> : IProcessController<V, LoadFileViewModel>
    {
        private readonly BaseWorkflowController<V> workflow;
        private readonly ILogger logger;

        public LoadFileController(BaseWorkflowController<V> workflow, ILogger logger)
        {
            this.workflow = workflow;
            this.logger = logger;
        }

        public V Process()
        {
            return workflow.PrevStep();
        }

        /// <summary>
        /// The two validation checks run in order, so a blank name gets the "select a file" message
        /// rather than the "file exists" one.
        /// </summary>
        public V Process(LoadFileViewModel viewModel)
        {
            if (String.IsNullOrWhiteSpace(viewModel.FileName))
            {
                workflow.ErrorMessage = "You must select a file before proceeding.";
                return workflow.ErrorView();
            }

            if (!File.Exists(viewModel.FileName))
            {
                workflow.ErrorMessage = "You must select a valid file before proceeding. Make sure the file exists.";
                return workflow.ErrorView();
            }

            // Both the path and the column list are saved before NextStep, so the following steps
            // can read them back from the shared workflow store.
            try
            {
                workflow.Save("filename", viewModel.FileName);

                // ElementAt(0) reads just the first line. An empty file makes it throw, and the
                // catch below turns that into the parsing error message.
                string[] splitLine = File.ReadLines(viewModel.FileName).ElementAt(0).Split(',');
                var columns = new List<Column>();
                // Index is the zero-based position of the header in the row. Later steps match
                // field mappings against this Index, not against Name.
                int columnIndex = 0;
                foreach (string header in splitLine)
                {
                    // Only one surrounding pair of double quotes is removed. For example, the
                    // header "\"Email\"" becomes Email, while Email stays as it is.
                    if (header.StartsWith("\"") && header.EndsWith("\""))
                    {
                        columns.Add(new Column { Index = columnIndex++, Name = header.Substring(1, header.Length - 2) });
                    }
                    else
                    {
                        columns.Add(new Column { Index = columnIndex++, Name = header });
                    }
                }

                workflow.Save("columns", columns);

                return workflow.NextStep();
            }
            catch (Exception error)
            {
                workflow.ErrorMessage = "An error occurred while parsing the file.\nPlease make sure the file is in the proper format and not being used by another process.";
                logger.Error(workflow.ErrorMessage, error);
            }

            // This line is reached only after the catch block has run.
            return workflow.ErrorView();
        }
    }
}
