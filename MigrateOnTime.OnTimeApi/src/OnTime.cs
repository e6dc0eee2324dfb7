/*
 * Wraps a versioned REST API for a migration run. Each entity kind has a Get that reads a list, a
 * Post that sends one source record and records the created record against the source ExternalId
 * in the repository, and a Delete that removes the record from the API and from the repository.
 * Post methods resolve references through earlier mappings, so dependencies must be uploaded
 * first: users before worklogs, projects and releases before items, items before worklogs and
 * attachments. The instance also holds the token, a per-second call counter, and cached security
 * roles and custom fields. Url must be set before any repository access, and ItemsTypesMapping
 * before any item, worklog or attachment is posted.
 */
using MigrateOnTime.OnTimeApi.Helpers;
using MigrateOnTime.OnTimeApi.Models;
using MigrateOnTime.OnTimeApi.Repository;
using MigrateOnTime.Utility.Extensions;
using Newtonsoft.Json;
using Ninject;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;

namespace MigrateOnTime.OnTimeApi
{
    public class OnTime
    {
        /// <summary>
        /// Length of the throttling window used by VerifyApiLimit and the pause it takes when the
        /// window is full.
        /// </summary>
        readonly TimeSpan ONE_SECOND = TimeSpan.FromSeconds(1);
        /// <summary>
        /// Stores the link between each source ExternalId and the Id created by the API. Insert,
        /// GetByExternalId and DeleteById reach it, and each of them calls ValidateKey first.
        /// </summary>
        IRepository repository;
        int maxApiCallsPerSecond;

        /// <summary>
        /// Start of the current throttling window and the number of calls counted in it. Only
        /// VerifyApiLimit changes them after construction.
        /// </summary>
        DateTime lastApiCall;
        int totalApiCalls;

        /// <summary>
        /// Caches loaded on first use by SetUpUser and SetUpItem. They are loaded again whenever
        /// they are empty.
        /// </summary>
        IEnumerable<SecurityRole> securityRoles;
        IEnumerable<CustomField> customFields;

        string url;
        #region Properties
        public string UserName { get; set; }

        public string Url
        {
            get
            {
                return url;
            }
            set
            {
                if (value != null && value.EndsWith("/"))
                {
                    value = value.Remove(value.Length - 1, 1);
                }
                url = value;
            }
        }

        public string ClientId { get; set; }

        public string ClientSecret { get; set; }

        public string AccessToken { get; set; }

        /// <summary>
        /// Left out of Json.NET serialization, like ItemsTypesMapping below.
        /// </summary>
        [JsonIgnore]
        public bool HasToken
        {
            get
            {
                return AccessToken != null;
            }
        }

        /// <summary>
        /// Read by GetItemType, so it must be set before posting items, worklogs or attachments. If
        /// it is null, the LINQ Where call throws, and the Post method turns that into an invalid
        /// result.
        /// </summary>
        [JsonIgnore]
        public IEnumerable<ItemType> ItemsTypesMapping { get; set; }
        #endregion

        /// <summary>
        /// A null repository is resolved through NinjectConfig, so callers may pass null to get the
        /// configured binding.
        /// </summary>
        public OnTime(IRepository repository)
        {
            if (repository == null)
            {
                repository = NinjectConfig.Get<IRepository>();
            }
            this.repository = repository;

            maxApiCallsPerSecond = 25;
            // The first throttling window is counted from construction, not from the first
            // request.
            lastApiCall = DateTime.Now;
            totalApiCalls = 0;
            // A missing or non-numeric setting keeps the default of 25.
            int configured;
            if (int.TryParse(ConfigurationManager.AppSettings["maxApiCallsPerSecond"], out configured))
            {
                maxApiCallsPerSecond = configured;
            }
            // Keeps a margin of three calls below the configured limit. For example, a setting of
            // 25 gives 22 calls per window.
            maxApiCallsPerSecond = maxApiCallsPerSecond - 3;
            // A configured limit of 3 or lower would leave zero or fewer calls per window after
            // the margin is taken off, so the limit is raised to 1.
            if (maxApiCallsPerSecond < 1)
            {
                maxApiCallsPerSecond = 1;
            }
        }

        #region OAuth 2.0
        /// <summary>
        /// Builds the authorization-code grant and hands it to ObtainAccessToken, which adds the
        /// client credentials and stores the token it gets back.
        /// </summary>
        public string ObtainAccessTokenFromAuthorizationCode(string code, string redirectUri, ScopeEnum scope)
        {
            var parameters = new Dictionary<string, object>
            {
                { "grant_type", "authorization_code" },
                { "code", code },
                { "redirect_uri", redirectUri},
                { "scope", scope.GetDescription() }
            };
            return ObtainAccessToken(parameters);
        }

        /// <summary>
        /// Builds the password grant. As with the code grant, the returned token is kept in
        /// AccessToken and sent with every later request.
        /// </summary>
        public string ObtainAccessTokenFromUsernamePassword(string username, string password, ScopeEnum scope)
        {
            var parameters = new Dictionary<string, object>
            {
                { "grant_type", "password" },
                { "username", username },
                { "password", password },
                { "scope", scope.GetDescription() }
            };
            return ObtainAccessToken(parameters);
        }
        #endregion

        #region Me
        /// <summary>
        /// Like every Get and Post here, VerifyApiLimit runs after the request, so a full window
        /// delays the next call rather than this one.
        /// </summary>
        public User GetMe()
        {
            var meResponse = Get<DataResponse<User>>("me");
            var me = meResponse.Data;
            VerifyApiLimit();
            return me;
        }
        #endregion

        #region Security Roles
        public IEnumerable<SecurityRole> GetSecurityRoles()
        {
            var securityRolesResponse = Get<DataResponse<IEnumerable<SecurityRole>>>("security_roles");
            var securityRoles = securityRolesResponse.Data;
            VerifyApiLimit();
            return securityRoles;
        }

        /// <summary>
        /// Posts roles one at a time through PostList. By default it stops after the first result
        /// whose Result is not successful.
        /// </summary>
        public IEnumerable<SecurityRole> PostSecurityRoles(IEnumerable<SecurityRole> securityRoles, bool returnOnFirstError = true)
        {
            return PostList(securityRoles, PostSecurityRole, returnOnFirstError);
        }

        /// <summary>
        /// Sends no request. It only records that the source ExternalId maps to the Id the caller
        /// already put on the role, so the caller must set Id to the target role's Id.
        /// VerifyApiLimit still counts it as a call.
        /// </summary>
        public SecurityRole PostSecurityRole(SecurityRole securityRole)
        {
            try
            {
                var newSecurityRole = new SecurityRole
                {
                    Id = securityRole.Id
                };
                newSecurityRole.ExternalId = securityRole.ExternalId;

                Insert(newSecurityRole);

                VerifyApiLimit();
                return newSecurityRole;
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing Url from ValidateKey or a repository error,
                // becomes a placeholder that carries the ExternalId and the exception message.
                return GetInvalid<SecurityRole>(securityRole.ExternalId, ex);
            }
        }
        #endregion

        #region Priorities
        public IEnumerable<Priority> GetPriorities()
        {
            var prioritiesResponse = Get<DataResponse<IEnumerable<Priority>>>("picklists/priority");
            var priorities = prioritiesResponse.Data;
            VerifyApiLimit();
            return priorities;
        }

        public IEnumerable<Priority> PostPriorities(IEnumerable<Priority> priorities, bool returnOnFirstError = true)
        {
            return PostList(priorities, PostPriority, returnOnFirstError);
        }

        /// <summary>
        /// Like PostSecurityRole, this only records the mapping from ExternalId to the Id the
        /// caller provides. No priority is created in the API.
        /// </summary>
        public Priority PostPriority(Priority priority)
        {
            try
            {
                var newPriority = new Priority
                {
                    Id = priority.Id
                };
                newPriority.ExternalId = priority.ExternalId;

                Insert(newPriority);

                VerifyApiLimit();
                return newPriority;
            }
            catch (Exception ex)
            {
                return GetInvalid<Priority>(priority.ExternalId, ex);
            }
        }

        /// <summary>
        /// Returns null when HasAny reports no elements. Otherwise it returns one entry per input,
        /// and a null input gives a null entry.
        /// </summary>
        public IEnumerable<Priority> DeletePriorities(IEnumerable<Priority> priorities)
        {
            if (!priorities.HasAny())
            {
                return null;
            }
            var result = new List<Priority>();
            priorities.ForEach(priority =>
            {
                result.Add(DeletePriority(priority));
            });
            return result;
        }

        /// <summary>
        /// Removes only the repository mapping and sends no API request. A priority without an Id
        /// is returned unchanged, but it is still counted by VerifyApiLimit.
        /// </summary>
        public Priority DeletePriority(Priority priority)
        {
            if (priority == null)
            {
                return null;
            }
            if (priority.Id != null)
            {
                DeleteById<Priority>(priority);
            }
            VerifyApiLimit();
            return priority;
        }
        #endregion

        #region Status
        public IEnumerable<Status> GetStatuses()
        {
            var statusesResponse = Get<DataResponse<IEnumerable<Status>>>("picklists/status");
            var statuses = statusesResponse.Data;
            VerifyApiLimit();
            return statuses;
        }

        public IEnumerable<Status> PostStatuses(IEnumerable<Status> statuses, bool returnOnFirstError = true)
        {
            return PostList(statuses, PostStatus, returnOnFirstError);
        }

        /// <summary>
        /// Records a mapping from the source status to the Id supplied by the caller. No request is
        /// sent.
        /// </summary>
        public Status PostStatus(Status status)
        {
            try
            {
                var newStatus = new Status
                {
                    Id = status.Id
                };
                newStatus.ExternalId = status.ExternalId;

                Insert(newStatus);

                VerifyApiLimit();
                return newStatus;
            }
            catch (Exception ex)
            {
                return GetInvalid<Status>(status.ExternalId, ex);
            }
        }

        public IEnumerable<Status> DeleteStatuses(IEnumerable<Status> statuses)
        {
            if (!statuses.HasAny())
            {
                return null;
            }
            var result = new List<Status>();
            statuses.ForEach(status =>
            {
                result.Add(DeleteStatus(status));
            });
            return result;
        }

        /// <summary>
        /// Like DeletePriority, this only touches the repository.
        /// </summary>
        public Status DeleteStatus(Status status)
        {
            if (status == null)
            {
                return null;
            }
            if (status.Id != null)
            {
                DeleteById<Status>(status);
            }
            VerifyApiLimit();
            return status;
        }
        #endregion

        #region Custom Fields
        /// <summary>
        /// SetUpItem uses the result to turn mapped custom field Ids into field names.
        /// </summary>
        public IEnumerable<CustomField> GetCustomFields()
        {
            var customFieldsResponse = Get<DataResponse<IEnumerable<CustomField>>>("fields/custom");
            var customFields = customFieldsResponse.Data;
            VerifyApiLimit();
            return customFields;
        }

        public IEnumerable<CustomField> PostCustomFields(IEnumerable<CustomField> customFields, bool returnOnFirstError = true)
        {
            return PostList(customFields, PostCustomField, returnOnFirstError);
        }

        /// <summary>
        /// Records the source field's ExternalId against the Id supplied by the caller. SetUpItem
        /// later looks up this mapping by using each custom field key of an item as an ExternalId.
        /// </summary>
        public CustomField PostCustomField(CustomField customField)
        {
            try
            {
                var newCustomField = new CustomField
                {
                    Id = customField.Id
                };
                newCustomField.ExternalId = customField.ExternalId;

                Insert(newCustomField);

                VerifyApiLimit();
                return newCustomField;
            }
            catch (Exception ex)
            {
                return GetInvalid<CustomField>(customField.ExternalId, ex);
            }
        }

        public IEnumerable<CustomField> DeleteCustomFields(IEnumerable<CustomField> customFields)
        {
            if (!customFields.HasAny())
            {
                return null;
            }
            var result = new List<CustomField>();
            customFields.ForEach(customField =>
            {
                result.Add(DeleteCustomField(customField));
            });
            return result;
        }

        /// <summary>
        /// Removes only the repository mapping for the field.
        /// </summary>
        public CustomField DeleteCustomField(CustomField customField)
        {
            if (customField == null)
            {
                return null;
            }
            if (customField.Id != null)
            {
                DeleteById<CustomField>(customField);
            }
            VerifyApiLimit();
            return customField;
        }
        #endregion

        #region Users
        public IEnumerable<User> GetUsers()
        {
            var usersResponse = Get<DataResponse<IEnumerable<User>>>("users");
            var users = usersResponse.Data;
            VerifyApiLimit();
            return users;
        }

        /// <summary>
        /// Reads the same users endpoint as GetUsers but deserializes each entry as
        /// UserSecurityRole. Returning that as IEnumerable&lt;User&gt; requires UserSecurityRole to
        /// derive from User.
        /// </summary>
        public IEnumerable<User> GetUsersSecurityRoles()
        {
            var usersResponse = Get<DataResponse<IEnumerable<UserSecurityRole>>>("users");
            var users = usersResponse.Data;
            VerifyApiLimit();
            return users;
        }

        public IEnumerable<User> PostUsers(IEnumerable<User> users, bool returnOnFirstError = true)
        {
            return PostList(users, PostUser, returnOnFirstError);
        }

        /// <summary>
        /// A user with a blank ExternalId yields null, and PostList leaves null results out of its
        /// result list.
        /// </summary>
        public User PostUser(User user)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(user.ExternalId))
                {
                    return null;
                }
                user = SetUpUser(user);

                User newUser;
                // A user whose ExternalId is "admin", in any case, is not posted. The prepared
                // source object is reused and given Id 1, so it maps to the existing record with
                // that Id.
                if (user.ExternalId.ToLower() == "admin")
                {
                    newUser = user;
                }
                else{
                    newUser =Post<DataResponse<User>>("users", user).Data;
                }
                if (user.ExternalId.ToLower() == "admin")
                {
                    newUser.Id = 1;
                }
                newUser.ExternalId = user.ExternalId;

                try
                {
                    // If the mapping cannot be stored, the remote user is removed again so that no
                    // unmapped user is left behind. The rethrown exception reaches the outer catch
                    // and becomes an invalid result.
                    Insert(newUser);
                }
                catch
                {
                    DeleteUser(newUser);
                    throw new Exception(string.Format("Unable to insert user {0}", newUser.LoginId));
                }

                VerifyApiLimit();
                return newUser;
            }
            catch (Exception ex)
            {
                return GetInvalid<User>(user.ExternalId, ex);
            }
        }

        public IEnumerable<User> DeleteUsers(IEnumerable<User> users)
        {
            if (!users.HasAny())
            {
                return null;
            }
            var result = new List<User>();
            users.ForEach(user =>
            {
                result.Add(DeleteUser(user));
            });
            return result;
        }

        /// <summary>
        /// The user with Id 1 is never deleted through the API, which matches the admin mapping
        /// made in PostUser. Its repository mapping is still removed.
        /// </summary>
        public User DeleteUser(User user)
        {
            if (user == null)
            {
                return null;
            }
            if (user.Id != null)
            {
                if (user.Id != null && user.Id != 1)
                {
                    // Users are deleted through the collection endpoint with an "ids" parameter,
                    // not through users/{id} like the other kinds.
                    Delete("users", new Dictionary<string, object>() { { "ids", user.Id } });
                }
                DeleteById<User>(user);
            }
            VerifyApiLimit();
            return user;
        }
        #endregion

        #region Projects
        public IEnumerable<Project> GetProjects()
        {
            var projectResponse = Get<DataResponse<IEnumerable<Project>>>("projects");
            var projects = projectResponse.Data;
            VerifyApiLimit();
            return projects;
        }

        public IEnumerable<Project> PostProjects(IEnumerable<Project> projects, Project parent = null, bool returnOnFirstError = true)
        {
            return PostList(projects, parent, PostProject, returnOnFirstError);
        }

        /// <summary>
        /// When a parent is passed, it is the record just returned by the API, so it already
        /// carries the new Id.
        /// </summary>
        public Project PostProject(Project project, Project parent = null)
        {
            try
            {
                if (parent != null)
                {
                    project.Parent = parent;
                }
                // A project without release settings defaults to inheriting releases.
                project = SetUpProject(project);
                var newProject = Post<DataResponse<Project>>("projects", project).Data;
                newProject.ExternalId = project.ExternalId;

                Insert(newProject);

                // Children are posted only after the parent is created and mapped, and the new
                // project is passed as their parent. A child failure stops its siblings by
                // default, but it does not mark the parent as failed.
                newProject.SubProjects = PostProjects(project.SubProjects, newProject);

                VerifyApiLimit();
                return newProject;
            }
            catch (Exception ex)
            {
                return GetInvalid<Project>(project.ExternalId, ex);
            }
        }

        public IEnumerable<Project> DeleteProjects(IEnumerable<Project> projects)
        {
            if (!projects.HasAny())
            {
                return null;
            }
            var result = new List<Project>();
            projects.ForEach(project =>
            {
                result.Add(DeleteProject(project));
            });
            return result;
        }

        /// <summary>
        /// Deletes depth-first: sub-projects are removed before their parent. The API call sets
        /// delete_items to true, and the repository mapping is removed last.
        /// </summary>
        public Project DeleteProject(Project project)
        {
            if (project == null)
            {
                return null;
            }
            if (project.Id != null)
            {
                project.SubProjects = DeleteProjects(project.SubProjects);
                Delete("projects", project.Id.Value, new Dictionary<string, object> { { "delete_items", true } });

                DeleteById<Project>(project);
            }
            VerifyApiLimit();
            return project;
        }

        /// <summary>
        /// Sends the update as a POST to projects/{id}, for example projects/7. A project without
        /// an Id is not sent and yields null.
        /// </summary>
        public Project UpdateProject(Project project)
        {
            if (!project.Id.HasValue)
            {
                return null;
            }
            var projectFromApi = Post<DataResponse<Project>>(string.Format("projects/{0}", project.Id), project).Data;
            VerifyApiLimit();
            return projectFromApi;
        }
        #endregion

        #region Releases
        public IEnumerable<Release> GetReleases()
        {
            var releaseResponse = Get<DataResponse<IEnumerable<Release>>>("releases");
            var releases = releaseResponse.Data;
            VerifyApiLimit();
            return releases;
        }

        public IEnumerable<Release> PostReleases(IEnumerable<Release> releases, Release parent = null, bool returnOnFirstError = true)
        {
            return PostList(releases, parent, PostRelease, returnOnFirstError);
        }

        /// <summary>
        /// SetUpRelease turns the associated projects and the parent into mapped Ids before the
        /// release is posted.
        /// </summary>
        public Release PostRelease(Release release, Release parent = null)
        {
            try
            {
                if (parent != null)
                {
                    release.Parent = parent;
                }
                release = SetUpRelease(release);
                var newRelease = Post<DataResponse<Release>>("releases", release).Data;
                newRelease.ExternalId = release.ExternalId;

                Insert(newRelease);

                // Only top-level releases are bound to projects. Each associated project is
                // updated with release access that does not inherit and lists this new release as
                // its bound release. Sub-releases are posted with the new release as parent.
                if (release.Parent == null)
                {
                    release.AssociatedProjects.ForEach(project =>
                    {
                        UpdateProject(new Project
                        {
                            Id = project.Id,
                            Releases = new ReleaseAccess
                            {
                                Inherits = false,
                                BoundReleases = new List<Release>{
                                    new Release
                                    {
                                        // Only the Id of the new release is sent in the binding.
                                        Id = newRelease.Id
                                    }
                                }
                            }
                        });
                    });
                }

                newRelease.SubReleases = PostReleases(release.SubReleases, newRelease);

                VerifyApiLimit();
                return newRelease;
            }
            catch (Exception ex)
            {
                return GetInvalid<Release>(release.ExternalId, ex);
            }
        }

        public IEnumerable<Release> DeleteReleases(IEnumerable<Release> releases)
        {
            if (!releases.HasAny())
            {
                return null;
            }
            var result = new List<Release>();
            releases.ForEach(release =>
            {
                result.Add(DeleteRelease(release));
            });
            return result;
        }

        /// <summary>
        /// Deletes sub-releases before the release itself, then removes the mapping.
        /// </summary>
        public Release DeleteRelease(Release release)
        {
            if (release == null)
            {
                return null;
            }
            if (release.Id != null)
            {
                release.SubReleases = DeleteReleases(release.SubReleases);
                Delete("releases", release.Id.Value);

                DeleteById<Release>(release);
            }
            VerifyApiLimit();
            return release;
        }
        #endregion

        #region Items
        /// <summary>
        /// Makes four requests, each counted by VerifyApiLimit, and concatenates them in a fixed
        /// order: defects, features, tasks, incidents.
        /// </summary>
        public IEnumerable<Item> GetItems()
        {
            var defects = Get<DataResponse<IEnumerable<Item>>>("defects").Data;
            VerifyApiLimit();
            var features = Get<DataResponse<IEnumerable<Item>>>("features").Data;
            VerifyApiLimit();
            var tasks = Get<DataResponse<IEnumerable<Item>>>("tasks").Data;
            VerifyApiLimit();
            var incidents = Get<DataResponse<IEnumerable<Item>>>("incidents").Data;
            VerifyApiLimit();
            return defects.Concat(features).Concat(tasks).Concat(incidents);
        }

        public IEnumerable<Item> PostItems(IEnumerable<Item> items, Item parent = null, bool returnOnFirstError = true)
        {
            return PostList(items, parent, PostItem, returnOnFirstError);
        }

        public Item PostItem(Item item, Item parent = null)
        {
            try
            {
                // A child item takes its parent's type instead of its own, so sub-items are posted
                // to the same endpoint as their parent.
                var itemType = GetItemType(item.ItemTypeId);
                if (parent != null)
                {
                    itemType = GetItemType(parent.ItemTypeId);
                }
                // Items whose ItemTypeId has no entry in ItemsTypesMapping (NotAssigned) or is
                // marked Ignore are skipped by returning null.
                if (itemType == ItemTypeEnum.NotAssigned || itemType == ItemTypeEnum.Ignore)
                {
                    return null;
                }
                if (parent != null)
                {
                    item.Parent = parent;
                }
                item = SetUpItem(item);
                // The type's description is used as the endpoint, and the item is wrapped in an
                // ItemRequest body.
                var newItem = Post<DataResponse<Item>>(itemType.GetDescription(), new ItemRequest { Item = item }).Data;
                newItem.ExternalId = item.ExternalId;
                // The source ItemTypeId is copied back onto the created item. When this item
                // becomes the parent in the recursive PostItems call, the type lookup for its
                // children reads that value.
                newItem.ItemTypeId = item.ItemTypeId;

                Insert(newItem);

                newItem.SubItems = PostItems(item.SubItems, newItem);

                VerifyApiLimit();
                return newItem;
            }
            catch (Exception ex)
            {
                return GetInvalid<Item>(item.ExternalId, ex);
            }
        }

        public IEnumerable<Item> DeleteItems(IEnumerable<Item> items)
        {
            if (!items.HasAny())
            {
                return null;
            }
            var result = new List<Item>();
            items.ForEach(item =>
            {
                result.Add(DeleteItem(item));
            });
            return result;
        }

        /// <summary>
        /// Deletes sub-items first, then calls the endpoint named by the item's ItemType string
        /// with the item Id, then removes the mapping.
        /// </summary>
        public Item DeleteItem(Item item)
        {
            if (item == null)
            {
                return null;
            }
            if (item.Id != null)
            {
                item.SubItems = DeleteItems(item.SubItems);
                Delete(item.ItemType, item.Id.Value);

                DeleteById<Item>(item);
            }
            VerifyApiLimit();
            return item;
        }
        #endregion

        #region Worklogs
        public IEnumerable<Worklog> GetWorklogs()
        {
            var worklogResponse = Get<DataResponse<IEnumerable<Worklog>>>("work_logs");
            var worklogs = worklogResponse.Data;
            VerifyApiLimit();
            return worklogs;
        }

        public IEnumerable<Worklog> PostWorklogs(IEnumerable<Worklog> worklogs, bool returnOnFirstError = true)
        {
            return PostList(worklogs, PostWorklog, returnOnFirstError);
        }

        public Worklog PostWorklog(Worklog worklog)
        {
            try
            {
                // The type is taken from the source item's ItemTypeId, or from its parent's,
                // before SetUpWorklog replaces the item with its mapped record.
                var itemType = GetItemType(worklog.Item.ItemTypeId);
                if (worklog.Item.Parent != null)
                {
                    itemType = GetItemType(worklog.Item.Parent.ItemTypeId);
                }
                if (itemType == ItemTypeEnum.NotAssigned || itemType == ItemTypeEnum.Ignore)
                {
                    return null;
                }
                worklog = SetUpWorklog(worklog);
                // Logs whose user has no mapping are skipped by returning null, so users must be
                // uploaded first. The in-memory repository answers null for such a user.
                if (worklog.User?.Id == null)
                {
                    return null;
                }
                // Fills an empty ItemType on the mapped item with the lowercase type description.
                // If the item had no mapping, Item is null here, and the exception becomes an
                // invalid result.
                if (string.IsNullOrWhiteSpace(worklog.Item.ItemType))
                {
                    worklog.Item.ItemType = itemType.GetDescription().ToLower();
                }
                // The worklog is posted to its own endpoint, not under the item. The created log
                // is mapped like every other kind.
                var newWorklog = Post<DataResponse<Worklog>>("work_logs", worklog).Data;
                newWorklog.ExternalId = worklog.ExternalId;

                Insert(newWorklog);

                VerifyApiLimit();
                return newWorklog;
            }
            catch (Exception ex)
            {
                return GetInvalid<Worklog>(worklog.ExternalId, ex);
            }
        }

        public IEnumerable<Worklog> DeleteWorklogs(IEnumerable<Worklog> worklogs)
        {
            if (!worklogs.HasAny())
            {
                return null;
            }
            var result = new List<Worklog>();
            worklogs.ForEach(worklog =>
            {
                result.Add(DeleteWorklog(worklog));
            });
            return result;
        }

        public Worklog DeleteWorklog(Worklog worklog)
        {
            if (worklog == null)
            {
                return null;
            }
            if (worklog.Id != null)
            {
                Delete("work_logs", worklog.Id.Value);

                DeleteById<Worklog>(worklog);
            }
            VerifyApiLimit();
            return worklog;
        }
        #endregion

        #region Attachments
        /// <summary>
        /// Deserializes the response directly as an Attachment, not inside a DataResponse wrapper
        /// as the other Get methods do.
        /// </summary>
        public Attachment GetAttachmentById(int id)
        {
            var attachment = Get<Attachment>(string.Format("attachments/{0}", id));
            VerifyApiLimit();
            return attachment;
        }

        public IEnumerable<Attachment> PostAttachments(IEnumerable<Attachment> attachments, bool returnOnFirstError = true)
        {
            return PostList(attachments, PostAttachment, returnOnFirstError);
        }

        public Attachment PostAttachment(Attachment attachment)
        {
            try
            {
                var itemType = GetItemType(attachment.Item.ItemTypeId);
                if (attachment.Item.Parent != null)
                {
                    itemType = GetItemType(attachment.Item.Parent.ItemTypeId);
                }
                if (itemType == ItemTypeEnum.NotAssigned || itemType == ItemTypeEnum.Ignore)
                {
                    return null;
                }
                attachment = SetUpAttachment(attachment);
                // Posts under the mapped item. For example, a type description of "defects" and an
                // item Id of 42 give "defects/42/attachments".
                var endpoint = string.Format("{0}/{1}/attachments", itemType.GetDescription(), attachment.Item.Id);
                var parameters = new Dictionary<string, object>
                {
                    { "file_name", attachment.FileName },
                    { "description", attachment.Description }
                };
                // The raw attachment Data is the request body. The file name and description
                // travel as request parameters through BuildRequest.
                var newAttachment = Post<DataResponse<Attachment>>(endpoint, attachment.Data, parameters).Data;
                newAttachment.ExternalId = attachment.ExternalId;

                Insert(newAttachment);

                VerifyApiLimit();
                return newAttachment;
            }
            catch (Exception ex)
            {
                return GetInvalid<Attachment>(attachment.ExternalId, ex);
            }
        }

        public IEnumerable<Attachment> DeleteAttachments(IEnumerable<Attachment> attachments)
        {
            if (!attachments.HasAny())
            {
                return null;
            }
            var result = new List<Attachment>();
            attachments.ForEach(attachment =>
            {
                result.Add(DeleteAttachment(attachment));
            });
            return result;
        }

        /// <summary>
        /// Deletes the attachment through its own endpoint by Id, then removes its mapping.
        /// </summary>
        public Attachment DeleteAttachment(Attachment attachment)
        {
            if (attachment == null)
            {
                return null;
            }
            if (attachment.Id != null)
            {
                Delete("attachments", attachment.Id.Value);

                DeleteById<Attachment>(attachment);
            }
            VerifyApiLimit();
            return attachment;
        }
        #endregion

        #region Customers
        public IEnumerable<Company> GetCustomers()
        {
            var customersResponse = Get<DataResponse<IEnumerable<Company>>>("customers");
            var customers = customersResponse.Data;
            VerifyApiLimit();
            return customers;
        }

        public IEnumerable<Company> PostCustomers(IEnumerable<Company> companies, bool returnOnFirstError = true)
        {
            return PostList(companies, PostCustomer, returnOnFirstError);
        }

        public Company PostCustomer(Company company)
        {
            try
            {
                // The response is read as CompanyResponse but is stored and returned as Company,
                // so the repository keeps it under the Company type.
                var newCustomer = Post<DataResponse<CompanyResponse>>("customers", company).Data;
                newCustomer.ExternalId = company.ExternalId;

                Insert<Company>(newCustomer);

                VerifyApiLimit();
                return newCustomer;
            }
            catch (Exception ex)
            {
                return GetInvalid<Company>(company.ExternalId, ex);
            }
        }
        #endregion

        #region Contacts
        public IEnumerable<Contact> GetContacts()
        {
            var contactsResponse = Get<DataResponse<IEnumerable<Contact>>>("contacts");
            var contacts = contactsResponse.Data;
            VerifyApiLimit();
            return contacts;
        }

        public IEnumerable<Contact> PostContacts(IEnumerable<Contact> contacts, bool returnOnFirstError = true)
        {
            return PostList(contacts, PostContact, returnOnFirstError);
        }

        /// <summary>
        /// Sends the contact unchanged, with no reference lookup, and maps the created record.
        /// </summary>
        public Contact PostContact(Contact contact)
        {
            try
            {
                var newContact = Post<DataResponse<Contact>>("contacts", contact).Data;
                newContact.ExternalId = contact.ExternalId;

                Insert(newContact);

                VerifyApiLimit();
                return newContact;
            }
            catch (Exception ex)
            {
                return GetInvalid<Contact>(contact.ExternalId, ex);
            }
        }
        #endregion

        public void BeginUpload()
        {

        }

        public void EndUpload()
        {
            // Discards the mappings recorded by Insert during the run.
            repository.DeleteAll();
        }

		#region Helper Methods

		/// <summary>
		/// Adds the client credentials to the grant parameters and requests the token with a GET.
		/// If a token is already set, BuildRequest also adds it as access_token.
		/// </summary>
		string ObtainAccessToken(IDictionary<string, object> parameters)
        {
            parameters.Append(new Dictionary<string, object>
            {
                { "client_id", ClientId },
                { "client_secret", ClientSecret }
            });

            var response = Get<AuthResponse>("oauth2/token", parameters);

            // Stores the token so that BuildRequest sends it with every later request, and returns
            // it.
            return AccessToken = response.AccessToken;
        }

        /// <summary>
        /// Counts calls in a window of one second measured on the local clock. If more than a
        /// second has passed since the window started, a new window starts with a count of 1.
        /// Otherwise the count rises, and when it reaches the limit the thread sleeps for one
        /// second and a new window starts. For example, with a limit of 22, the 22nd call inside
        /// one window sleeps. Calls that end in an exception skip this step and are not counted.
        /// </summary>
        void VerifyApiLimit()
        {
            var elapsed = (DateTime.Now - lastApiCall);
            if (elapsed > ONE_SECOND)
            {
                lastApiCall = DateTime.Now;
                totalApiCalls = 1;
            }
            else
            {
                totalApiCalls++;
                if (totalApiCalls >= maxApiCallsPerSecond && elapsed <= ONE_SECOND)
                {
                    Thread.Sleep(ONE_SECOND);
                    lastApiCall = DateTime.Now;
                    totalApiCalls = 1;
                }
            }
        }

        /// <summary>
        /// Returns NotAssigned when no entry matches. If several entries share the Id, the first
        /// one wins.
        /// </summary>
        ItemTypeEnum GetItemType(int itemTypeId)
        {
            var itemType = ItemsTypesMapping.Where(itemMap => itemMap.Id == itemTypeId);
            if (!itemType.HasAny())
            {
                return ItemTypeEnum.NotAssigned;
            }
            return itemType.FirstOrDefault().Type;
        }

        /// <summary>
        /// Posts the items one by one in source order. It returns null for an empty source. Null
        /// results, such as skipped items, are left out and do not stop the loop. With
        /// returnOnFirstError set, the partial list is returned as soon as a result is not
        /// successful, and that failed result is the last entry.
        /// </summary>
        IEnumerable<T> PostList<T>(IEnumerable<T> source, Func<T, T> post, bool returnOnFirstError = true)
            where T : BaseModel
        {
            if (!source.HasAny())
            {
                return null;
            }
            var result = new List<T>();
            foreach (var item in source)
            {
                var newItem = post(item);
                if (newItem != null)
                {
                    result.Add(newItem);
                    if (returnOnFirstError && !newItem.Result.Successful)
                    {
                        return result;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Same as the overload above, but passes the same parent to each call. The recursive Post
        /// methods use it for sub-projects, sub-releases and sub-items.
        /// </summary>
        IEnumerable<T> PostList<T>(IEnumerable<T> source, T parent, Func<T, T, T> post, bool returnOnFirstError = true)
            where T : BaseModel
        {
            if (!source.HasAny())
            {
                return null;
            }
            var result = new List<T>();
            foreach (var item in source)
            {
                var newItem = post(item, parent);
                if (newItem != null)
                {
                    result.Add(newItem);
                    if (returnOnFirstError && !newItem.Result.Successful)
                    {
                        return result;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Builds a placeholder that carries only the source ExternalId and the exception message,
        /// so callers can report the failure against the source record.
        /// </summary>
        T GetInvalid<T>(string externalId, Exception ex)
            where T : BaseModel, new()
        {
            return new T
            {
                ExternalId = externalId,
                Result = new Result
                {
                    Successful = false,
                    ErrorMessage = ex.Message
                }
            };
        }

        #region Requests
        T Get<T>(string resource, IDictionary<string, object> parameters = null)
        {
            var webRequest = BuildRequest(resource, parameters);
            return webRequest.Get<T, ErrorResponse>();
        }

        T Post<T>(string resource, object content, IDictionary<string, object> parameters = null)
        {
            var webRequest = BuildRequest(resource, parameters);
            return webRequest.Post<T, ErrorResponse>(content);
        }

        void Delete(string resource, IDictionary<string, object> parameters = null)
        {
            var webRequest = BuildRequest(resource, parameters);
            webRequest.Delete<object, ErrorResponse>();
        }

        /// <summary>
        /// Appends the Id as a path segment. For example, "releases" and 5 give "releases/5".
        /// </summary>
        void Delete(string resource, int id, IDictionary<string, object> parameters = null)
        {
            var webRequest = BuildRequest(resource + "/" + id, parameters);
            webRequest.Delete<object, ErrorResponse>();
        }

        WebRequest BuildRequest(string resource, IDictionary<string, object> parameters = null)
        {
            if (parameters == null)
            {
                parameters = new Dictionary<string, object>();
            }
            if (AccessToken != null)
            {
                parameters.Add("access_token", AccessToken);
            }
            var uriBuilder = new UriBuilder(Url + "/api/v5/" + resource);
            uriBuilder.AddParameters(parameters);
            return WebRequest.Create(uriBuilder.ToString());
        }
        #endregion

        #region Set Ups
        User SetUpUser(User user)
        {
            // A user without roles gets the first cached role whose name contains "migration", in
            // any case. If no such role exists, the array holds a single null.
            if (!user.SecurityRoles.HasAny())
            {
                if (!securityRoles.HasAny())
                {
                    securityRoles = GetSecurityRoles();
                }
                user.SecurityRoles = new SecurityRole[]{
                    securityRoles.Where(role => role.Name.ToLower().Contains("migration")).FirstOrDefault()
                };
            }
            // A missing last name is sent as an empty string.
            if (user.LastName == null)
            {
                user.LastName = string.Empty;
            }
            return user;
        }

        Project SetUpProject(Project project)
        {
            if (project.Releases == null)
            {
                project.Releases = new ReleaseAccess
                {
                    Inherits = true
                };
            }
            return project;
        }

        /// <summary>
        /// Resolves each associated project's Id through the repository. Because GetByExternalId
        /// returns null when there is no mapping, an unmapped project makes .Id throw, and
        /// PostRelease turns that into an invalid result.
        /// </summary>
        Release SetUpRelease(Release release)
        {
            release.AssociatedProjects.ForEach(project =>
            {
                project.Id = GetByExternalId(project).Id;
            });
            release.Parent = GetByExternalId(release.Parent);
            return release;
        }

        /// <summary>
        /// References that already carry an Id pass through unchanged, and the others are replaced
        /// by their mapped records. Missing dates become 1899-01-01.
        /// </summary>
        Item SetUpItem(Item item)
        {
            item.Project = GetByExternalId(item.Project);
            item.Parent = GetByExternalId(item.Parent);
            item.AssignedTo = GetByExternalId(item.AssignedTo);
            item.Release = GetByExternalId(item.Release);
            item.Priority = GetByExternalId(item.Priority);
            item.Status = GetByExternalId(item.Status);

            item.CompletionDate = SetDate(item.CompletionDate);
            item.DueDate = SetDate(item.DueDate);
            item.StartDate = SetDate(item.StartDate);
            item.ReportedDate = SetDate(item.ReportedDate);

            if (!customFields.HasAny())
            {
                customFields = GetCustomFields();
            }
            var newCustomFields = new Dictionary<string, object>();
            // Each key is a source ExternalId of a custom field. It is mapped to the target field
            // Id, and the target field's Name becomes the new key. Null values and unmapped keys
            // are dropped. If two keys map to the same field, Dictionary.Add throws, and the item
            // is reported as invalid.
            foreach (var key in item.CustomFields.Keys)
            {
                if (item.CustomFields[key] != null)
                {
                    var mapping = GetByExternalId(new CustomField { ExternalId = key });

                    // The in-memory repository answers null for a field it has no mapping of.
                    var foundCustomField = customFields.Where(cf => cf.Id == mapping?.Id);

                    if (foundCustomField.HasAny())
                    {
                        var customField = foundCustomField.FirstOrDefault();
                        newCustomFields.Add(customField.Name, item.CustomFields[key]);
                    }
                }
            }
            // Clears the caller's dictionary in place. When nothing was mapped, the item keeps
            // that empty dictionary.
            item.CustomFields.Clear();
            if (newCustomFields.Count > 0)
            {
                item.CustomFields = newCustomFields;
            }
            return item;
        }

        Worklog SetUpWorklog(Worklog worklog)
        {
            worklog.User = GetByExternalId(worklog.User);
            worklog.Item = GetByExternalId(worklog.Item);
            return worklog;
        }

        Attachment SetUpAttachment(Attachment attachment)
        {
            attachment.Item = GetByExternalId(attachment.Item);
            return attachment;
        }
        #endregion

        T Insert<T>(T model)
            where T : BaseModel
        {
            ValidateKey();
            // A null model is returned as it is, without storing anything.
            return model == null ? model : repository.Insert(model);
        }

        T GetByExternalId<T>(T model)
            where T : BaseModel
        {
            ValidateKey();
            // Models that already carry an Id are treated as resolved and are not looked up, and
            // null stays null.
            return model == null || model.Id != null ? model : repository.GetByExternalId(model);
        }

        T DeleteById<T>(T model)
            where T : BaseModel
        {
            ValidateKey();
            // Only models with an Id are removed from the repository.
            return model == null || model.Id == null ? model : repository.DeleteById(model);
        }

        /// <summary>
        /// Every repository access needs a Url. The repository Key is set from Url only while the
        /// Key is null, so changing Url later does not change the Key.
        /// </summary>
        void ValidateKey()
        {
            if(string.IsNullOrWhiteSpace(Url))
            {
                throw new ArgumentException("No value has been assigned to Url");
            }
            if(repository.Key == null)
            {
                repository.Key = Url;
            }
        }

        DateTime? SetDate(DateTime? date)
        {
            // The fixed date stands in for every missing date in SetUpItem.
            return date == null ? DateTime.Parse("1899-01-01 00:00:00.000") : date;
        }
        #endregion
    }
}
