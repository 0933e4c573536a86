/*
 * Value-type bundle of enemy name, type, damage done, target health and show time.
 */
using UnityEngine;

namespace SimpleUI
{
    internal struct DamageInfo
    {
        public float TimeStartShow;
        public string NameOfEnemy;
        public float TargetNormalizedHp;
        public float DamageDone;
        public EnemyType TypeOfEnemy;
    }
}
