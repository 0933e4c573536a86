/*
 * Reads the attack button each frame by looking its name up in the custom button table and reports
 * whether it is held.
 */
using UnityEngine;

namespace Core.Character.InputSpace
{
    [System.Serializable]
    public class AttackInput
    {
        [SerializeField] private string _attackInput = "Fire1";

        private bool _isAttack;
        public AttackInput()
        {

        }

        public void SetInputs(out bool isAttack)
        {
            _isAttack = CustomInput.CustomButton.AllButtons1[_attackInput].GetButton();
            isAttack = _isAttack;
        }
    }
}
