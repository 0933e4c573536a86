using SharedLogic.ConcreteSharedLogic.src.Modules;
using TMPro;
using UnityEngine;

namespace SimpleUI.Money
{
    public class BlackMarksShower : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _moneyCount;

        private BlackMarkModule _blackMarkModule;
        
        // Start is called before the first frame update
        void Start()
        {
            _blackMarkModule = SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.
                SharedLogic.Get<BlackMarkModule>();
        }

        // Update is called once per frame
        void Update()
        {
            _moneyCount.text = IntToStringCacher.GetString((int)_blackMarkModule.GetMarksAmount());
        }
    }
}
