using UnityEngine;

namespace Core.Character
{
    public class AnimContainParam
    {
        public static bool ContainsParam(Animator anim, int paramID)
        {
            foreach (var t in anim.parameters)
                if (t.nameHash == paramID)
                    return true;

            return false;
        }
    }
}
