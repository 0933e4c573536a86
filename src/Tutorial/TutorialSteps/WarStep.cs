/*
 * Runs the tutorial fight. On entry it disables most HUD buttons, hides the joystick, locks player
 * movement, spawns a tutorial pirate at a marked spawn point and turns the player's view toward
 * it. Each Execute pass checks the mob: once its health reaches zero the tutorial advances to
 * OpenShop, and while the player stands within three units it opens a modal blocker with a hole
 * over the attack button and shows a hit prompt. Exit reverses the locks, clears gestures and
 * targets, and releases the attack button.
 */
using Core.Character.InputSpace;
using CustomInput;
using FSM;
using SharedLogic.ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using ConcreteSharedLogic;
using UnityEngine;
using SimpleUI;

namespace Tutorial
{
	public class WarStep : FSMState<TutorialManager, TutorialStep>
	{
		/// <summary>
		/// Found by the Player tag in Enter and used again in Execute and Exit, so Enter must have
		/// found it.
		/// </summary>
		private GameObject _playerObj;
		private Animator _anim;
		/// <summary>
		/// The spawned mob, whose Health ends the step.
		/// </summary>
		private TutorIslandMob _tutorIslandMob;

		public WarStep()
		{
		}


		public override TutorialStep StateID => TutorialStep.War;



		public override void Enter()
		{
			// These buttons are switched off for the fight, and Exit restores them through
			// SetToStartingStateAllButtons.
			_entity.GetButtonsManager().DisableButton("Sneak");
			_entity.GetButtonsManager().DisableButton("Auto");
			_entity.GetButtonsManager().DisableButton("Inventory");
            _entity.GetButtonsManager().DisableButton("Craft");
            _entity.GetButtonsManager().DisableButton("Shop");
            _entity.GetButtonsManager().DisableButton("Aiming");
            _entity.GetButtonsManager().DisableButton("Build");
            _entity.GetButtonsManager().DisableButton("FastSlot");
            _entity.GetButtonsManager().DisableButton("Quest");
            _entity.GetButtonsManager().DisableButton("QuestPanel");
            _entity.GetButtonsManager().DisableButton("Raft");
            _entity.GetButtonsManager().SetActiveOfButton("Joystick", false);
			_playerObj = GameObject.FindGameObjectWithTag("Player");

			// Turned off for this step and re-enabled in Exit.
			_playerObj.GetComponent<PlayerTargetFinder>().enabled = false;
			_playerObj.GetComponent<PlayerInput>().SetLookAtTarget( _entity.GetTargetManager().GetTargetObj("StartChest").transform);

			var prefab = Resources.Load<GameObject>("Mobs/Pirate_Tutor");
			var clone = GameObject.Instantiate(prefab);
			clone.transform.position = _entity.GetTargetManager().GetTargetObj("EnemySpawnPlace").transform.position;
            _tutorIslandMob = clone.GetComponent<TutorIslandMob>();
			_anim = clone.GetComponentInChildren<Animator>( true);
			// Points the player's view at the mob's chest bone, found through its humanoid
			// Animator; passing true lets the search include inactive children.
			_playerObj.GetComponent<PlayerInput>().SetLookAtTarget( _anim.GetBoneTransform( HumanBodyBones.Chest));

			_entity.GetTutMessageManager().Show(
				GameLocalization.Localize("tutorial_war_start"),
				new Vector3(Screen.width * 0.5f, Screen.height * 0.7f, 0));

			// The lock is static, so it holds for every PlayerInput until Exit clears it.
			PlayerInput.IsLockMove = true;
		}



		public override void Execute()
		{
			// Health is checked before distance, so a defeated mob ends the step even while the
			// player is close.
			if (_tutorIslandMob.Health <= 0)
			{
				_entity.ChangeStep( TutorialStep.OpenShop);
				return;
			}

			// For example, at 2.5 units apart the hole and hit prompt are shown, and at 3 or more
			// they are not; while in range they are set again on every pass.
			if (Vector3.Distance(_playerObj.transform.position, _tutorIslandMob.transform.position) < 3)
			{
				SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<ModalBlockerUI>().ActivateHole(_entity.AttackButtonRect, 1);
				SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Show<ModalBlockerUI>();
				_entity.GetTutMessageManager().Show(
					GameLocalization.Localize("tutorial_war_hit"),
					new Vector3(Screen.width * 0.5f, Screen.height * 0.7f, 0));
				
			}
		}
		

		public override void Exit()
		{
			_entity.GetGestureManager().DeleteGesture();
			_entity.GetButtonsManager().SetToStartingStateAllButtons();
			_entity.GetButtonsManager().ActiveButtonOff();
			_entity.GetTargetManager().DeleteAllTargets();
			_entity.GetButtonsManager().SetActiveOfButton("Joystick", true);
			_playerObj.GetComponent<PlayerInput>().SetLookAtTarget( null);
			_playerObj.GetComponent<PlayerTargetFinder>().enabled = true;
			_playerObj.GetComponent<PlayerInput>().SetLookAtTarget( null);
			SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Hide<ModalBlockerUI>();

			// The Attack entry must exist in the static button table, and releasing it clears any
			// press still held when the step ends.
			CustomButton.AllButtons1["Attack"].Release();
			PlayerInput.IsLockMove = false;
		}
	}
}
