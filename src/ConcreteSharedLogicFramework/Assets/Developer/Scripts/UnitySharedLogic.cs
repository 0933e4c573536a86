using System;
using System.IO;
using System.Collections;
using ConcreteSharedLogic.Modules;
using Core;
using LiteNetLib;
using LiteNetLib.Utils;
using MessagePack;
using MessagePack.Resolvers;
using Networking;
using SharedLogic;
using SharedLogic.Core;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.Extensions;
using SharedLogic.SharedLogic.src.Core;
using SimpleUI;
using SimpleUI.YesNoDialog;
using UnityEngine;
using UnityEngine.Serialization;

namespace ConcreteSharedLogic.src
{
    public class UnitySharedLogic : SingletonMonoBehaviour<UnitySharedLogic>
    {
        public static bool UseLocalState;
        private static string SavePath;
        public SharedLogicCore SharedLogic;
        public Action OnSlInitialized = () => { };
        public bool IsInitialized;
        private NetworkManager _network;

        public string InfoStatus;
        public const string IsSocialConnected = "UsingSocialFlag";
        protected override void OnAwake()
        {
            Time.timeScale = 1;
            UseLocalState = true;
            if (!UseLocalState)
            {
                SimpleUI.StatusesShower.Instance.Init(this);
                try
                {
                    _network = new NetworkManager();
                }
                catch (Exception)
                {
                    Debug.LogError("Failed to initialize network");
                    WithoutInternetTime = 1000f;
                }
            }
            else
            {
                IsInitialized = true;
                InitializeLocal();
            }
        }

        public static int TimeToShowWarningWirhoutInternet = 20;
        public static int TimeToRestartWithoutInternet = 30;
        private bool _needUpdate;
        private float _timer = 1f;

        public float WithoutInternetTime;

        public float SaveTimer;
        public bool CanSave = true;

        IEnumerator Start()
        {
            CryptoData.OnCheatDetect = () =>
            {
                CanSave = false;
                SimpleUI.YesNoDialog.YesNoDialog.Show(GameLocalization.Localize("cheater_title"), GameLocalization.Localize("cheater_description"), GameLocalization.Localize("cheater_button"),Application.Quit);
            };
            SharedTime.UnsyncTimeDetect = () =>
            {
                CanSave = false;
#if !UNITY_EDITOR
                SimpleUI.YesNoDialog.YesNoDialog.Show(GameLocalization.Localize("time_bug_title"), GameLocalization.Localize("time_bug_description"), GameLocalization.Localize("ok_key"),Application.Quit);
#endif

            };
            _saveDeltaPath = Path.Combine(Application.persistentDataPath, "localData.d");
            if (UseLocalState)
                yield break;

            if (_network != null)
            {
                IsInitialized = false;
                _network.Init();
                while (_network.GetConnectionState() != ConnectionState.Connected)
                {
                    InfoStatus = "Connecting To Server";
                    yield return null;
                }

                if (PlayerPrefs.GetInt(IsSocialConnected, 0) == 1)
                {
                    if (!SocialManager.ISocial.IsAuthenticated())
                    {
                        TryConnectGP();
                    }
                    else
                        SendSynchTime();
                }
                else
                {
                    SendSynchTime();
                }
            }
        }

        private void TryConnectGP()
        {
            SocialManager.ISocial.Authenticate((result) =>
            {
                if (result)
                {
                    SendSynchTime();
                }
                else
                {
                    YesNoDialog.Show(GameLocalization.Localize("gp_failed_title"),
                    GameLocalization.Localize("gp_failed_desc"), GameLocalization.Localize("repeat"),
                    () =>
                    {
                        TryConnectGP();
                    }
                    ,GameLocalization.Localize("skip"),()=>SendSynchTime());
                }
            });
        }

        public ConnectionState GetConnectionState()
        {
            return _network?.GetConnectionState() ?? ConnectionState.ShutdownRequested;
        }

        private void Update()
        {
            if (UseLocalState)
            {
                return;
            }

            _needUpdate = !_needUpdate;
            if (_needUpdate)
                _network?.PollEvents();
            if (_network == null)
            {
                WithoutInternetTime = 0;
                return;
            }

            if (_network.GetConnectionState() != ConnectionState.Connected)
            {
                WithoutInternetTime += Time.deltaTime;
            }
            else
            {
                Time.timeScale = 1;
                WithoutInternetTime = 0;
            }
        }

        private void SendSynchTime()
        {
            Debug.Log("Syncing time");
            InfoStatus = "Syncing time";
            var cmd = new CmdRequest();
            cmd.Init(CommandsCodes.DateTimeSync, TokenManager.Token, global::Networking.Connector.DesiredMSG, null);
            _network.Send(cmd, (data) =>
            {
                SynchRequestHandler(data, cmd.Time);
            });
        }

        private void SynchRequestHandler(byte[] data, long time)
        {
			if (data == null || data.Length == 0)
			{
				Debug.Log("Syncing time [last]");
				var cmd = new CmdRequest();
				cmd.Init(CommandsCodes.DateTimeSync, TokenManager.Token, global::Networking.Connector.DesiredMSG, null);
				_network.Send(cmd, (result) =>
				{
				    if (result == null || result.Length == 0)
                    {
                        SceneLoader.FullReload();
                        return;
                    }
				    SynchTime(result,cmd.Time);

				});
			return;
			}
            
            SynchTime(data,time);

        }

        private void SynchTime(byte[] data, long time)
        {
            Debug.Log("Time synced");
            SharedTime.SyncTime(data, time);
            Debug.Log("Network Registration");
            InfoStatus = "Receiving player data";
            if (string.IsNullOrEmpty(TokenManager.Token))
            {
                RegisterAndLoad(RecreateToken);
            }
            else
            {
                RegisterAndLoad(InitializeWithSave);
            }
            
            
        }

        private void RecreateToken(byte[] data)
        {
          RegisterAndLoad(InitializeWithSave);
        }

        private void RegisterAndLoad(Action<byte[]> callback)
        {
            Debug.Log("StartRegistration");

            CanSave = false;

            CmdRequest request = new CmdRequest();
            var uniqId = SystemInfo.deviceUniqueIdentifier;
            var social = !global::SocialManager.ISocial.IsAuthenticated() || string.IsNullOrEmpty(global::Networking.TokenManager.Token)
                ? string.Empty
                : global::SocialManager.ISocial.GetId();
            var data = CmdRegistrationData.CreateData(uniqId, social);
            request.Init(CommandsCodes.Registration, TokenManager.Token, Connector.DesiredMSG, data);
            _network.Send(request, (s) =>
            {
                Debug.Log("Registration done , loading save");
                TokenManager.Token = System.Text.Encoding.UTF8.GetString(s);

                CmdRequest cmd = new CmdRequest();
                cmd.Init(CommandsCodes.LoadData, TokenManager.Token, Connector.DesiredMSG);
                _network.Send(cmd, callback);
            });
        }

        private void InitializeLocal()
        {
            SavePath = Path.Combine(Application.persistentDataPath, "save.bin");
            if (!File.Exists(SavePath))
            {
                SharedLogic = ConcreteSLCreater.CreateNewSharedLogic(null);
            }
            else
            {
                SharedLogic = ConcreteSLCreater.CreateNewSharedLogic(File.ReadAllBytes(SavePath));
            }
        }

        public void SaveLocal()
        {
            if (SharedLogic == null)
                return;
            SharedLogic.UpdateSerializedState();
            File.WriteAllBytes(SavePath, SharedLogic.SerialisedState);
        }

        public static void PrintSavePath()
        {
            SavePath = Path.Combine(Application.persistentDataPath, "save.bin");
            Debug.Log(SavePath);
        }

        public static void DeleteLocalSave()
        {
            SavePath = Path.Combine(Application.persistentDataPath, "save.bin");
            Debug.Log(SavePath);
            if (File.Exists(SavePath))
                File.Delete(SavePath);
        }

        [ContextMenu("Save")]
        public void Save()
        {
            if (UseLocalState)
            {
                SaveLocal();
                return;
            }

            if (!CanSave)
                return;

            if (IsInitialized)
            {
                SharedLogic.UpdateSerializedState();
                CreateNewDelta(_lastSendedData, SharedLogic.SerialisedState);

            }

            if (_saveInProgress)
                return;

            if (_network == null || _network.GetConnectionState() != ConnectionState.Connected || !IsInitialized)
            {
                Debug.LogWarning("Try to save without internet");
                return;
            }

            var cmd = new CmdRequest();
            cmd.Init(CommandsCodes.SaveData, TokenManager.Token, global::Networking.Connector.DesiredMSG, SharedLogic.SerialisedState);

            if (SharedLogic.SerializesHash != _lastSendedHash)
            {
                Debug.Log("Sending save, length is " + SharedLogic.SerialisedState.Length);
                var data = SharedLogic.SerialisedState;
                _saveInProgress = true;
                _network.Send(cmd, (s) =>
                {
                    _lastSendedData = data;
                    _saveInProgress = false;
                    Debug.Log("Save done");
                }, (s) =>
                {
                    _saveInProgress = false;
                });
            }
            else
            {
                Debug.Log("not need to send save nothing change..");
            }


            _lastSendedHash = SharedLogic.SerializesHash;
        }

        private int _lastSendedHash;
        private byte[] _lastSendedData;

        private bool _saveInProgress;
        private string _saveDeltaPath;

        private void CreateNewDelta(byte[] _lastSendedData, byte[] serialisedState)
        {
            var delta = new SaveDeltaStruct();
            MemoryStream ms = new MemoryStream();
            try
            {



                BsDiff.BinaryPatchUtility.Create(_lastSendedData, serialisedState, ms);

                byte[] data = ms.ToArray();
                delta.OwnHash = HashHelper.ComputeHash(data);
                delta.HashAppliedTo = HashHelper.ComputeHash(_lastSendedData);
                delta.Data = data;

                File.WriteAllBytes(_saveDeltaPath, Serializer.Serialize(delta));
            }
            catch (Exception e)
            {
                Debug.LogError("Failed to create locla patch to save " + e);

            }
        }

        private void DeleteCurrDelta()
        {
            if (File.Exists(_saveDeltaPath))
            {
                File.Delete(_saveDeltaPath);
            }
        }

        private SaveDeltaStruct SaveDelta
        {
            get
            {
                if (!File.Exists(_saveDeltaPath))
                    return null;
                SaveDeltaStruct delta = null;
                try
                {
                   delta =  Serializer.Deserialize<SaveDeltaStruct>(File.ReadAllBytes(_saveDeltaPath));
                    if (delta.OwnHash != HashHelper.ComputeHash(delta.Data))
                    {
                        throw new Exception("Save delta was modifed");
                    }
                }
                catch (Exception e)
                {
                   Debug.LogError(e);
                    delta = null;
                }

                return delta;
            }

        }
        
        private void InitializeWithSave(byte[] data)
        {
            Debug.Log("Initializing logic with save length " + data.Length);
            InfoStatus = "Initializing game from save";
            
           
            
            
            _lastSendedData = data;
            var usedBytes = data;

            var saveDelta = SaveDelta;

            
            if (saveDelta != null && saveDelta.HashAppliedTo == HashHelper.ComputeHash(data))
            {
                InfoStatus = "Applying local delta";
                var mem = new MemoryStream();
                var input = new MemoryStream();
                input.Write(data,0,data.Length);
                input.Position = 0;
                try
                {
                    BsDiff.BinaryPatchUtility.Apply(input, () =>
                    {
                        MemoryStream ms = new MemoryStream();
                        ms.Write(saveDelta.Data, 0, saveDelta.Data.Length);
                        ms.Position = 0;
                        return ms;
                    }, mem);

                    usedBytes = mem.ToArray();
                }   
                catch (Exception e)
                {
                    Debug.LogError("Failed to apply batch " + e);
                    usedBytes = data;
                }
                
            }
            else
            {
                Debug.Log("sdelta " + (saveDelta == null) + " " + (saveDelta?.HashAppliedTo== HashHelper.ComputeHash(data)));
            }

            
            try
            {
                SharedLogic = ConcreteSLCreater.CreateNewSharedLogic(usedBytes.Length > 0 ? usedBytes : null);
            }
            catch (Exception e)
            {
                InfoStatus = "Initializing failed " + e.ToString().Substring(0, 10);
                if (e is DeprecatedClientExcepton)
                {
                    var urlKey = "googleplay_url";
                    if (Constants.IsProVersion)
                        urlKey += "_pro";
                    var googleUrl = GameLocalization.Localize(urlKey);
                    YesNoDialog.Show(GameLocalization.Localize("deprecated_cient_title"), GameLocalization.Localize("deprecated_cient_description"), GameLocalization.Localize("go_store"),
                        () => { Application.OpenURL(googleUrl); });
                }

                CanSave = false;
                _network = null;
                YesNoDialog.Show(GameLocalization.Localize("ERROR"), e.ToString(), GameLocalization.Localize("Quit"), Application.Quit);
                Debug.LogException(e);
                throw;
            }

            IsInitialized = true;
            OnSlInitialized();
            CanSave = true;
        }
        

        [ContextMenu("DeleteSave")]
        public void DeleteSave()
        {
            Debug.Log("Deleting save");
            if (UseLocalState)
            {
                DeleteLocalSave();
                SceneLoader.FullReload();
                return;
            }

            if (GetConnectionState() != ConnectionState.Connected)
                return;
            YesNoDialog.Show(GameLocalization.Localize("delete_save_title"), GameLocalization.Localize("delete_save_description"), GameLocalization.Localize("yes_button_key"),
                () =>
                {
                    CanSave = false;
                    var cmd = new CmdRequest();
                    var resetLogic = ConcreteSLCreater.CreateNewSharedLogic(null);
                    resetLogic.UpdateSerializedState();
                    cmd.Init(CommandsCodes.SaveData, TokenManager.Token, global::Networking.Connector.DesiredMSG,
                        resetLogic
                            .SerialisedState);
                    _network.Send(cmd, (s) =>
                    {
                        TokenManager.Reset();
                        DeleteCurrDelta();
                        Application.Quit();
                    });
                },
                GameLocalization.Localize("no_button_key"),
                () =>
                {
                    CanSave = true;
                }
            );
        }

        public void ProceedSocialConnection()
        {
            if (UseLocalState)
                return;

            Debug.Log("Procceding social conntection in sl");
            CanSave = false;
            RegisterAndLoad(CompareVersions);

        }

        private void CompareVersions(byte[] loadedData)
        {
            Debug.Log("Comparing versions");
            if ((loadedData.Length == 0))
            {
                CanSave = true;
                return;
            }
            var loadedLogic = ConcreteSLCreater.CreateNewSharedLogic(loadedData);
            var currentLvl = loadedLogic.Get<ExperienceModule>().GetLvl();
            var realLvl = SharedLogic.Get<ExperienceModule>().GetLvl();

            var title = GameLocalization.Localize("save_from_social_title");
            var message =
                string.Format(GameLocalization.Localize("save_from_social_description"), currentLvl, realLvl);
            var option1 = GameLocalization.Localize("get_social_save_button");
            var option2 = GameLocalization.Localize("keep_current_save");
            YesNoDialog.Show(title, message, option1
                , SceneLoader.FullReload, option2, () => { CanSave = true; });
        }
        
        public void ProceedSocialSignOut()
        {
            if (UseLocalState)
                return;

            Debug.Log("Procceding social conntection sing out");
            CanSave = false;
            RegisterAndLoad(CompareVersionsSignOut);
        }

        private void CompareVersionsSignOut(byte[] loadedData)
        {
            Debug.Log("Comparing versions");
            if ((loadedData.Length == 0))
            {
                CanSave = true;
                return;
            }
            var loadedLogic = ConcreteSLCreater.CreateNewSharedLogic(loadedData);
            var currentLvl = loadedLogic.Get<ExperienceModule>().GetLvl();
            var realLvl = SharedLogic.Get<ExperienceModule>().GetLvl();

            var title = GameLocalization.Localize("save_from_device_uid_title");
            var message =
                string.Format(GameLocalization.Localize("save_from_device_uid_description"), currentLvl, realLvl);
            var option1 = GameLocalization.Localize("get_device_uid_save_button");
            var option2 = GameLocalization.Localize("keep_current_save_from_gp");
            YesNoDialog.Show(title, message, option1
                , SceneLoader.FullReload, option2, () => { CanSave = true; });
        }


        private void OnApplicationPause(bool pause)
        {
            if (!pause)
                return;
            Save();
        }

        private void OnApplicationQuit()
        {
            Save();
        }
    }
}
