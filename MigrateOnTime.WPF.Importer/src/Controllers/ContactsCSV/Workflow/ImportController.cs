/*
 * Imports contacts from a CSV file into the OnTime service in batches, as one step of a workflow.
 * Process reads the file name, the column list and the field-to-column mappings stored earlier in
 * the workflow, builds a record type at runtime with one string field per column, and reads the
 * file one slice at a time. Each slice is grouped by company name. A group whose name matches an
 * existing customer, ignoring case, has its contacts posted one by one; any other group is posted
 * as a new customer together with its contacts. Counts of loaded and rejected contacts are saved
 * before moving to the next step, and any exception leads to the error view.
 */
using System.Linq;
using MigrateOnTime.MVC.Controllers;
using MigrateOnTime.Utility.Logging;
using MigrateOnTime.WPF.Importer.ViewModels.ContactsCSV;
using MigrateOnTime.OnTimeApi;
using MigrateOnTime.WPF.Importer.Models;
using MigrateOnTime.WPF.Importer.Utility;
using FileHelpers.Dynamic;
using FileHelpers;
using System.Configuration;
using System.Collections.Generic;
using MigrateOnTime.OnTimeApi.Models;
using MigrateOnTime.Utility.Extensions;
using Contact = MigrateOnTime.WPF.Importer.Models.Contact;

namespace MigrateOnTime.WPF.Importer.Controllers.ContactsCSV.Workflow
{
    public class ImportController<V> : IProcessController<V, ImportViewModel>
    {
        // Fields

        private readonly BaseWorkflowController<V> workflow;
        private readonly ILogger logger;


        // Constructors

        public ImportController(BaseWorkflowController<V> workflow, ILogger logger)
        {
            this.workflow = workflow;
            this.logger = logger;
        }


        // Methods

        public V Process()
        {
            // The parameterless call moves the workflow back one step without importing anything.
            return this.workflow.PrevStep(null);
        }

        public V Process(ImportViewModel viewModel)
        {
            // The proxy is fetched outside the try block so that the finally block can always call
            // EndUpload on it.
            var onTimeProxy = this.workflow.Get<OnTime>("ontimeproxy");

            int loadedContacts = 0;
            int invalidContacts = 0;

            try
            {
                onTimeProxy.BeginUpload();

                // The customer list is fetched once here and reloaded only after a new customer is
                // posted, so later groups can match companies created earlier in the run.
                var customers = onTimeProxy.GetCustomers();
                var filename = this.workflow.Get<string>("filename");
                var columns = this.workflow.Get<List<Column>>("columns");

                // Only the phone mapping is checked for null below, so these five columns must
                // have been mapped in an earlier step.
                var name_column = this.workflow.Get<Column>("name");
                var url_column = this.workflow.Get<Column>("url");
                var firstname_column = this.workflow.Get<Column>("firstname");
                var lastname_column = this.workflow.Get<Column>("lastname");
                var email_column = this.workflow.Get<Column>("email");
                var phone_column = this.workflow.Get<Column>("phone");


                // IgnoreFirstLines = 1 skips the header row of the CSV.
                var builder = new DelimitedClassBuilder("Contacts", ",")
                {
                    IgnoreFirstLines = 1,
                    IgnoreEmptyLines = true
                };

                foreach (var column in columns)
                {
                    // Fields are added in list order and named by column Index. The same name,
                    // built later from a mapped column's Index, finds the value by reflection.
                    builder.AddField("_Field" + column.Index, typeof(string));
                    builder.LastField.TrimMode = TrimMode.Both;
                }

                var type = builder.CreateRecordClass();
                var engine = new FileHelperAsyncEngine(type);

                var skip = 0;
                var take = 5000;

                var contacts = new List<Contact>();

                var batchSize = 0;
                // A missing, non-numeric or non-positive batchSize setting leaves take at 5000;
                // for example, "1000" makes each pass read 1000 records.
                int.TryParse(ConfigurationManager.AppSettings["batchSize"], out batchSize);
                if (batchSize > 0)
                {
                    take = batchSize;
                }

                do
                {
                    // The file is reopened on every pass, and the earlier records are read again
                    // and skipped. On the third pass with take 5000, the first 10000 records are
                    // read past.
                    engine.BeginReadFile(filename);
                    
                    // The list is rebuilt for each pass, and the loop condition depends on it: a
                    // pass that reads no records ends the loop.
                    contacts = new List<Contact>();

                    foreach (dynamic x in engine.Skip(skip).Take(take))
                    {
                        var contact = new Contact()
                        {
                            Name = ((string)type.GetField("_Field" + name_column.Index).GetValue(x)).RemoveQuotes(),
                            Url = ((string)type.GetField("_Field" + url_column.Index).GetValue(x)).RemoveQuotes(),
                            FirstName = ((string)type.GetField("_Field" + firstname_column.Index).GetValue(x)).RemoveQuotes(),
                            LastName = ((string)type.GetField("_Field" + lastname_column.Index).GetValue(x)).RemoveQuotes(),
                            Email = ((string)type.GetField("_Field" + email_column.Index).GetValue(x)).RemoveQuotes(),
                            // Phone is the one optional mapping, so it may have no column.
                            Phone = phone_column == null ? null : ((string)type.GetField("_Field" + phone_column.Index).GetValue(x)).RemoveQuotes(),
                            CanLogin = true,
                            Status = "approved",
                        };
                        contacts.Add(contact);
                    }

                    // The batch is read, so the file is closed before its contacts are posted and
                    // before the next batch opens it again.
                    engine.Close();

                    if (contacts.HasAny())
                    {
                        // Grouping by Name is case-sensitive while customer matching ignores case.
                        // "Acme" and "acme" therefore form two groups, and the second one is
                        // checked against the list reloaded after the first.
                        contacts.GroupBy(x =>
                            {
                                return x.Name;
                            })
                            .ForEach(x =>
                            {
                                if (customers.Any(y => y.Name.ToLower() == x.Key.ToLower()))
                                {
                                    // This uses the same test as Any above, so a customer is
                                    // always found here.
                                    var customer = customers
                                        .FirstOrDefault(y => y.Name.ToLower() == x.Key.ToLower());
                                    x.ForEach(z =>
                                    {
                                        var newContact = onTimeProxy.PostContact(new MigrateOnTime.OnTimeApi.Models.Contact()
                                        {
                                            FirstName = z.FirstName,
                                            LastName = z.LastName,
                                            Email = z.Email,
                                            Phone = z.Phone,
                                            CanLogin = z.CanLogin,
                                            Status = z.Status,
                                            Customer = customer
                                        });
                                        // Each contact counts as loaded or rejected depending on
                                        // the Successful flag of its post result.
                                        if (newContact.Result.Successful)
                                        {
                                            loadedContacts++;
                                        }
                                        else
                                        {
                                            invalidContacts++;
                                        }
                                    });
                                }
                                else
                                {
                                    // Every member of the group has Name equal to the key, so this
                                    // takes the Url of the group's first row.
                                    var url = x.FirstOrDefault(y => y.Name == x.Key).Url;
                                    var newContacts = x.Select(z => new MigrateOnTime.OnTimeApi.Models.Contact()
                                    {
                                        FirstName = z.FirstName,
                                        LastName = z.LastName,
                                        Email = z.Email,
                                        Phone = z.Phone,
                                        Status = z.Status,
                                        CanLogin = z.CanLogin,
                                    }).ToList();
                                    var customer = onTimeProxy.PostCustomer(new Company()
                                    {
                                        Name = x.Key,
                                        Url = url,
                                        Contacts = newContacts
                                    });

                                    customers = onTimeProxy.GetCustomers();
                                    // A customer the service refused (one with a blank name)
                                    // comes back without contacts: all of them count as rejected.
                                    customer.Contacts = customer.Contacts ?? new List<MigrateOnTime.OnTimeApi.Models.Contact>();
                                    // For example, if 3 contacts are posted and the customer comes
                                    // back with 2, then loaded rises by 2 and rejected by 1.
                                    loadedContacts += customer.Contacts.Count();
                                    invalidContacts += newContacts.Count - customer.Contacts.Count();
                                }
                            });
                    }

                    // The skip count advances by a full take even after a short batch. With 12000
                    // rows and take 5000, the passes read 5000, 5000, 2000 and then nothing, which
                    // ends the loop.
                    skip += take;
                }
                while (contacts.HasAny());

                // Both counts are stored in the workflow under these keys for a later step to
                // read.
                this.workflow.Save("loadedContacts", loadedContacts);
                this.workflow.Save("invalidContacts", invalidContacts);
                this.workflow.SignOut();

                return this.workflow.NextStep(null);
            }
            catch (System.Exception e)
            {
                // The user sees a generic message, and the exception details go only to the log.
                this.workflow.ErrorMessage = "An error occurred while migrating the data.";
                this.logger.Error(workflow.ErrorMessage, e);
            }
            finally
            {
                onTimeProxy.EndUpload();
            }

            // This line is reached only after an exception, because a successful run returns from
            // inside the try block.
            return this.workflow.ErrorView();
        }
    }
}
