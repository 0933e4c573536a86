/*
 * Fetches and keeps the GameStats component that RequireComponent guarantees is on the same
 * object.
 */
using UnityEngine;

namespace Core.Stats
{
    [RequireComponent(typeof(GameStats))]
    public class ArmorSender : MonoBehaviour
    {
        GameStats _gameStats;
    
        private void Start() {
            _gameStats = GetComponent<GameStats>();
        }
    }
}
