/*
 * Turns Animator parameter names into integer IDs with Animator.StringToHash, once, when the class
 * is first used. Callers pass these IDs instead of strings. The fields are static and can still be
 * reassigned. SafetyInput uses MoveSpeed, and CharacterAttack uses the use and hand-weight IDs to
 * check for parameters and read them.
 */
using UnityEngine;

public class AnimatorHashes
{
    /// <summary>
    /// Each string must match a controller parameter name exactly, case included, because
    /// ContainsParam compares these hashes with each parameter's nameHash.
    /// </summary>
    public static int MoveSpeed = Animator.StringToHash("MoveSpeed");
    public static int Vert = Animator.StringToHash("Vert");
    public static int Hor = Animator.StringToHash("Hor");
    public static int State = Animator.StringToHash("State");
    public static int Rot = Animator.StringToHash("Rot");
    public static int isRot = Animator.StringToHash("isRot");
    public static int isAttack = Animator.StringToHash("isAttack");
    public static int AttackID = Animator.StringToHash("AttackID");
    public static int RHWeight = Animator.StringToHash("RHWeight");
    public static int LHWeight = Animator.StringToHash("LHWeight");
    public static int IsRightChange = Animator.StringToHash("IsRightChange");
    public static int IsLeftChange = Animator.StringToHash("IsLeftChange");
    public static int Impact = Animator.StringToHash("Impact");
    public static int Sneak = Animator.StringToHash("Sneak");
    public static int IsUse = Animator.StringToHash("IsUse");
    public static int UseID = Animator.StringToHash("UseID");
    public static int AttackSpeed = Animator.StringToHash("AttackSpeed");
    public static int Death = Animator.StringToHash("Death");
    public static int DeathType = Animator.StringToHash("DeathType");
    public static int PickUp = Animator.StringToHash("PickUp");
}
