/*
 * Fills one resource slot with an icon, optional counter text and an optional rarity frame. Only
 * the icon-only overload hides the background and counter; the others leave their visibility
 * unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ResourceUIElement : MonoBehaviour
{
    [SerializeField] private Image _rarityImage;
    [SerializeField] private Image _itemImage;
    [SerializeField] private Image _backGround;
    [SerializeField] private TextMeshProUGUI _counterText;

    public void Init(Sprite image, Sprite raritySprite = null) {
        _itemImage.sprite = image;
        _backGround.enabled = false;
        _counterText.enabled = false;
        InitRarity(raritySprite);
    }

    public void Init(Sprite image, string text, Sprite raritySprite = null) {
        _itemImage.sprite = image;
        _counterText.text = text;
        InitRarity(raritySprite);
    }

    public void Init(string text, Sprite raritySprite = null) {
        _counterText.text = text;
        InitRarity(raritySprite);
    }

    private void InitRarity(Sprite raritySprite = null) {
        // The rarity image may be unassigned; the frame is shown only when a rarity sprite is
        // given and is hidden otherwise.
        if (_rarityImage) {
            if(raritySprite)
            {
                _rarityImage.enabled = true;
                _rarityImage.sprite = raritySprite;
            }
            else
            {
                _rarityImage.enabled = false;
            }
        }
    }
}
