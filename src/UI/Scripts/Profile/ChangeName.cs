/*
 * Keeps a TMP input field and/or text label on this GameObject in sync with the player name held
 * by PlayerStatsModule, and sends every edit in the field back as the new name.
 */
using TMPro;
using ConcreteSharedLogic.Modules;

public class ChangeName : UnityEngine.MonoBehaviour
{
    private TMP_InputField _inputField;
    private TextMeshProUGUI _nameText;

    private void OnEnable()
    {
        _inputField = GetComponent<TMP_InputField>();
        _nameText = GetComponent<TextMeshProUGUI>();

        if (_inputField != null)
        {
            // Clearing listeners first keeps repeated enables from stacking duplicate SaveNewName
            // handlers, but it also drops any other onValueChanged listeners.
            _inputField.onValueChanged.RemoveAllListeners();
            _inputField.onValueChanged.AddListener(SaveNewName);
        }

        // Subscribed here and removed in OnDisable, so one handler exists per enabled period. The
        // call below shows the current name immediately.
        SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic.Get<PlayerStatsModule>().OnNameChanged += SetName;

        SetName();
    }

    private void OnDisable()
    {
        SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic.Get<PlayerStatsModule>().OnNameChanged -= SetName;
    }

    private void SetName()
    {
        string newName = SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic.Get<PlayerStatsModule>().GetName();

        // A null name is shown as empty text.
        if (_inputField != null)
            _inputField.text = newName ?? string.Empty;

        if (_nameText != null)
            _nameText.text = newName ?? string.Empty;
    }

    private void SaveNewName(string newName)
    {
        SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic.Get<PlayerStatsModule>().ChangeName(newName);
    }
}
