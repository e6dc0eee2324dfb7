/*
 * Names one CSV header column by its zero-based position and its text. Equality uses both values,
 * so two Column objects built from the same header entry match.
 */
namespace MigrateOnTime.WPF.Importer.Models
{
    using System;

    public class Column : IEquatable<Column>
    {
        public int Index { get; set; }

        public string Name { get; set; }

        public bool Equals(Column other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Both parts must match, e.g. (0, Email) equals another (0, Email) but not (1, Email).
            return Index.Equals(other.Index) && Name.Equals(other.Name);
        }

        public override bool Equals(object obj)
        {
            var c = obj as Column;

            return c != null && this.Equals(c);
        }

        public override int GetHashCode()
        {
            // The hash combines the same two fields that Equals compares, so equal columns hash
            // alike.
            return Index.GetHashCode() ^ Name.GetHashCode();
        }

        public static bool operator ==(Column first, Column second)
        {
            // Casting to object keeps these null checks from calling this operator again.
            // object.Equals then returns true only when both are null.
            if ((object)first == null || (object)second == null)
            {
                return object.Equals(first, second);
            }

            return first.Equals(second);
        }

        public static bool operator !=(Column first, Column second)
        {
            if (first == null || second == null)
            {
                return !object.Equals(first, second);
            }

            return !first.Equals(second);
        }
    }
}
