/*
 * Handles the load-file step of the users CSV import. The GET form hands control back to the
 * workflow's previous step. The POST form checks the chosen path, saves it under "filename", turns
 * the file's header line into indexed Column entries saved under "columns", and moves to the next
 * step. Any failure sets workflow.ErrorMessage and returns the workflow's error view.
 */
namespace MigrateOnTime.WPF.Importer.Controllers.UsersCSV.Workflow
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using MigrateOnTime.MVC.Controllers;
    using MigrateOnTime.Utility.Logging;
    using MigrateOnTime.WPF.Importer.Models;
    using MigrateOnTime.WPF.Importer.ViewModels.UsersCSV;

    public class LoadFileController<V> : IProcessController<V, LoadFileViewModel>
    {
        private readonly BaseWorkflowController<V> workflow;
        private readonly ILogger logger;

        public LoadFileController(
            BaseWorkflowController<V> workflow,
            ILogger logger)
        {
            this.workflow = workflow;
            this.logger = logger;
        }

        // GET: LoadFile
        public V Process()
        {
            return workflow.PrevStep();
        }

        // POST: LoadFile
        public V Process(LoadFileViewModel viewModel)
        {
            if (string.IsNullOrWhiteSpace(viewModel.FileName))
            {
                workflow.ErrorMessage = "You must select a file before proceeding.";
                return workflow.ErrorView();
            }

            if (!File.Exists(viewModel.FileName))
            {
                workflow.ErrorMessage = "You must select a valid file before proceeding. Make sure the file exists.";
                return workflow.ErrorView();
            }

            try
            {
                // The path is saved before parsing, so it stays saved even if reading the header
                // below fails.
                workflow.Save<string>("filename", viewModel.FileName);

                // Only the first line is read. An empty file makes ElementAt(0) throw, and the
                // catch turns that into the parse error.
                var headerColumns = File.ReadLines(viewModel.FileName).ElementAt(0).Split(',');

                var columns = new List<Column>();

                var i = 0;
                foreach (var column in headerColumns)
                {
                    // Indexes follow header order, e.g. a header of First,Last,Email gives (0,
                    // First), (1, Last), (2, Email).
                    columns.Add(new Column { Index = i++, Name = column });
                }

                workflow.Save<List<Column>>("columns", columns);

                return workflow.NextStep();
            }
            catch (Exception e)
            {
                workflow.ErrorMessage =
                    "An error occurred while parsing the file.\n" +
                    "Please make sure the file is in the proper format and not being used by another process.";
                logger.Error(workflow.ErrorMessage, e);
            }

            return workflow.ErrorView();
        }
    }
}
