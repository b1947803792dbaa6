// Stand-in for the maker's toolkit (OHM.UnityToolkit.Inventory): counts kept by transaction unit type.
using System;
using System.Collections.Generic;

namespace OHM.UnityToolkit.Inventory
{
    /// <summary>
    /// A type of unit: equal to another of the same category and id, so a loaded type matches the
    /// predefined ones.
    /// </summary>
    [Serializable]
    public class TUTypeStrId<TCat>
    {
        public TCat category;
        public string id;

        public TUTypeStrId(TCat category, string id)
        {
            this.category = category;
            this.id = id;
        }

        public override bool Equals(object obj)
        {
            var other = obj as TUTypeStrId<TCat>;
            return other != null && EqualityComparer<TCat>.Default.Equals(category, other.category) && id == other.id;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(category, id);
        }
    }

    [Serializable]
    public class TransactionUnit<T>
    {
        public T type;
        public int count;

        public TransactionUnit(T type, int count)
        {
            this.type = type;
            this.count = count;
        }
    }

    [Serializable]
    public class TransactionUnitList<T>
    {
    }

    [Serializable]
    public class Inventory<T>
    {
        public List<TransactionUnit<T>> units = new List<TransactionUnit<T>>();

        public int GetCount(T type)
        {
            var unit = Find(type);
            return unit == null ? 0 : unit.count;
        }

        public void SetCount(T type, int count)
        {
            var unit = Find(type);
            if (unit == null)
            {
                units.Add(new TransactionUnit<T>(type, count));
            }
            else
            {
                unit.count = count;
            }
        }

        public void AddReward(T type, int count)
        {
            SetCount(type, GetCount(type) + count);
        }

        /// <summary>
        /// Takes the cost and returns true only when the count covers it; otherwise nothing changes.
        /// </summary>
        public bool PayCost(TransactionUnit<T> cost)
        {
            if (GetCount(cost.type) < cost.count)
            {
                return false;
            }

            AddReward(cost.type, -cost.count);
            return true;
        }

        private TransactionUnit<T> Find(T type)
        {
            return units.Find(u => u.type.Equals(type));
        }
    }
}
