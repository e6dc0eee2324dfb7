using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using MigrateOnTime.Tests.OnTimeApi;
using MigrateOnTime.OnTimeApi.Helpers;
using MigrateOnTime.OnTimeApi.Models;
using MigrateOnTime.WPF.Importer.App_Start;
using MigrateOnTime.WPF.Importer.Controllers;
using MigrateOnTime.WPF.Importer.Controllers.ContactsCSV;
using MigrateOnTime.WPF.Importer.Models;
using MigrateOnTime.WPF.Importer.Utility;
using MigrateOnTime.WPF.Importer.ViewModels;
using MigrateOnTime.WPF.Importer.ViewModels.ContactsCSV;
using Newtonsoft.Json.Linq;
using Xunit;
using static MigrateOnTime.Tests.Importer.ImporterSession;
using OnTime = MigrateOnTime.OnTimeApi.OnTime;
using Workflow = MigrateOnTime.MVC.Controllers.BaseWorkflowController<Magellan.Framework.ActionResult>;

namespace MigrateOnTime.Tests.Importer
{
    /// <summary>
    /// The Mapper collection makes xUnit run these tests one at a time, not beside the other
    /// classes in it. They all reset the static AutoMapper mapper, and ImporterSession keeps a
    /// static kernel and Error.
    /// </summary>
    [Collection("Mapper")]
    public class ContactsImportTests
    {
        // Two rows a batch (the tests' App.config): Globex is created in the first batch and
        // joined in the second; the last row names no contact, so the service refuses it.
        private const string ContactsFile =
            "\"Customer Name\",\"URL\",FirstName,LastName,Email,Phone\n" +
            "\"Acme\",\"http://acme.example\",\"Ann\",Lee,ann@acme.example,\"555-0101\"\n" +
            "Globex,http://globex.example,Bob,Ray,bob@globex.example,555-0102\n" +
            "acme,,Cy,Fox,cy@acme.example,\n" +
            "Globex,http://other.example,Di,Orr,di@globex.example,555-0104\n" +
            "Acme,,,,,555-0105\n";

        [Fact]
        public void ContactsFromFileJoinExistingAndNewCustomersAcrossBatches()
        {
            Start<ContactsCSVWorkflowController>();
            using (var standIn = new StandIn())
            {
                // The home command navigates through PageNavigator, which builds the controller
                // from the kernel and keeps the result instead of showing a view.
                var navigator = new PageNavigator();
                var home = Assert.IsType<HomeViewModel>(Page(new HomeController().Index()).Model);
                home.Navigator = navigator;
                home.StartContactsMigration.Execute(null);
                Assert.Null(Model<ConnectViewModel>(navigator.Result, "Connect").BaseUrl);

                // SignIn saves the proxy and step 1, then returns the next page, which is
                // LoadFile.
                var signedIn = SignIn(standIn, ScopeEnum.ManagePlanning);
                // Seeds a customer named ACME through the saved proxy. The later customer check
                // expects only ACME and Globex, so the file's Acme and acme rows must join this
                // customer whatever their case.
                NinjectConfig.Get<Workflow>().Get<OnTime>("ontimeproxy").PostCustomer(new Company { Name = "ACME", Url = "http://acme.example" });
                Assert.Null(Model<LoadFileViewModel>(signedIn, "LoadFile").FileName);
                var controller = NinjectConfig.Get<ContactsCSVController>();

                // The header row comes back as plain names whether or not a header was quoted, as
                // the column check shows.
                var customer = Model<CustomerConfigViewModel>(controller.LoadFile(new LoadFileViewModel { FileName = WriteFile(ContactsFile) }), "CustomerConfig");
                Assert.Equal(new[] { "Customer Name", "URL", "FirstName", "LastName", "Email", "Phone" }, customer.FileColumns.Select(column => column.Name));
                // The suggested Name and URL mappings are passed on unchanged.
                var contact = Model<ContactConfigViewModel>(controller.CustomerConfiguration(customer), "ContactConfig");
                // Phone is matched to index 5, the sixth header.
                Assert.Equal(5, contact.Phone.Index);
                var import = Model<ImportViewModel>(controller.ContactConfiguration(contact), "Import");
                // Five data rows give a count of 5, held as a long, before any row is sent.
                Assert.Equal(new KeyValuePair<string, object>("Total number of contacts being imported:", 5L), import.UsersSummary.Single());

                // The batch size of 2 comes from the tests' App.config. Five rows make three
                // batches: Ann and Bob, then Cy and Di, then the row with no contact.
                Assert.Equal("2", ConfigurationManager.AppSettings["batchSize"]);
                var completed = Model<CompletedViewModel>(controller.Import(import), "Completed");
                // Four contacts are imported and one is refused: the last row has only a customer
                // and a phone.
                Assert.Equal(new object[] { 4, 1 }, completed.ContactsResults.Select(result => result.Value));
                var customers = standIn.Service.Records("customers");
                // Globex was created once, from its first row. Di's row, with a different URL,
                // joined it and left its URL as it was.
                Assert.Equal(new[] { "ACME", "Globex" }, customers.Select(c => (string)c["name"]));
                Assert.Equal("http://globex.example", (string)customers[1]["url"]);
                // Groups contacts by customer id, pairing first name with phone. Cy's empty phone
                // leaves a trailing space.
                var contacts = standIn.Service.Records("contacts").ToLookup(c => (int)c["customer"]["id"], c => (string)c["first_name"] + " " + c["phone"]);
                Assert.Equal(new[] { "Ann 555-0101", "Cy " }, contacts[(int)customers[0]["id"]]);
                Assert.Equal(new[] { "Bob 555-0102", "Di 555-0104" }, contacts[(int)customers[1]["id"]]);
            }
        }

        // No phone column; the second row names no customer, which the service refuses.
        private const string NoPhoneFile =
            "name,url,first_name,last_name,email\n" +
            "Initech,http://initech.example,Peter,Gibbons,peter@initech.example\n" +
            ",,Milton,Waddams,milton@initech.example\n";

        [Fact]
        public void PhoneMayBeLeftUnmappedWhereNamesAndEmailMayNot()
        {
            Start<ContactsCSVWorkflowController>();
            // Rebinds the workflow after Start, so a refusal sets Error and returns null instead
            // of showing a message box.
            RecordErrors<RecordingContactsWorkflow>();
            using (var standIn = new StandIn())
            {
                SignIn(standIn, ScopeEnum.ManagePlanning);
                var controller = NinjectConfig.Get<ContactsCSVController>();
                var customer = Model<CustomerConfigViewModel>(controller.LoadFile(new LoadFileViewModel { FileName = WriteFile(NoPhoneFile) }), "CustomerConfig");
                var url = customer.Url;
                // With the URL mapping cleared, the customer step refuses and returns nothing. The
                // mapping is put back before going on.
                customer.Url = null;
                Assert.Null(controller.CustomerConfiguration(customer));
                Assert.Equal("You must map all fields before proceeding.", Error);
                Error = null;
                customer.Url = url;

                var contact = Model<ContactConfigViewModel>(controller.CustomerConfiguration(customer), "ContactConfig");
                // The file has no phone header, so Phone stays unmapped and the contact step still
                // goes through.
                Assert.Null(contact.Phone);
                var email = contact.Email;
                // Email is required: with it cleared, the contact step refuses.
                contact.Email = null;
                Assert.Null(controller.ContactConfiguration(contact));
                Assert.Equal("You must map all fields before proceeding.", Error);
                Error = null;
                contact.Email = email;

                var import = Model<ImportViewModel>(controller.ContactConfiguration(contact), "Import");
                var completed = Model<CompletedViewModel>(controller.Import(import), "Completed");
                // One contact is imported, and one is refused: the row with no customer name.
                Assert.Equal(new object[] { 1, 1 }, completed.ContactsResults.Select(result => result.Value));
                var stored = standIn.Service.Records("contacts").Single();
                Assert.Equal("peter@initech.example", (string)stored["email"]);
                // The unmapped phone is stored as JSON null.
                Assert.Equal(JTokenType.Null, stored["phone"].Type);
            }
        }

        [Fact]
        public void MappingStepsMatchHeadersUnlessAChoiceIsSaved()
        {
            Start<ContactsCSVWorkflowController>();
            var workflow = NinjectConfig.Get<Workflow>();
            // With nothing saved, each field takes the first header that matches. Customer_Name
            // (0) beats name (1), Customer URL (2) beats url (3), First_Name (4) beats FirstName
            // (5), and Phone Number (8) beats phone (9).
            var columns = new[] { "Customer_Name", "name", "Customer URL", "url", "First_Name", "FirstName", "LAST_NAME", "Email", "Phone Number", "phone" }
                .Select((name, index) => new Column { Index = index, Name = name }).ToList();
            workflow.Save("columns", columns);

            var customer = CustomerConfigViewModel.GetData(workflow);
            var contact = ContactConfigViewModel.GetData(workflow);
            Assert.Equal(new[] { 0, 2 }, new[] { customer.Name, customer.Url }.Select(column => column.Index));
            Assert.Equal(new[] { 4, 6, 7, 8 }, new[] { contact.FirstName, contact.LastName, contact.Email, contact.Phone }.Select(column => column.Index));

            // A saved column wins while the file still has it; one the file lost gives way.
            workflow.Save("url", new Column { Index = 3, Name = "url" });
            // Saved as Name, while the file's column 1 is name. The expected index stays 0, so a
            // saved choice whose name differs only in case counts as lost.
            workflow.Save("name", new Column { Index = 1, Name = "Name" });
            workflow.Save("firstname", new Column { Index = 5, Name = "FirstName" });
            // Saved as Phone against the file's phone: this one gives way too, to Phone Number at
            // 8.
            workflow.Save("phone", new Column { Index = 9, Name = "Phone" });
            customer = CustomerConfigViewModel.GetData(workflow);
            contact = ContactConfigViewModel.GetData(workflow);
            Assert.Equal(new[] { 0, 3 }, new[] { customer.Name, customer.Url }.Select(column => column.Index));
            Assert.Equal(new[] { 5, 8 }, new[] { contact.FirstName, contact.Phone }.Select(column => column.Index));
        }

        [Fact]
        public void RemoveQuotesTakesOffOneEnclosingPair()
        {
            // Only the outer pair is removed; the inner quotes stay.
            Assert.Equal("Acme \"Corp\"", "\"Acme \"Corp\"\"".RemoveQuotes());
            // A string with an opening quote but no closing one is returned unchanged.
            Assert.Equal("\"Acme", "\"Acme".RemoveQuotes());
            Assert.Equal("Acme", "Acme".RemoveQuotes());
        }
    }
}
