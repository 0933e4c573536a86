/*
 * Empty component with no behaviour: Start and Update do nothing.
 */
using UnityEngine;

public class LightHouseIsland : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
