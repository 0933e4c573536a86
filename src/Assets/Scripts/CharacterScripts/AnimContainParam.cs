/*
 * An extension method that scans the Animator's parameters in order. It returns true at the first
 * one whose name hash matches and false if none match.
 */
using UnityEngine;

namespace Core.Character
{
    public static class AnimContainParam
    {
        public static bool ContainsParam(this Animator anim, int paramID)
        {
            foreach (var t in anim.parameters)
                if (t.nameHash == paramID)
                    return true;

            return false;
        }
    }
}
