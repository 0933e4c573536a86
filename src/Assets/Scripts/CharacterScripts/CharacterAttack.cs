/*
 * Attacking holds Animator parameter names as editable strings. CharacterAttack wraps an Animator
 * to set attack and use parameters, fire the impact trigger and drive hand IK. The constructor
 * checks once which optional parameters exist, so Using and SetHand skip the missing ones.
 * Attacking and Impacting set their parameters without a check. The presence flags come from the
 * fixed names hashed in AnimatorHashes, not from the strings held in Attacking.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Core.Character
{
    [System.Serializable]
    public class Attacking
    {
        public string Attack = "isAttack";
        public string AttackID = "AttackID";
        public string Impact = "Impact";
        public string PickUpTrigger = "PickUp";
        public string Use = "IsUse";
        public string UseID = "UseID";
    }

    [System.Serializable]
    public class CharacterAttack
    {
        private Attacking _attackingParams;
        private Animator _anim;
        private bool _containIsUse;
        private bool _containUseID;
        private bool _containRHWeight;
        private bool _containLHWeight;

        public CharacterAttack(Animator anim, Attacking attackingParams)
        {
            _anim = anim;
            _attackingParams = attackingParams;
            // Each check scans the whole parameter list, so it runs once here rather than on every
            // call.
            _containIsUse = AnimContainParam.ContainsParam(_anim, AnimatorHashes.IsUse);
            _containUseID = AnimContainParam.ContainsParam(_anim, AnimatorHashes.UseID);
            _containRHWeight = AnimContainParam.ContainsParam(_anim, AnimatorHashes.RHWeight);
            _containLHWeight = AnimContainParam.ContainsParam(_anim, AnimatorHashes.LHWeight);
        }

        public void Attacking(bool isAttack, int attackID)
        {
            _anim.SetBool(_attackingParams.Attack, isAttack);
            _anim.SetInteger(_attackingParams.AttackID, attackID);
        }

        public void Using(bool isUse, int useID)
        {
            if (_containIsUse)
                _anim.SetBool(_attackingParams.Use, isUse);

            if (_containUseID)
                _anim.SetInteger(_attackingParams.UseID, useID);
        }

        public void Impacting()
        {
            _anim.SetTrigger(_attackingParams.Impact);
        }

        /// <summary>
        /// Does nothing unless both hand-weight parameters exist. The IK weight is one minus the
        /// hand's curve value, times handWeight. For example, RHWeight 0.25 and handWeight 0.8 give
        /// 0.6. The same weight drives position, rotation and the elbow hint. handRot is taken as
        /// Euler angles in degrees. Unity's IK setters are meant to be called from OnAnimatorIK.
        /// </summary>
        public void SetHand(Vector3 handPos, Vector3 handRot, Vector3 handHipPos, float handWeight, bool isRightHand)
        {
            if (!_containRHWeight)
                return;

            if (!_containLHWeight)
                return;
            
            float weight = (1.0f - _anim.GetFloat(AnimatorHashes.RHWeight)) * handWeight;
            AvatarIKGoal goal = AvatarIKGoal.RightHand;
            AvatarIKHint hint = AvatarIKHint.RightElbow;

            if (!isRightHand)
            {
                weight = (1f - _anim.GetFloat(AnimatorHashes.LHWeight)) * handWeight;
                goal = AvatarIKGoal.LeftHand;
                hint = AvatarIKHint.LeftElbow;
            }

            _anim.SetIKPositionWeight(goal, weight);
            _anim.SetIKPosition(goal, handPos);
            _anim.SetIKRotationWeight(goal, weight);
            _anim.SetIKRotation(goal, Quaternion.Euler(handRot));
            _anim.SetIKHintPositionWeight(hint, weight);
            _anim.SetIKHintPosition(hint, handHipPos);
        }
    }
}
