/*
 * Makes a weighted random pick from a list of units. Dice draws a number in [0, total weight) and
 * walks the units, adding their weights, until the running sum exceeds the draw. AddUnit ignores a
 * unit already in the list by Equals, so no unit is counted twice.
 */
using System;
using System.Collections.Generic;

namespace GALMEZA
{
    public abstract class AbstractDiceTable<T> : IDiceTable<T>
        where T : IDiceUnit
    {
        readonly private List<T> _units = new List<T>();
        static Random _random = new Random();

        protected AbstractDiceTable()
        {
        }

        public IEnumerable<T> Units
        {
            get
            {
                return _units;
            }
        }

        /// <summary>
        /// Weights 1 and 3 give a total of 4; a draw of 2.5 passes the first unit (sum 1) and picks
        /// the second (sum 4). With no units the loop never runs and default(T) is returned.
        /// </summary>
        public T Dice()
        {
            T result; result = default(T);

            float randomValue = GetRandomValue(GetTotalWeight());

            float sum = 0;
            foreach (T item in Units)
            {
                sum += item.Weight;
                if (randomValue < sum)
                {
                    result = item;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Subclasses can override this to supply the draw; the base uses one Random shared by the
        /// table type.
        /// </summary>
        protected virtual float GetRandomValue(float totalWeight)
        {
            return _random.NextFloat(0, totalWeight);
        }

        float GetTotalWeight()
        {
            float sum = 0;
            foreach (T item in Units)
            {
                sum += item.Weight;
            }

            return sum;
        }

        public void AddUnit(T unit)
        {
            if (!_units.Contains(unit))
            {
                _units.Add(unit);
            }
        }

        public void RemoveUnit(T unit)
        {
            _units.Remove(unit);
        }
    }
}
