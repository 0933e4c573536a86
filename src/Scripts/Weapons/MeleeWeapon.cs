/*
 * Casts a sphere from the head transform along its facing to find what a melee swing touches. Use
 * harvests the first extractable target, and Attack damages the first eligible damageable one.
 * Both share one hit buffer and finish with the target's own impact effect and sound hooks.
 * OnEnable must run first because it caches the animator layer index that Attack reads.
 */
using Core.Environments;
using UnityEngine;
using Core.Character;
using Core.Audio;
using Effects;
using DarkTonic.MasterAudio;

namespace Core.Weapons
{

    public class MeleeWeapon : AbstractTool
    {
        [SerializeField]
        private AttackStats _stats;
        [SerializeField]
        private GameObject _impactParticles;
        [SerializeField]
        private float _particlesLifeTime = 5;

        /// <summary>
        /// Pushed to the character mover through SetStateInput each time the weapon is enabled.
        /// </summary>
        [SerializeField]
        private float _state = 1f;

        private int _deathLayer;

        /// <summary>
        /// Reused by every cast so no array is allocated per swing; a cast reports at most 75 hits
        /// and drops any beyond that.
        /// </summary>
        private RaycastHit[] _hits = new RaycastHit[75];

        /// <summary>
        /// Multiplier for targets that report CanBeCritical, used only when OverridedGain is not
        /// positive; for example, damage 10 becomes 30.
        /// </summary>
        [SerializeField] private float _damageGain = 3f;

        public override void OnEnable()
        {
            base.OnEnable();
            _charMover.SetStateInput(_state);
            _deathLayer = _anim.GetLayerIndex("Death");
        }

        public override void Use()
        {
            base.Use();
            Ray ray = new Ray(_headTrans.position, _headTrans.forward);
            int count =
                Physics.SphereCastNonAlloc(ray, _stats.AttackWidth, _hits, _stats.AttackLength,
                _stats.AttackLayer, QueryTriggerInteraction.Collide);

            // Only the first count entries are valid; slots past it still hold hits from earlier
            // casts.
            Extract(count);
        }

        public override void Attack()
        {
            Ray ray = new Ray(_headTrans.position, _headTrans.forward);
            int count =
                Physics.SphereCastNonAlloc(ray, _stats.AttackWidth, _hits, _stats.AttackLength,
                _stats.AttackLayer, QueryTriggerInteraction.Collide);

            // The swing is cancelled while the death layer is in, or transitioning into, a state
            // tagged Death.
            AnimatorStateInfo asi = _anim.GetCurrentAnimatorStateInfo(_deathLayer);
            bool deathState = asi.IsTag("Death") || _anim.GetNextAnimatorStateInfo(_deathLayer).IsTag("Death");
            if (deathState)
            {
                return;
            }

            // A positive OverridedDamage replaces the stats damage; zero or less falls back to it.
            Hit(count, OverridedDamage > 0 ? OverridedDamage : _stats.Damage, _anim.gameObject);
        }

        private void Hit(int count, float damage, GameObject damager)
        {
            for (int i = 0; i < count; i++)
            {
                IDamageable damageObj = _hits[i].transform.GetComponent<IDamageable>();
                if (damageObj == null)
                {
                    continue;
                }

                if (!damageObj.CanBeDamaged())
                {
                    continue;
                }

                // Skips the wielder's own damageable so the swing does not hit its owner.
                IDamageable iAnim = damager.GetComponent<IDamageable>();
                if (iAnim == damageObj)
                {
                    continue;
                }

                if (damageObj.CanBeCritical())
                {
                    damage *= OverridedGain > 0 ? OverridedGain : _damageGain;
                }
                

                damageObj.Damage(damage, damager);
                OnAttack.Invoke(_hits[i].transform.gameObject, damage);

                ImpactEffect(_hits[i]);
                ImpactSound(_hits[i], SoundType.Hited);
                MasterAudio.PlaySound3DAtTransform("Hit_Universal", transform);

                // Stops at the first target that takes damage, so a swing hurts at most one
                // object, chosen by buffer order.
                break;

            }
        }

        private void Extract(int count)
        {

            for (int i = 0; i < count; i++)
            {
                IExtractable extractable = _hits[i].transform.GetComponent<IExtractable>();
                if (extractable == null)
                {
                    continue;
                }
                // Listeners are notified before the target's Extract runs.
                OnUse.Invoke(_hits[i].transform.gameObject);
                extractable.Extract();
                ImpactEffect(_hits[i]);
                ImpactSound(_hits[i], SoundType.Extract);
                break;
            }
        }

        /// <summary>
        /// Places a particle instance with its up axis along rot and destroys it after
        /// _particlesLifeTime seconds.
        /// </summary>
        private void SpawnImpact(Vector3 pos, Vector3 rot)
        {
            GameObject impactPart = Instantiate(_impactParticles);
            impactPart.transform.position = pos;
            impactPart.transform.up = rot;
            Destroy(impactPart, _particlesLifeTime);
        }

        /// <summary>
        /// Leaves the visual to the hit object's own IImpactEffect, if it has one, at the contact
        /// point and normal.
        /// </summary>
        private void ImpactEffect(RaycastHit hit)
        {
            IImpactEffect iImpEf = hit.transform.GetComponent<IImpactEffect>();
            if (iImpEf != null)
            {
                iImpEf.Impact(hit.point, hit.normal);
            }
        }

        private void ImpactSound(RaycastHit hit, SoundType soundType)
        {
            IImpactSound iImpS = hit.transform.GetComponent<IImpactSound>();
            if (iImpS != null)
            {
                iImpS.PlaySingle(soundType);
            }
        }
    }
}
