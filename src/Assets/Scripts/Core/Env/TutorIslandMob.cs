/*
 * A fixed training target with 100 health that can always be damaged and never takes critical
 * hits; the killing hit grants 50 XP and destroys it after 3 seconds.
 */
using Core;
using Core.Character;
using ConcreteSharedLogic.src;
using UnityEngine;

public class TutorIslandMob : MonoBehaviour, IDamageable
{
    public float Health = 100;
    void Start()
    {
        GetComponent<Animator>().SetFloat(AnimatorHashes.AttackSpeed, 0.5405405f);
    }

    public bool CanBeCritical()
    {
        return false;
    }

    public bool CanBeDamaged()
    {
        return true;
    }

    public void Damage(float value, GameObject sender)
    {

        // Hits after death are ignored.
        if(Health <= 0)
        {
            return;
        }

        // Unclamped: 100 health hit for 130 leaves -30, and the popup receives -30/100 = -0.3.
        Health -= value;

        SimpleUI.DamageShower.Notify(GameLocalization.Localize("tutorial_mob_name"), Health / 100, value, SimpleUI.EnemyType.Aggressive);
        if (Health <= 0)
        {
            IDieController dieController = GetComponent<IDieController>();
            
            
            UnitySharedLogic.Instance.SharedLogic.Get<ConcreteSharedLogic.Modules.ExperienceModule>().AddXPByReason(50); // exp for tutorial mob 
            
            dieController.DieWithDestroy(3f);
        }
    }
}
