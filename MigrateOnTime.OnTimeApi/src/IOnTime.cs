/*
 * Declares the write side of a migration target. A caller first obtains an access token, either
 * from an authorization code and redirect URI or from a user name and password, each with a
 * requested ScopeEnum value. It then gets, posts and deletes each kind of record. Most kinds come
 * in a single and a batch form, and projects, releases and items take an optional parent.
 */
namespace MigrateOnTime.OnTimeApi
{
    using System.Collections.Generic;

    using MigrateOnTime.OnTimeApi.Helpers;
    using MigrateOnTime.OnTimeApi.Models;

    public interface IOnTime
    {
        string UserName { get; set; }

        string Url { get; set; }

        string ClientId { get; set; }

        string ClientSecret { get; set; }

        string AccessToken { get; set; }

        /// <summary>
        /// Reports whether a token is held, as opposed to IsAuthenticated on the source side.
        /// </summary>
        bool HasToken { get; }

        /// <summary>
        /// Item types the implementer consults when posting items; it is settable so the caller
        /// supplies it before uploading.
        /// </summary>
        IEnumerable<ItemType> ItemsTypesMapping { get; set; }

        /// <summary>
        /// BeginUpload and EndUpload are paired calls that bracket a run of posts.
        /// </summary>
        void BeginUpload();

        void EndUpload();

        /// <summary>
        /// ScopeEnum is a flags type, so several scopes can be requested in one call by combining
        /// them with |.
        /// </summary>
        string ObtainAccessTokenFromAuthorizationCode(string code, string redirectUri, ScopeEnum scope);

        string ObtainAccessTokenFromUsernamePassword(string username, string password, ScopeEnum scope);

        User GetMe();

        IEnumerable<SecurityRole> GetSecurityRoles();

        /// <summary>
        /// Security roles can be read and posted but have no delete members.
        /// </summary>
        IEnumerable<SecurityRole> PostSecurityRoles(IEnumerable<SecurityRole> securityRoles);

        SecurityRole PostSecurityRole(SecurityRole securityRole);


        IEnumerable<Priority> GetPriorities();

        IEnumerable<Priority> PostPriorities(IEnumerable<Priority> priorities);

        Priority PostPriority(Priority priority);

        IEnumerable<Priority> DeletePriorities(IEnumerable<Priority> priorities);

        Priority DeletePriority(Priority priority);

        IEnumerable<Status> GetStatuses();

        IEnumerable<Status> PostStatuses(IEnumerable<Status> statuses);

        Status PostStatus(Status status);

        IEnumerable<Status> DeleteStatuses(IEnumerable<Status> statuses);

        Status DeleteStatus(Status status);

        IEnumerable<CustomField> GetCustomFields();

        IEnumerable<CustomField> PostCustomFields(IEnumerable<CustomField> customFields);

        CustomField PostCustomField(CustomField customField);

        IEnumerable<CustomField> DeleteCustomFields(IEnumerable<CustomField> customFields);

        CustomField DeleteCustomField(CustomField customField);

        IEnumerable<User> GetUsers();

        /// <summary>
        /// Returns users rather than roles, so a caller gets each user together with role data.
        /// </summary>
        IEnumerable<User> GetUsersSecurityRoles();

        IEnumerable<User> PostUsers(IEnumerable<User> users);

        User PostUser(User user);

        IEnumerable<User> DeleteUsers(IEnumerable<User> users);

        User DeleteUser(User user);

        IEnumerable<Project> GetProjects();

        /// <summary>
        /// parent defaults to null; when given, each project is posted under it, and the same
        /// pattern holds for releases and items.
        /// </summary>
        IEnumerable<Project> PostProjects(IEnumerable<Project> projects, Project parent = null);

        Project PostProject(Project project, Project parent = null);

        /// <summary>
        /// Projects alone have an update member besides post and delete.
        /// </summary>
        Project UpdateProject(Project project);

        IEnumerable<Project> DeleteProjects(IEnumerable<Project> projects);

        Project DeleteProject(Project project);

        IEnumerable<Release> GetReleases();

        IEnumerable<Release> PostReleases(IEnumerable<Release> releases, Release parent = null);

        Release PostRelease(Release release, Release parent = null);

        IEnumerable<Release> DeleteReleases(IEnumerable<Release> releases);

        Release DeleteRelease(Release release);

        IEnumerable<Item> GetItems();

        IEnumerable<Item> PostItems(IEnumerable<Item> items, Item parent = null);

        Item PostItem(Item item, Item parent = null);

        IEnumerable<Item> DeleteItems(IEnumerable<Item> items);

        Item DeleteItem(Item item);

        IEnumerable<Worklog> GetWorklogs();

        IEnumerable<Worklog> PostWorklogs(IEnumerable<Worklog> worklogs);

        Worklog PostWorklog(Worklog worklog);

        IEnumerable<Worklog> DeleteWorklogs(IEnumerable<Worklog> worklogs);

        Worklog DeleteWorklog(Worklog worklog);

        /// <summary>
        /// Attachments are fetched one at a time by numeric id, unlike the other kinds, which have
        /// a list getter.
        /// </summary>
        Attachment GetAttachmentById(int id);

        IEnumerable<Attachment> PostAttachments(IEnumerable<Attachment> attachments);

        Attachment PostAttachment(Attachment attachment);

        IEnumerable<Attachment> DeleteAttachments(IEnumerable<Attachment> attachments);

        Attachment DeleteAttachment(Attachment attachment);
    }
}
