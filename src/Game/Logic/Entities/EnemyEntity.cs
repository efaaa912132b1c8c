/*
 * Enemy that steers toward the player every frame, speeding up by acceleration up to maxSpeed
 * while held at its spawn height. It damages the player once per attackPeriod while within
 * damageDistance. Projectile hits hurt it only when the projectile's index matches its own. On
 * death it credits the score locally or sends it to the owning player over the network.
 */
using UnityEngine;
using Game.Logic;

namespace Game.Logic.Entities
{
    [RequireComponent(typeof(Rigidbody))]
    public class EnemyEntity : Entity
    {
        public float damageDistance = 2; //Distance on which enemy will damage player
        public float startSpeed = 1.0f; //Initial speed
        public float acceleration = 0.5f; //Acceleration over time

        public float damage = 1.0f;
        public float attackPeriod = 5.0f;

        protected Rigidbody _body;
        protected bool isInAttackDistance = false;

        private float nextAttackTime;
        
        private float initialYPosition;
        
        public override void Set(EntitySetter es)
        {
            startSpeed = es.startSpeed;
            acceleration = es.acceleration;
            // Speed values are copied first; the base call then draws health, max speed and points
            // value from the same setter.
            base.Set(es);
        }

        protected override void OnStart()
        {
            base.OnStart();
            _body = GetComponent<Rigidbody>();
            _body.AddRelativeForce(new Vector3(0, 0, startSpeed), ForceMode.VelocityChange);
            initialYPosition = transform.position.y;
        }
        
        protected override void OnKill()
        {
            // Index 0 or the local player's index scores here; any other owner is sent value * 10,
            // e.g. 150 for the default value of 15.
            if (index == 0 || index == Network.Controller.singleton.index)
                spawner.master.score.Add(value);
            else
                Network.Controller.addScore.Send(index, value * 10);

			Game.Utils.AudioController.EntityDestroyed (transform.position);
        }

        protected override void OnDamage(float dmg)
        {
            // Unlike the base OnDamage, this raises no onEntityGetDamageEvent.
            currentHealth -= dmg;
        }

        void Update()
        {
            transform.LookAt(Player.instance.transform.position);
            // Speed grows from the current velocity each frame, e.g. 2 + 0.5 * 0.02 = 2.01,
            // clamped to 0..maxSpeed.
            float speed = _body.velocity.magnitude;
            speed += acceleration * Time.deltaTime;
            speed = Mathf.Clamp(speed, 0, maxSpeed);

            // Velocity is cleared and reapplied along the new facing so the enemy turns toward the
            // player instead of drifting; the y reset keeps LookAt from carrying it up or down.
            _body.velocity = Vector3.zero;
            _body.AddRelativeForce(new Vector3(0, 0, speed), ForceMode.VelocityChange);
            transform.position = new Vector3(transform.position.x, initialYPosition, transform.position.z);
            HandleAttack();
        }

        protected override void OnProjectileCollision(Game.Weapons.Projectile projectile)
        {
            if (projectile.index != index) return;
            Damage(projectile.damage);
            projectile.DeleteNetwork();
            Game.Utils.AudioController.LaserHit(transform.position);
        }
        
        protected void OnPlayerNearEnoughToAttack()
        {
        }
        
        protected void OnPlayerFarToAttack()
        {
        }
        
        protected void AttackPlayer()
        {            
            Player.singleton.Damage(damage);
        }
        
        /**
         *  Detects whether enemy could start attacking player (In distance) and handles timing for periodical attack  (damage)
         */
        private void HandleAttack()
        {
            // isInAttackDistance makes the enter and leave hooks fire once per crossing, not every
            // frame.
            if (IsPlayerNearEnoughToAttack() && !isInAttackDistance)
            {
                isInAttackDistance = true;
                OnPlayerNearEnoughToAttack();
            } else if (!IsPlayerNearEnoughToAttack() && isInAttackDistance)
            {
                isInAttackDistance = false;
                OnPlayerFarToAttack();
            }
            
            // nextAttackTime starts at 0, so the first attack lands on the first frame in range
            // and then once per attackPeriod.
            if (isInAttackDistance && Time.time > nextAttackTime)
            {
                nextAttackTime = Time.time + attackPeriod;
                AttackPlayer();
            }
        }
        
        private bool IsPlayerNearEnoughToAttack()
        {
            float distance = Vector3.Distance(Player.singleton.transform.position, transform.position);
            return distance < damageDistance;
        }
    }
}
