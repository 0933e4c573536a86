/*
 * Weapon strike settings, serializable so Unity can store them inside a component that holds them.
 */
using System;
using UnityEngine;

namespace Core.Weapons
{
    /// <summary>
    /// Параметры удара оружием.
    /// </summary>
    [Serializable]
    public class AttackStats
    {
        public float AttackWidth;
        public float AttackLength;
        public LayerMask AttackLayer;
        public float Damage;
    }
}
