/*
 * One second after Start, gives this object's WeaponChanger a weapon name picked at random from
 * _weapons.
 */
using Core.Weapons;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class EnemyWeapon : MonoBehaviour
{
    [SerializeField] private string[] _weapons;

    private WeaponChanger _changer;

    private IEnumerator Start()
    {
        yield return new WaitForSeconds(1);

        _changer = GetComponent<WeaponChanger>();
        // Random.Range with int bounds excludes the upper bound, so the index always stays in
        // range.
        _changer.SetNewWeapon(_weapons[UnityEngine.Random.Range(0, _weapons.Length)]);
    }
}
