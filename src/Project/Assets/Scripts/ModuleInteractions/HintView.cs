/*
 * Shows one shared floating hint for a game item, sized to its text and placed near a screen
 * point. ShowFor creates the view on first use, sets the background alpha, and writes the
 * upper-case localized name, which fixes the width. It then writes the localized description plus
 * a stat block for consumables, armor or tools. The height follows from the description, and the
 * panel goes above the point or beside it if it would leave the top of the screen. Hide destroys
 * the view through SimpleUI.
 */
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI.HintShower
{
    public class HintView : MonoBehaviour
    {
        /// <summary>
        /// Top is tried first, and Left or Right is used only when a panel above the point would
        /// pass the top of the screen.
        /// </summary>
        private enum ShowVariant
        {
            Left,
            Right,
            Top
        }

        private static HintView _instance = null;
        [SerializeField] private TextMeshProUGUI _titleText;
        [SerializeField] private TextMeshProUGUI _descriptionText;
        [SerializeField] private Image _backgroundImage;
        [SerializeField] private float _minSizeX = 315;

        private const string ParamFormat = "{0} : {1}";
        private static float CachedYToScale;

        /// <summary>
        /// Both gaps between the point and the panel are a tenth of the screen height when the
        /// class is first used, for example 192 on a 1920-pixel-high screen.
        /// </summary>
        private static float SizeDeltaPosX = Screen.height / 10f;
        private static float SizeDeltaPosY = Screen.height / 10f;

        public static void ShowFor(GameItem item, Vector2 position, float backgroundAlpha = 0.6f)
        {
            var oldPosition = position;
            bool isFirstShow = false;

            if (_instance == null)
            {
                _instance = SimpleUI.Instance.GetOrCreate<HintView>();
                isFirstShow = true;
            }

            SimpleUI.Instance.Show<HintView>();

            Color backgroundColor = SimpleUI.Instance.Get<HintView>()._backgroundImage.color;
            backgroundColor.a = backgroundAlpha;
            SimpleUI.Instance.Get<HintView>()._backgroundImage.color = backgroundColor;

            _instance._titleText.ForceMeshUpdate();
            _instance._descriptionText.ForceMeshUpdate();

            _instance._titleText.text = GameLocalization.Localize(item.GetNameKey()).ToUpperInvariant();

            var titleRect = _instance._titleText.GetComponent<RectTransform>();
            _instance._titleText.ForceMeshUpdate();
            _instance._descriptionText.ForceMeshUpdate();

            // Width is the title's left and right insets plus the rendered text width from the
            // mesh bounds just refreshed: insets 20 and 20 with text 200 wide give 240, which the
            // default minimum raises to 315.
            float titleTextSizeX = Mathf.Abs(titleRect.offsetMin.x) + Mathf.Abs(titleRect.offsetMax.x) +
                                   _instance._titleText.bounds.extents.x * 2;

            if (titleTextSizeX < _instance._minSizeX)
            {
                titleTextSizeX = _instance._minSizeX;
            }

            _instance.GetComponent<RectTransform>().sizeDelta = new Vector2(titleTextSizeX,
                _instance.GetComponent<RectTransform>().sizeDelta.y);

            _instance._descriptionText.text = GameLocalization.Localize(item.GetDescriptionKey());
            var descRect = _instance._descriptionText.GetComponent<RectTransform>();

            // Only the first matching type adds stats, and each stat line appears only when its
            // value is nonzero; other items show the description alone.
            if (item is Consumables)
            {
                //вывод характеристик
                var paramsText = new System.Text.StringBuilder();
                paramsText.AppendLine();
                paramsText.AppendLine();
                var consumables = (item as Consumables);

                if (consumables.Thirst != 0)
                {
                    paramsText.AppendFormat(ParamFormat,
                        GameLocalization.Localize("thirst_key"), consumables.Thirst);
                    paramsText.AppendLine();
                }

                if (consumables.Hunger != 0)
                {
                    paramsText.AppendFormat(ParamFormat,
                        GameLocalization.Localize("hunger_key"), consumables.Hunger);
                    paramsText.AppendLine();
                }

                if (consumables.Health != 0)
                {
                    paramsText.AppendFormat(ParamFormat,
                        GameLocalization.Localize("health_key"),consumables.Health );
                }

                _instance._descriptionText.text += paramsText.ToString();
            }

            else if (item is ArmorDef)
            {
                //вывод характеристик
                var paramsText = new System.Text.StringBuilder();
                paramsText.AppendLine();
                paramsText.AppendLine();
                var armorDef = (item as ArmorDef);

                if (armorDef.MoveSpeed != 0)
                {
                    paramsText.AppendFormat(ParamFormat,
                        GameLocalization.Localize("move_speed_key"), armorDef.MoveSpeed);
                    paramsText.AppendLine();
                }

                if (armorDef.Armor != 0)
                {
                    paramsText.AppendFormat(ParamFormat,
                        GameLocalization.Localize("armor_key"), armorDef.Armor);
                }

                _instance._descriptionText.text += paramsText.ToString();
            }

            else if (item is ToolsGameItem)
            {
                //вывод характеристик
                var paramsText = new System.Text.StringBuilder();
                paramsText.AppendLine();
                paramsText.AppendLine();
                var toolDef = (item as ToolsGameItem);

                if (toolDef.Damage != 0)
                {
                    paramsText.AppendFormat(ParamFormat,
                        GameLocalization.Localize("damage_key"), toolDef.Damage);
                    paramsText.AppendLine();
                }

                // Ats is shown inverted with one decimal, so an Ats of 0.5 prints 2.0 and an Ats
                // of 2 prints 0.5.
                if (toolDef.Ats != 0)
                {
                    paramsText.AppendFormat(ParamFormat,
                        GameLocalization.Localize("ats_key"),(1/toolDef.Ats).ToString("F1"));
                }

                _instance._descriptionText.text += paramsText.ToString();
            }


            _instance._descriptionText.ForceMeshUpdate();

            // Height is the description's top and bottom insets plus its rendered text height plus
            // the rect height of the title, since GetComponentInParent starts its search on the
            // title object itself.
            float descTextSizeY = Mathf.Abs(descRect.offsetMin.y) + Mathf.Abs(descRect.offsetMax.y) +
                    _instance._descriptionText.bounds.extents.y * 2 + titleRect.GetComponentInParent<RectTransform>().rect.height;


            Vector2 newSize = new Vector2(titleTextSizeX, descTextSizeY);
            _instance.transform.gameObject.GetComponent<RectTransform>().sizeDelta = newSize;

            var showVariant = ShowVariant.Top;

            // On a 1920-high screen with a 192 gap, a point at y 1500 with a 300-high panel gives
            // 1992, which is over the top. The panel then goes left of a point on the right half
            // of the screen and right of a point on the left half.
            if (position.y + newSize.y + SizeDeltaPosY > Screen.height)
            {
                showVariant = position.x > Screen.width / 2f ? ShowVariant.Left : ShowVariant.Right;
            }

            switch (showVariant)
            {
                case ShowVariant.Left:
                    position.x -= newSize.x / 2 + SizeDeltaPosX;
                    // Side placements put the centre half the panel height below the screen top
                    // and shift it sideways by half the width plus the gap.
                    position.y = Screen.height - newSize.y / 2;
                    break;
                case ShowVariant.Right:
                    position.x += newSize.x / 2 + SizeDeltaPosX;
                    position.y = Screen.height - newSize.y / 2;
                    break;
                case ShowVariant.Top:
                    position.y += newSize.y / 2 + SizeDeltaPosY;

                    // This is the horizontal clamp for the above placement: on a 1080-wide screen,
                    // a 400-wide panel at x 100 would start at -100, so x moves to 200 and the
                    // left edge sits at 0.
                    if (position.x - newSize.x / 2 < 0f)
                    {
                        position.x += newSize.x / 2 - position.x;
                    }
                    else if (position.x + newSize.x / 2 > Screen.width)
                    {
                        position.x -= position.x + newSize.x / 2 - Screen.width;
                    }

                    break;
            }

            _instance.transform.position = position;

            // On first creation the whole layout runs once more from the original, unshifted
            // point; the repeat call finds the instance already set, so it does not recurse again.
            if (isFirstShow)
            {
                ShowFor(item, oldPosition, backgroundAlpha);
            }
        }


        public static void Hide()
        {
            SimpleUI.Instance.Destroy<HintView>();
        }
    }
}
