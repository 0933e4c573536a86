/*
 * On start, deactivates every assigned object and then activates one of them at random.
 */
using UnityEngine;

namespace Core.Weapons
{
    public class WeaponRandomizer : MonoBehaviour
    {
        [SerializeField]
        private GameObject[] _weapons;

        // Start is called before the first frame update
        private void Start()
        {
            for (int i = 0; i < _weapons.Length; i++)
            {
                _weapons[i].SetActive(false);
            }
            // Integer Random.Range excludes its upper bound, so every index can be picked.
            _weapons[Random.Range(0, _weapons.Length)].SetActive(true);
        }
    }
}
