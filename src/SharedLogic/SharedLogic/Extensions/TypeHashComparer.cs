/*
 * Orders types by descending hash of their ToString name, as used when SharedLogicCore sorts its
 * available types; equal hashes return 0.
 */
using System;
using System.Collections.Generic;

namespace SharedLogic.Extensions
{
    public class TypeHashComparer : IComparer<Type>
    {
        public int Compare(Type x, Type y)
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
