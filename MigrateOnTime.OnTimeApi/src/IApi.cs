/*
 * Declares the read side of a source API. A caller authenticates with a user name and password,
 * then fetches lookup lists, users, projects and releases, and per-project items, worklogs and
 * attachments. An attachment's content comes back as a stream.
 */
namespace MigrateOnTime.OnTimeApi
{
    using System.Collections.Generic;
    using System.IO;
    using MigrateOnTime.OnTimeApi.Models;

    public interface IApi
    {
        string UserName { get; set; }

        string Url { get; set; }

        string AccessToken { get; set; }

        bool IsAuthenticated { get; }

        bool Authenticate(string username, string password);

        IEnumerable<ItemType> GetItemsTypes();

        IEnumerable<SecurityRole> GetSecurityRoles();

        /// <summary>
        /// includeInactive defaults to true, so a call without arguments asks for inactive users as
        /// well.
        /// </summary>
        IEnumerable<User> GetUsers(bool includeInactive = true);

        IEnumerable<Priority> GetPriorities();

        IEnumerable<Status> GetStatuses();

        IEnumerable<CustomField> GetCustomFields();

        /// <summary>
        /// The startAt and maxResults parameters here and below default to 0 and 50.
        /// </summary>
        IEnumerable<Project> GetProjects(int startAt = 0, int maxResults = 50);

        Project GetProject(string projectId);

        IEnumerable<Release> GetReleases(int startAt = 0, int maxResults = 50);

        IEnumerable<Release> GetReleasesByProject(string projectId, int startAt = 0, int maxResults = 50);

        IEnumerable<Item> GetItemsByProject(string projectId, int startAt = 0, int maxResults = 50);

        IEnumerable<Worklog> GetWorklogsByProject(string projectId, int startAt = 0, int maxResults = 50);

        IEnumerable<Attachment> GetAttachmentsByProject(string projectId, int startAt = 0, int maxResults = 50);

        /// <summary>
        /// Takes an Attachment already returned by GetAttachmentsByProject and yields its content.
        /// </summary>
        Stream GetAttachment(Attachment attachment);
    }
}
