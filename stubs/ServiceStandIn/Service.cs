// Stand-in for the hosted tracker service, a server that cannot be had here. An HttpListener on
// 127.0.0.1 that answers the REST API v5 calls and the OAuth sign-in page the client and the
// importer use, keeping what it is sent in memory (seeded from seed.json) and assigning the ids.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;

namespace ServiceStandIn
{
    /// <summary>
    /// The service, run in-process by tests or from Program. Requests are handled one at a time.
    /// </summary>
    public class Service : IDisposable
    {
        static readonly string[] ItemKinds = { "defects", "features", "tasks", "incidents" };
        static readonly string[] Resources =
        {
            "users", "security_roles", "picklists/priority", "picklists/status", "fields/custom", "projects",
            "releases", "defects", "features", "tasks", "incidents", "work_logs", "attachments", "customers", "contacts"
        };

        readonly HttpListener listener = new HttpListener();
        readonly object sync = new object();
        readonly Dictionary<string, List<JObject>> records = new Dictionary<string, List<JObject>>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, int> lastIds = new Dictionary<string, int>();
        /// <summary>
        /// Attachment id to the file's bytes.
        /// </summary>
        readonly Dictionary<int, byte[]> files = new Dictionary<int, byte[]>();
        /// <summary>
        /// Access token to user id.
        /// </summary>
        readonly Dictionary<string, int> tokens = new Dictionary<string, int>();
        /// <summary>
        /// Authorization code to the user id and the client id it was issued for.
        /// </summary>
        readonly Dictionary<string, KeyValuePair<int, string>> codes = new Dictionary<string, KeyValuePair<int, string>>();
        Thread thread;

        /// <summary>
        /// Listens on http://127.0.0.1:port/ once started. The seed defaults to the seed.json
        /// beside this assembly.
        /// </summary>
        public Service(int port, string seedPath = null)
        {
            BaseUrl = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(BaseUrl + "/");
            foreach (var resource in Resources)
            {
                records[resource] = new List<JObject>();
            }
            seedPath = seedPath ?? Path.Combine(Path.GetDirectoryName(typeof(Service).Assembly.Location), "seed.json");
            foreach (var property in JObject.Parse(File.ReadAllText(seedPath)).Properties())
            {
                records[property.Name] = property.Value.Children<JObject>().ToList();
                lastIds[property.Name] = records[property.Name].Select(record => (int)record["id"]).DefaultIfEmpty().Max();
            }
        }

        #region Properties
        /// <summary>
        /// e.g. "http://127.0.0.1:5099", without a trailing slash.
        /// </summary>
        public string BaseUrl { get; private set; }
        #endregion

        public void Start()
        {
            listener.Start();
            thread = new Thread(Listen) { IsBackground = true };
            thread.Start();
        }

        public void Stop()
        {
            if (listener.IsListening)
            {
                listener.Close();
                thread.Join(1000);
            }
        }

        public void Dispose()
        {
            Stop();
        }

        /// <summary>
        /// Copies of the records a resource holds (e.g. "users", "defects", "picklists/status"),
        /// for tests to assert on. Users keep their passwords here.
        /// </summary>
        public IList<JObject> Records(string resource)
        {
            lock (sync)
            {
                return records[resource].Select(record => (JObject)record.DeepClone()).ToList();
            }
        }

        /// <summary>
        /// The bytes posted for an attachment, or null when there is none with that id.
        /// </summary>
        public byte[] AttachmentFile(int id)
        {
            lock (sync)
            {
                byte[] file;
                return files.TryGetValue(id, out file) ? file : null;
            }
        }

        void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch
                {
                    // Thrown once the listener is closed.
                    return;
                }
                lock (sync)
                {
                    Handle(context);
                }
            }
        }

        void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var path = request.Url.AbsolutePath.Trim('/').ToLowerInvariant();
            int status = 200;
            JToken answer;
            try
            {
                if (path == "auth")
                {
                    SignIn(context);
                    return;
                }
                if (!path.StartsWith("api/v5/"))
                {
                    throw NotFound(path);
                }
                answer = Api(request.HttpMethod, path.Substring("api/v5/".Length), request.QueryString, ReadBody(request));
            }
            catch (Refusal refusal)
            {
                status = refusal.Status;
                answer = new JObject { { "error", refusal.Error }, { "error_description", refusal.Message } };
            }
            catch (Exception ex)
            {
                status = 500;
                answer = new JObject { { "error", "server_error" }, { "error_description", ex.Message } };
            }
            Write(context.Response, status, "application/json; charset=utf-8", answer.ToString(Formatting.None));
        }

        JToken Api(string method, string path, NameValueCollection query, byte[] body)
        {
            if (path == "oauth2/token" && method == "GET")
            {
                return Token(query);
            }
            var userId = Authenticate(query["access_token"]);
            if (path == "me" && method == "GET")
            {
                return Data(Public(Find("users", userId)));
            }

            // Routes are matched as e.g. "POST {kind}/{id}/attachments"; picklists/... and
            // fields/custom have no ids, so their whole path is the resource.
            var parts = path.Split('/');
            var resource = records.ContainsKey(path) ? path : parts[0];
            int id = 0;
            if (resource == parts[0] && parts.Length > 1 && (parts.Length > 3 || !int.TryParse(parts[1], out id)))
            {
                throw NotFound(path);
            }
            var route = method + " " + (ItemKinds.Contains(resource) ? "{kind}" : resource)
                + (resource != path ? "/{id}" : "") + (parts.Length == 3 && resource == parts[0] ? "/" + parts[2] : "");
            switch (route)
            {
                case "GET users":
                    return Data(Copies(records["users"].Select(Public)));
                case "GET security_roles":
                case "GET picklists/priority":
                case "GET picklists/status":
                case "GET fields/custom":
                case "GET projects":
                case "GET releases":
                case "GET {kind}":
                case "GET work_logs":
                case "GET contacts":
                    return Data(Copies(records[resource]));
                case "GET attachments/{id}":
                    return Data(Find(resource, id));
                case "GET customers":
                    return Data(Copies(records["customers"].Select(WithContacts)));
                case "POST users":
                    return PostUser(Json(body));
                case "POST projects":
                    return Data(Add(resource, Json(body), "sub_projects"));
                case "POST projects/{id}":
                    return UpdateProject(Find(resource, id), Json(body));
                case "POST releases":
                    return Data(Add(resource, Json(body), "sub_releases"));
                case "POST {kind}":
                    var item = Json(body)["item"] as JObject;
                    if (item == null)
                    {
                        throw new Refusal(400, "invalid_request", "The body must hold an item.");
                    }
                    item["item_type"] = resource;
                    return Data(Add(resource, item, "sub_items"));
                case "POST {kind}/{id}/attachments":
                    return PostAttachment(Find(resource, id), query, body);
                case "POST work_logs":
                    return Data(Add(resource, Json(body)));
                case "POST customers":
                    return PostCustomer(Json(body));
                case "POST contacts":
                    return PostContact(Json(body));
                case "DELETE users":
                    return DeleteUsers(query["ids"]);
                case "DELETE projects/{id}":
                    return DeleteProject(id, query["delete_items"]);
                case "DELETE releases/{id}":
                case "DELETE {kind}/{id}":
                case "DELETE work_logs/{id}":
                    return Data(Remove(resource, id));
                case "DELETE attachments/{id}":
                    files.Remove(id);
                    return Data(Remove(resource, id));
            }
            throw NotFound(path);
        }

        #region OAuth 2.0
        JToken Token(NameValueCollection query)
        {
            int userId;
            switch (query["grant_type"])
            {
                case "authorization_code":
                    var code = query["code"] ?? "";
                    KeyValuePair<int, string> issued;
                    if (!codes.TryGetValue(code, out issued) || issued.Value != query["client_id"])
                    {
                        throw new Refusal(400, "invalid_grant", "The authorization code is unknown, used already or issued to another client.");
                    }
                    codes.Remove(code);
                    userId = issued.Key;
                    break;
                case "password":
                    userId = CheckPassword(query["username"], query["password"]) ??
                        throw new Refusal(400, "invalid_grant", "The user name or password is wrong.");
                    break;
                default:
                    throw new Refusal(400, "unsupported_grant_type", "Grant types are authorization_code and password.");
            }
            var token = Guid.NewGuid().ToString("N");
            tokens[token] = userId;
            // The token answer is not wrapped in data.
            return new JObject { { "access_token", token } };
        }

        int Authenticate(string token)
        {
            int userId;
            if (token == null || !tokens.TryGetValue(token, out userId) || !records["users"].Any(user => (int)user["id"] == userId))
            {
                throw new Refusal(401, "invalid_token", "A valid access_token is required.");
            }
            return userId;
        }

        int? CheckPassword(string loginId, string password)
        {
            var user = records["users"].FirstOrDefault(record =>
                string.Equals((string)record["login_id"], loginId, StringComparison.OrdinalIgnoreCase) &&
                password != null && (string)record["password"] == password);
            return user == null ? null : (int?)user["id"];
        }

        /// <summary>
        /// GET shows the sign-in form; its POST redirects to redirect_uri, as given (it may lack a
        /// scheme), with code, or with error=access_denied on wrong credentials.
        /// </summary>
        void SignIn(HttpListenerContext context)
        {
            var query = context.Request.QueryString;
            if (context.Request.HttpMethod == "GET")
            {
                if (query["response_type"] != "code" || string.IsNullOrWhiteSpace(query["redirect_uri"]))
                {
                    Write(context.Response, 400, "text/plain; charset=utf-8", "response_type=code and redirect_uri are required.");
                    return;
                }
                var page = string.Format(
                    "<!DOCTYPE html><html><head><title>Sign in</title></head><body><form method=\"post\" action=\"/auth\">" +
                    "<input type=\"hidden\" name=\"client_id\" value=\"{0}\"><input type=\"hidden\" name=\"redirect_uri\" value=\"{1}\">" +
                    "<p><label>User name <input name=\"username\"></label></p>" +
                    "<p><label>Password <input name=\"password\" type=\"password\"></label></p>" +
                    "<p><button type=\"submit\">Sign in</button></p></form></body></html>",
                    HttpUtility.HtmlAttributeEncode(query["client_id"]), HttpUtility.HtmlAttributeEncode(query["redirect_uri"]));
                Write(context.Response, 200, "text/html; charset=utf-8", page);
                return;
            }
            var form = HttpUtility.ParseQueryString(Encoding.UTF8.GetString(ReadBody(context.Request)));
            var userId = CheckPassword(form["username"], form["password"]);
            string answer = "error=access_denied";
            if (userId != null)
            {
                var code = Guid.NewGuid().ToString("N");
                codes[code] = new KeyValuePair<int, string>(userId.Value, form["client_id"]);
                answer = "code=" + code;
            }
            var redirectUri = form["redirect_uri"] ?? "";
            context.Response.Redirect(redirectUri + (redirectUri.Contains("?") ? "&" : "?") + answer);
            context.Response.Close();
        }
        #endregion

        #region Resources
        JToken PostUser(JObject user)
        {
            foreach (var required in new[] { "login_id", "first_name", "email" })
            {
                if (string.IsNullOrWhiteSpace((string)user[required]))
                {
                    throw new Refusal(400, "invalid_request", required + " is required.");
                }
            }
            if (records["users"].Any(record => string.Equals((string)record["login_id"], (string)user["login_id"], StringComparison.OrdinalIgnoreCase)))
            {
                throw new Refusal(400, "invalid_request", "login_id " + user["login_id"] + " is taken.");
            }
            return Data(Public(Add("users", user)));
        }

        JToken DeleteUsers(string ids)
        {
            var users = (ids ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(id =>
                {
                    int value;
                    return int.TryParse(id, out value) ? Find("users", value) : throw NotFound("users/" + id);
                })
                .ToList();
            if (users.Count == 0)
            {
                throw new Refusal(400, "invalid_request", "ids is required.");
            }
            users.ForEach(user => records["users"].Remove(user));
            return Data(Copies(users.Select(Public)));
        }

        /// <summary>
        /// Only the posted fields that have a value change: the client posts its whole model, with
        /// nulls for what it does not mean to change.
        /// </summary>
        JToken UpdateProject(JObject project, JObject changes)
        {
            foreach (var property in changes.Properties())
            {
                if (property.Name != "id" && property.Name != "sub_projects" && property.Value.Type != JTokenType.Null)
                {
                    project[property.Name] = property.Value.DeepClone();
                }
            }
            KeepReferences(project);
            return Data(project);
        }

        JToken DeleteProject(int id, string deleteItems)
        {
            var project = Remove("projects", id);
            if (string.Equals(deleteItems, "true", StringComparison.OrdinalIgnoreCase))
            {
                foreach (var kind in ItemKinds)
                {
                    records[kind].RemoveAll(item => ReferenceId(item, "project") == id);
                }
            }
            return Data(project);
        }

        JToken PostAttachment(JObject item, NameValueCollection query, byte[] file)
        {
            var attachment = Add("attachments", new JObject
            {
                { "file_name", query["file_name"] },
                { "description", query["description"] },
                { "item", new JObject { { "id", item["id"] } } }
            });
            files[(int)attachment["id"]] = file;
            return Data(attachment);
        }

        /// <summary>
        /// Creates the customer and those of its posted contacts the service accepts, and answers
        /// the customer with the contacts created.
        /// </summary>
        JToken PostCustomer(JObject customer)
        {
            if (string.IsNullOrWhiteSpace((string)customer["name"]))
            {
                throw new Refusal(400, "invalid_request", "name is required.");
            }
            var contacts = customer["contacts"] as JArray;
            customer.Remove("contacts");
            Add("customers", customer);
            if (contacts != null)
            {
                foreach (var contact in contacts.OfType<JObject>().Where(Acceptable).ToList())
                {
                    contact["customer"] = new JObject { { "id", customer["id"] }, { "name", customer["name"] } };
                    Add("contacts", contact);
                }
            }
            return Data(WithContacts(customer));
        }

        JToken PostContact(JObject contact)
        {
            var customerId = ReferenceId(contact, "customer");
            if (customerId == null || !records["customers"].Any(customer => (int)customer["id"] == customerId))
            {
                throw new Refusal(400, "invalid_request", "The contact's customer does not exist.");
            }
            if (!Acceptable(contact))
            {
                throw new Refusal(400, "invalid_request", "A contact needs an email, a first name or a last name.");
            }
            return Data(Add("contacts", contact));
        }

        /// <summary>
        /// The one rule for contacts: something to know them by.
        /// </summary>
        static bool Acceptable(JObject contact)
        {
            return new[] { "email", "first_name", "last_name" }.Any(name => !string.IsNullOrWhiteSpace((string)contact[name]));
        }

        JObject WithContacts(JObject customer)
        {
            var answer = (JObject)customer.DeepClone();
            answer["contacts"] = Copies(records["contacts"].Where(contact => ReferenceId(contact, "customer") == (int)customer["id"]));
            return answer;
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Stores a record under a new id. Nested children (sub_projects, ...) are not records:
        /// the client posts them separately with their parent.
        /// </summary>
        JObject Add(string resource, JObject record, string children = null)
        {
            if (children != null)
            {
                record.Remove(children);
            }
            KeepReferences(record);
            // The four item kinds share one run of ids, so an item's id alone names it.
            var run = ItemKinds.Contains(resource) ? "items" : resource;
            var id = lastIds.ContainsKey(run) ? lastIds[run] + 1 : 1;
            lastIds[run] = id;
            record.Remove("id");
            record.AddFirst(new JProperty("id", id));
            records[resource].Add(record);
            return record;
        }

        JObject Find(string resource, int id)
        {
            return records[resource].FirstOrDefault(record => (int)record["id"] == id) ?? throw NotFound(resource + "/" + id);
        }

        JObject Remove(string resource, int id)
        {
            var record = Find(resource, id);
            records[resource].Remove(record);
            return record;
        }

        /// <summary>
        /// Nested records (a parent, a project, roles, ...) are kept as references, {id, name},
        /// the way the service links records: the client posts whole models there.
        /// </summary>
        static void KeepReferences(JToken token)
        {
            foreach (var child in token.Children().ToList())
            {
                var value = child is JProperty ? ((JProperty)child).Value : child;
                var nested = value as JObject;
                if (nested != null && nested["id"] != null && nested["id"].Type == JTokenType.Integer)
                {
                    var reference = new JObject { { "id", nested["id"] } };
                    if (nested["name"] != null && nested["name"].Type != JTokenType.Null)
                    {
                        reference["name"] = nested["name"];
                    }
                    value.Replace(reference);
                }
                else if (value is JContainer)
                {
                    KeepReferences(value);
                }
            }
        }

        static int? ReferenceId(JObject record, string name)
        {
            return (record[name] as JObject)?["id"]?.Value<int?>();
        }

        /// <summary>
        /// A user as the service shows it: without the password.
        /// </summary>
        static JObject Public(JObject user)
        {
            var answer = (JObject)user.DeepClone();
            answer.Remove("password");
            return answer;
        }

        static JArray Copies(IEnumerable<JObject> list)
        {
            return new JArray(list.Select(record => record.DeepClone()));
        }

        static JObject Data(JToken data)
        {
            return new JObject { { "data", data.DeepClone() } };
        }

        static JObject Json(byte[] body)
        {
            try
            {
                // Dates stay the strings they were sent as.
                using (var reader = new JsonTextReader(new StringReader(Encoding.UTF8.GetString(body))) { DateParseHandling = DateParseHandling.None })
                {
                    var json = JToken.ReadFrom(reader) as JObject;
                    if (json != null)
                    {
                        return json;
                    }
                }
            }
            catch (JsonException)
            {
            }
            throw new Refusal(400, "invalid_request", "The body must be a JSON object.");
        }

        static byte[] ReadBody(HttpListenerRequest request)
        {
            using (var memory = new MemoryStream())
            {
                request.InputStream.CopyTo(memory);
                return memory.ToArray();
            }
        }

        static void Write(HttpListenerResponse response, int status, string contentType, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        static Refusal NotFound(string path)
        {
            return new Refusal(404, "not_found", "Nothing at " + path + ".");
        }

        /// <summary>
        /// A call the service refuses, answered with an error body and a 4xx status.
        /// </summary>
        class Refusal : Exception
        {
            public Refusal(int status, string error, string description)
                : base(description)
            {
                Status = status;
                Error = error;
            }

            public int Status { get; private set; }

            public string Error { get; private set; }
        }
        #endregion
    }
}
