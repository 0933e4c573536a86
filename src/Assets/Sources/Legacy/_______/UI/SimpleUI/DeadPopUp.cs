/*
 * Death pop-up that offers two ways to respawn and shows the player's black mark balance and a
 * countdown. InitWindow must run first: it fetches the two modules that the buttons and LateUpdate
 * use, rebinds the buttons and opens the window. Show simply calls it.
 */
using System;
using Core;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class DeadPopUp : PopUp
{
    [SerializeField] private TextMeshProUGUI _amountOfMarksText;
    [SerializeField] private Button _freeButton;
    [SerializeField] private Button _buyButton;
    [SerializeField] private TextMeshProUGUI _timerText;
    
    private BlackMarkModule _markModule;
    private IslandObjectsModule _islandObjectsModule;
    
    public void InitWindow()
    {
        _markModule = SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic.Get<BlackMarkModule>();
        _islandObjectsModule = SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic.Get<IslandObjectsModule>();
        // Clearing listeners first keeps repeated InitWindow calls from attaching the same handler
        // twice.
        _freeButton.onClick.RemoveAllListeners();
        _freeButton.onClick.AddListener(RespawnForFree);
        _buyButton.onClick.RemoveAllListeners();
        _buyButton.onClick.AddListener(RespawnForMarks);
        
        ShowWindow();



        SingletonMonoBehaviour<global::SimpleUI.SimpleUI>.Instance.Show<DeadPopUp>();
    }

    public void RespawnForFree()
    {
        // All respawn work runs inside the callback handed to ShowAdForRespawn, not at click time.
        SingletonMonoBehaviour<AdsManager>.Instance.ShowAdForRespawn(()=>
        {
            DisableWindow();
            _islandObjectsModule.RessurectForFree();
            SceneLoader.Load();
        });
        
    }

    public void RespawnForMarks()
    {
        // A true result means the resurrection went through, so the window closes, the current
        // scene reloads and the mark balance read after spending is reported. False opens the
        // black mark panel instead.
        if (_islandObjectsModule.RessurectByBlackLabel())
        {
            DisableWindow();
            SceneLoader.Load(SceneNames.CurrentScene);
            Anal.AnalManager.BlackMarkSpend(_markModule.GetMarksAmount(),SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic.Get<ConcreteSharedLogic.Modules.ExperienceModule>().GetLvl(), SceneNames.CurrentScene);
        }
        else
        {
            SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<BlackMarkPanel>().Show();   
        }
    }

    private void LateUpdate()
    {
        _amountOfMarksText.text = string.Format(GameLocalization.Localize("Amount_of_Black_Marks_key"),_markModule.GetMarksAmount());
        var secondsForCorpAlive = _islandObjectsModule.GetSecondsForCorpAlive();
        // Splits the seconds into hours, minutes and seconds; with integer seconds, 3725 becomes
        // 01:02:05.
        _timerText.text = string.Format("{0:00}:{1:00}:{2:00}", secondsForCorpAlive / 60 / 60, secondsForCorpAlive / 60 % 60, secondsForCorpAlive % 60);
    }

    public void Show()
    {
        InitWindow();
    }
}
