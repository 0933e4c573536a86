/*
 * Moves a projectile each LateUpdate by raycasting ahead the distance it will cover this frame. On
 * a hit within the attack layers, it damages an IDamageable found among the collider's parents by
 * a random amount, fires OnImpact and destroys itself. On a miss, it steps forward while gravity
 * bends its heading. It also destroys itself when its lifetime runs out.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Core.Weapons.Bullets
{
    public class Bolt : MonoBehaviour
    {
        [SerializeField]
        private float _lifeTime = 5f;
        [SerializeField]
        private float _speed = 100f;
        [SerializeField]
        private float _minDamage;
        [SerializeField]
        private float _maxDamage;
        [SerializeField]
        private Vector3 _gravityForce = new Vector3(0,-0.1f,0);
        [SerializeField]
        private LayerMask _attackLayers;

        public UnityEvent OnImpact;

        private RaycastHit _hit;
        private Ray _ray = new Ray();
        private Transform _selfTrans;

        private void Start()
        {
            _selfTrans = transform;
        }

        private void LateUpdate()
        {
            _ray.origin = _selfTrans.position;
            _ray.direction = _selfTrans.forward;
            // The ray length equals the step taken on a miss, so the bolt checks exactly the
            // segment it is about to travel; trigger colliders are ignored.
            if (Physics.Raycast(_ray, out _hit, _speed * Time.deltaTime, _attackLayers, 
                QueryTriggerInteraction.Ignore))
            {
                IDamageable damageable = _hit.collider.GetComponentInParent<IDamageable>();
                if (damageable != null)
                {
                    float damage = Random.Range(_minDamage, _maxDamage);
                    damageable.Damage(damage, gameObject);
                    OnImpact.Invoke();
                }

                // Any hit destroys the bolt, whether or not the target could be damaged.
                Destroy(gameObject);
            }
            else
            {
                // With speed 100, gravity (0,-0.1,0) and deltaTime 0.02, the velocity is
                // forward*100 + (0,-0.002,0) and the step is about 2 units. LookAt then tilts the
                // bolt slightly downward, and _speed becomes the new magnitude, just above 100.
                Vector3 pos = _selfTrans.forward * _speed;
                Vector3 grav = _gravityForce * Time.deltaTime;
                Vector3 velocity = pos + grav;
                Vector3 shootTo = _selfTrans.position + velocity * Time.deltaTime;
                _selfTrans.LookAt(shootTo);
                _speed = velocity.magnitude;
                _selfTrans.position = shootTo;
            }

            _lifeTime -= Time.deltaTime;
            if (_lifeTime <= 0)
            {
                Destroy(gameObject);
            }
        }

        public float GetDamage()
        {
            // Returns only the minimum damage; CrossBowWeapon uses it to rank bolt prefabs.
            return _minDamage;
        }
    }
}
