/*
 * Shows one dropped shop item as an icon with a count and an optional rarity frame, then flies it
 * to a target or fades it out. Init must run first, because it adds the CanvasGroup that the fade
 * reads. The Force variants cancel pending animations and start at once.
 */
using System.Collections;
using ConcreteSharedLogic.src.Items;
using SimpleUI.HintShower;
using UnityEngine;
using UnityEngine.UI;

public class ShopDropObject : MonoBehaviour
{
    public string ItemId;
    public int Counter;
    CanvasGroup _canvasGroup;
    
    [SerializeField] private Image _image;
    [SerializeField] private TMPro.TextMeshProUGUI _counter;
    [SerializeField] private Image _qualityFrame;

    float _speed;
    [SerializeField] float _flySpeed = 100;

    /// <summary>
    /// The sprite is loaded from imageName plus "_icon", and imageName also becomes ItemId.
    /// </summary>
    public void Init(string imageName, int counter, GameItem item = null)
    {
        _canvasGroup = gameObject.AddComponent<CanvasGroup>();
        _image.sprite = GameItem.LoadIcon($"{imageName}_icon");
        Counter = counter;
        _counter.text = string.Format("{0}", counter);

        var raritySprite = item != null ? item.LoadRarityIcon() : null;
        if (raritySprite)
        {
            _qualityFrame.sprite = raritySprite;
            _qualityFrame.enabled = true;
        }
        else
        {
            _qualityFrame.enabled = false;
        }

        ItemId = imageName;

        AddDescrHint(item);
    }

    public void FadeOut(float delay)
    {
        StartCoroutine(FadeOutCor(delay));
    }

    /// <summary>
    /// Stopping every coroutine first cancels any delayed fly or fade, so only the new fade runs.
    /// </summary>
    public void ForceFade()
    {
        StopAllCoroutines();
        StartCoroutine(FadeOutCor(0));
    }

    public void ForceFlyTo(RectTransform targetTrans)
    {
        StopAllCoroutines();
        StartCoroutine(FlyToCor(targetTrans, 0));
    }

    public void FlyTo(RectTransform targetTrans, float delay)
    {
        StartCoroutine(FlyToCor(targetTrans, delay));
    }

    IEnumerator FlyToCor(RectTransform targetTransform, float delay)
    {
        var trans = GetComponent<RectTransform>();

        yield return new WaitForSeconds(delay);

        // Step is distance times _flySpeed times deltaTime, so it slows near the target; 20 units
        // away, with _flySpeed 100 and deltaTime 0.005, it moves 10. It stops within 1 unit,
        // without snapping.
        while (Vector2.Distance(trans.anchoredPosition, targetTransform.anchoredPosition) > 1)
        {
            _speed = Vector2.Distance(trans.anchoredPosition, targetTransform.anchoredPosition) * _flySpeed;
            trans.anchoredPosition =
                Vector2.MoveTowards(trans.anchoredPosition, targetTransform.anchoredPosition, Time.deltaTime * _speed);

            yield return new WaitForEndOfFrame();
        }
        StopAllCoroutines();
    }
    

    IEnumerator FadeOutCor(float delay)
    {
        yield return new WaitForSeconds(delay);

        while (_canvasGroup.alpha > 0)
        {
            // Alpha falls 4 per second, so full opacity fades in about 0.25 s before the object is
            // destroyed.
            _canvasGroup.alpha -= Time.deltaTime * 4;
            yield return new WaitForEndOfFrame();
        }

        Destroy(gameObject);
        StopAllCoroutines();
    }

    void AddDescrHint(GameItem item)
    {
        // Reusing an existing handler keeps repeated Init calls from adding duplicates.
        var hintTouch = GetComponent<HintTouchHandler>();
        if (hintTouch == null)
        {
            hintTouch = gameObject.AddComponent<HintTouchHandler>();
        }
        hintTouch.Setup(item);
    }
}
