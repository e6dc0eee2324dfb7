/*
 * Keeps models in memory, in one list per model type. Insert replaces any entry with the same
 * ExternalId. Lookups return null when nothing matches, unlike the SQL store's empty instance. Key
 * is stored but no method reads it.
 */
namespace MigrateOnTime.OnTimeApi.Repository
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using MigrateOnTime.OnTimeApi.Models;

    public class InMemoryRepository : IRepository
    {
        /// <summary>
        /// Lists hold the very instances passed to Insert, so later changes to those objects show
        /// in lookups.
        /// </summary>
        private Dictionary<Type, List<object>> objects = new Dictionary<Type, List<object>>();

        public string Key { get; set; }

        private void CreateContainer<T>()
        {
            if (!this.objects.ContainsKey(typeof(T)))
            {
                this.objects.Add(typeof(T), new List<object>());
            }
        }

        /// <summary>
        /// Matches on ExternalId, removes only the first match, and returns it, or null if none
        /// matched.
        /// </summary>
        private BaseModel RemoveModel(BaseModel model, IList<object> list)
        {
            var result = list
                .Where(x => ((BaseModel)x).ExternalId == model.ExternalId)
                .FirstOrDefault();

            if (result != null)
            {
                list.Remove(result);
            }

            return (BaseModel)result;
        }

        public T Insert<T>(T model)
            where T : BaseModel
        {
            this.CreateContainer<T>();

            // Removing first gives replace semantics: inserting ExternalId "X" twice leaves one
            // entry, the later model.
            this.RemoveModel(model, this.objects[typeof(T)]);
            this.objects[typeof(T)].Add(model);
            return model;
        }

        public T GetById<T>(T model) where T : BaseModel
        {
            if (!this.objects.ContainsKey(typeof(T)))
            {
                return null;
            }

            // Id is compared as a nullable, so a model with no Id matches the first stored model
            // that also has none.
            return (T)this.objects[typeof(T)]
                .Where(x => ((BaseModel)x).Id == model.Id)
                .FirstOrDefault();
        }

        public T GetByExternalId<T>(T model) where T : BaseModel
        {
            if (!this.objects.ContainsKey(typeof(T)))
            {
                return null;
            }

            return (T)this.objects[typeof(T)]
                .Where(x => ((BaseModel)x).ExternalId == model.ExternalId)
                .FirstOrDefault();
        }

        public T DeleteById<T>(T model) where T : BaseModel
        {
            // Deletes by ExternalId through RemoveModel, despite the name. If no model of this
            // type was ever inserted, the dictionary indexer throws KeyNotFoundException.
            return (T)this.RemoveModel(model, this.objects[typeof(T)]);
        }

        public bool DeleteAll()
        {
            // Drops the lists for every type at once.
            this.objects.Clear();
            return true;
        }
    }
}
