/*
 * Reads users from the CSV whose path and header columns are saved under "filename" and "columns",
 * as LoadFileController saves them, and uses the Column picks saved under firstname, lastname,
 * email and loginid to fill each User. A FileHelpers record class is built at run time with one
 * trimmed string field per saved column. The file is read into a DataTable, skipping the header
 * and empty lines, and each row yields a User with empty role and note lists.
 */
namespace MigrateOnTime.WPF.Importer.Utility
{
    using System.Collections.Generic;
    using System.Linq;
    using FileHelpers.Dynamic;
    using MigrateOnTime.MVC.Controllers;
    using MigrateOnTime.WPF.Importer.Models;

    public static class FileHelper
    {
        /// <summary>
        /// This is an iterator method, so nothing is read until enumeration starts, and each new
        /// enumeration reads the file again and makes new User objects.
        /// </summary>
        public static IEnumerable<User> GetUsersFromFile(IDataController controller)
        {
            var filename = controller.Get<string>("filename");
            var columns = controller.Get<List<Column>>("columns");

            var first = controller.Get<Column>("firstname");
            var last = controller.Get<Column>("lastname");
            var email = controller.Get<Column>("email");
            var loginId = controller.Get<Column>("loginid");

            var fileHelper = new DelimitedClassBuilder("Users", ",")
            {
                IgnoreFirstLines = 1,
                IgnoreEmptyLines = true
            };

            foreach (var column in columns)
            {
                // Fields are added in the saved column order, so DataTable column positions line
                // up with the Column.Index values used below.
                fileHelper.AddField("_Field" + column.Index, typeof(string))
                        .TrimMode = FileHelpers.TrimMode.Both;
            }

            var engine = new FileHelpers.FileHelperEngine(fileHelper.CreateRecordClass());
            var data = engine.ReadFileAsDT(filename);

            for (int i = 0; i < data.Rows.Count; i++)
            {
                var user = new User
                {
                    FirstName = (string)data.Rows[i][first.Index],
                    LastName = (string)data.Rows[i][last.Index],
                    Email = (string)data.Rows[i][email.Index],
                    LoginId = (string)data.Rows[i][loginId.Index],
                    SecurityRoles = new List<SecurityRole>(),
                    Notes = new List<string>()
                };

                yield return user;
            }
        }
    }
}
