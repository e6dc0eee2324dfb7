namespace MigrateOnTime.OnTimeApi.Models
{
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A defect, feature, task or incident.
    /// </summary>
    public class Item : BaseModel
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// The source item type, looked up in ItemsTypesMapping.
        /// </summary>
        [JsonProperty("item_type_id")]
        public int ItemTypeId { get; set; }

        /// <summary>
        /// The service's resource for the item's kind, e.g. "defects".
        /// </summary>
        [JsonProperty("item_type")]
        public string ItemType { get; set; }

        [JsonProperty("project")]
        public Project Project { get; set; }

        [JsonProperty("parent")]
        public Item Parent { get; set; }

        [JsonProperty("assigned_to")]
        public User AssignedTo { get; set; }

        [JsonProperty("release")]
        public Release Release { get; set; }

        [JsonProperty("priority")]
        public Priority Priority { get; set; }

        [JsonProperty("status")]
        public Status Status { get; set; }

        [JsonProperty("completion_date")]
        public DateTime? CompletionDate { get; set; }

        [JsonProperty("due_date")]
        public DateTime? DueDate { get; set; }

        [JsonProperty("start_date")]
        public DateTime? StartDate { get; set; }

        [JsonProperty("reported_date")]
        public DateTime? ReportedDate { get; set; }

        /// <summary>
        /// Values keyed by custom field; posted under the service field's Name. Empty, not null, on a new item.
        /// </summary>
        [JsonProperty("custom_fields")]
        public IDictionary<string, object> CustomFields { get; set; } = new Dictionary<string, object>();

        [JsonProperty("sub_items")]
        public IEnumerable<Item> SubItems { get; set; }
    }
}
