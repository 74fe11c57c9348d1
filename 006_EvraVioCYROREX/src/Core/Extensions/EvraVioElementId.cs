/*
 * An immutable wrapper around an int id, with equality, hashing and ordering based only on Id, so
 * it can be used as a dictionary key or sorted.
 */
using System;

namespace EvraVio.CYROREX.Core.Extensions
{
    public readonly struct EvraVioElementId : IComparable<EvraVioElementId>
    {
        public EvraVioElementId(int id)
        {
            Id = id;
        }
        public int Id { get; }

        public override string ToString()
        {
            return Id.ToString();
        }

        public override bool Equals(object obj)
        {
            if (obj is EvraVioElementId elementId) return Equals(elementId);

            return false;
        }

        public bool Equals(EvraVioElementId other) => Id == other.Id;

        /// <summary>
        /// The int itself is the hash code, which matches Equals comparing only Id.
        /// </summary>
        public override int GetHashCode() => Id;

        public int CompareTo(EvraVioElementId other) => Id.CompareTo(other.Id);
    }
}
