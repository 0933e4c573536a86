/*
 * Orders methods by descending ComputeHash value; methods with equal hashes, such as overloads
 * sharing a name, compare as 0 and keep no fixed order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace SharedLogic.Extensions
{
    public class MethodHashComparer : IComparer<MethodInfo>
    {
        public int Compare(MethodInfo x, MethodInfo y)
        {
            if (x.ComputeHash() > y.ComputeHash())
            {
                return -1;
            }

            if (y.ComputeHash() > x.ComputeHash())
            {
                return 1;
            }

            return 0;
        }
    }
}
