/*
 * Fills an island pop-up from the island definitions and lets the player either close it or glide
 * the camera to that island.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class EventIslandShow : PopUp
{
    [SerializeField]
    private Image _islandImage;
    [SerializeField]
    private TextMeshProUGUI _islandName;
    [SerializeField]
    private TextMeshProUGUI _islandDescription;

    [SerializeField]
    private Button _showIsland;
    [SerializeField]
    private Button _closeWindow;
    public void ShowIsland(string islandName)
    {
        // Looks up the definition whose Id equals the given name; the same string also finds the
        // island's transform in TravelManager.
        var island = ConcreteSharedLogic.src.Items.Definitions.GetAll<SharedLogic.ConcreteSharedLogic.src.Items.Island>().Find(x => x.Id == islandName);

        _islandName.text = GameLocalization.Localize(island.GetNameKey());
        _islandDescription.text = GameLocalization.Localize(island.GetDescriptionKey());

        // Clearing first stops listeners from earlier ShowIsland calls from piling up, so a click
        // acts only for the latest island.
        _showIsland.onClick.RemoveAllListeners();
        _showIsland.onClick.AddListener(() =>
        {
            CameraMover.Instance.SetPositionToMove(TravelManager.instance.GetIslandTrans(islandName).position);
            DisableWindow();
        });


        _closeWindow.onClick.RemoveAllListeners();
        _closeWindow.onClick.AddListener(DisableWindow);

        _islandImage.sprite = island.LoadIslandSprite();
        ShowWindow();
    }
}
