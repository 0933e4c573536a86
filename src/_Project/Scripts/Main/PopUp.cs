/*
 * Slides a panel between a hidden and a shown anchored position along a curve through a middle
 * point, and fades an optional background to 75% black, over about 0.2 seconds. ShowWindow and
 * DisableWindow only set the state and reset the timer. Update then advances the timer each frame
 * and places the panel with GetPoint until the timer passes the limit. Start must fill the point
 * arrays before either animation runs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PopUp : MonoBehaviour
{
    private readonly float _estimatedTime = 0.2f;
    /// <summary>
    /// Starts above the 0.2 s limit, so Update does nothing until ShowWindow or DisableWindow
    /// resets it to zero.
    /// </summary>
    private float _time = 0.5f;
    private Vector2[] _points;
    private Vector2[] _reversePoints;
    /// <summary>
    /// Starts as Hide, matching the position Start sets, so a first DisableWindow call is ignored.
    /// </summary>
    private PopUpState _state = PopUpState.Hide;

    [SerializeField] private PoUpSettings _popUpSettings;

    protected virtual void Start()
    {
        if (_popUpSettings.PanelToMove == null)
        {
            Debug.LogError(string.Format("Panel To PopUp menu name {0} do not set", transform.name));
            return;
        }

        _points = new[] { _popUpSettings.HidePos, _popUpSettings.BetweenPos, _popUpSettings.ShowPos };
        // The same points in reverse, so hiding runs the curve from the shown position back to the
        // hidden one.
        _reversePoints = new[] { _points[2], _points[1], _points[0] };
        _popUpSettings.PanelToMove.anchoredPosition = _popUpSettings.HidePos;
    }

    public void ShowWindow()
    {
        if (_state == PopUpState.Show) return;
        gameObject.SetActive(true);
        _state = PopUpState.Show;
        _time = 0;
    }

    public void DisableWindow()
    {
        if (_state == PopUpState.Hide) return;
        _state = PopUpState.Hide;
        _time = 0;
    }

    public void Update()
    {
        if (_popUpSettings.PanelToMove == null) return;
        if (_time > _estimatedTime) return;

        _time += Time.deltaTime;

        switch (_state)
        {
            case PopUpState.Show:
                _popUpSettings.PanelToMove.anchoredPosition = GetPoint(_points, _time);
                if (_popUpSettings.BackgroundImage != null)
                    _popUpSettings.BackgroundImage.color =
                        Color.Lerp(Color.clear, new Color(0, 0, 0, 0.75f), _time / _estimatedTime);
                break;
            case PopUpState.Hide:
                _popUpSettings.PanelToMove.anchoredPosition = GetPoint(_reversePoints, _time);
                // Runs only when the panel lands on the hidden position. With DisableAtEnd set the
                // object is deactivated; otherwise it stays active.
                if (_popUpSettings.PanelToMove.anchoredPosition == _reversePoints[2] &&
                    !_popUpSettings.DestroyAtEnd)
                    gameObject.SetActive(!_popUpSettings.DisableAtEnd);
                if (_popUpSettings.BackgroundImage != null)
                    _popUpSettings.BackgroundImage.color =
                        Color.Lerp(new Color(0, 0, 0, 0.75f), Color.clear, _time / _estimatedTime);
                break;
        }
    }

    /// <summary>
    /// Evaluates the curve by repeated linear interpolation with t = time / 0.2: each pass replaces
    /// the points with lerps of neighbouring pairs until one point is left. For three points at
    /// time 0.1, t = 0.5, and the result is 0.25·first + 0.5·middle + 0.25·last.
    /// </summary>
    private Vector2 GetPoint(Vector2[] points, float time)
    {
        var remPoints = points;
        for (var i = 0; i < points.Length - 1; i++)
        {
            var lessPoints = new Vector2[remPoints.Length - 1];
            for (var j = 0; j < lessPoints.Length; j++)
                lessPoints[j] = Vector2.Lerp(remPoints[j], remPoints[j + 1], time / _estimatedTime);
            remPoints = lessPoints;
        }

        return remPoints[0];
    }

    private enum PopUpState
    {
        Show,
        Hide
    }

    [Serializable]
    private class PoUpSettings
    {
        public RectTransform PanelToMove;
        public Image BackgroundImage;

        public bool DestroyAtEnd;
        public bool DisableAtEnd;

        public Vector2 ShowPos;
        public Vector2 HidePos;
        public Vector2 BetweenPos;
    }
}
