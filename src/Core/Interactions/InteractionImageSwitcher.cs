/*
 * Shows an icon for whichever interaction is currently selected. Start builds a lookup from icon
 * type to sprite out of the serialized list. Update polls AbstractInteraction.CurrentSelected
 * every frame and falls back to the default sprite when nothing is selected or the icon type has
 * no entry.
 */
using System;
using System.Collections.Generic;
using Core.Interactions;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
class InteractionImage
{
    public Sprite _interactionSprite;
    public IconInteractionType _InteractionType;
}
public class InteractionImageSwitcher : MonoBehaviour
{
    [SerializeField]
    private InteractionImage _defaultInteraction;
    [SerializeField]
    private List<InteractionImage> _interactionImages;
    [SerializeField]
    private Image _interactionImage;

    private AbstractInteraction _currentInteraction;
    
    private Dictionary<IconInteractionType, Sprite> _cachedImages = new Dictionary<IconInteractionType, Sprite>();
    
    private void Start()
    {
        foreach (var interactionImage in _interactionImages)
        {
            // Indexer assignment means that for a duplicate icon type in the list, the sprite of
            // the last entry wins.
            _cachedImages[interactionImage._InteractionType] = interactionImage._interactionSprite;
        }
    }

    private void Update()
    {
        _currentInteraction = AbstractInteraction.CurrentSelected;
        if(_currentInteraction == null ||!_cachedImages.ContainsKey(_currentInteraction._currentIconInteraction))
        {
            _interactionImage.sprite = _defaultInteraction._interactionSprite;
            return;
        }

        _interactionImage.sprite = _cachedImages[_currentInteraction._currentIconInteraction];
    }
}
