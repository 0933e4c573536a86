/*
 * Two-state Show/Hide enums for a building panel's height and its UI visibility; Show is 0.
 */
using SharedLogic;
using SharedLogic.ConcreteSharedLogic.Items;
using UI;
using UnityEngine;

namespace SimpleUI
{
    public enum BuildingPanelHeight
    {
        Show,
        Hide
    }

    public enum BuildingUIState
    {
        Show,
        Hide
    }
}
