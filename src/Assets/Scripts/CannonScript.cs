/*
 * Chooses a projectile prefab from the shot speed upgrade level at Start. Each time Fire is
 * called, it spawns that prefab and a muzzle effect at the muzzle. Every shot also raises the
 * shared temperature state.
 */
using UnityEngine;

namespace Assets.Scripts {
    public class CannonScript : MonoBehaviour {
        public Transform Muzzle;
        public GameObject MuzzleEffect;

        /// <summary>
        /// Chosen once in Start from the level-specific prefabs below.
        /// </summary>
        private GameObject Projectile;

        public GameObject ProjectileL0;
        public GameObject ProjectileL1;
        public GameObject ProjectileL2;
        public GameObject ProjectileL3;
        public GameObject ProjectileL4;
        public GameObject ProjectileL5;

        public float IncreaseTemperature = 10f;

        private void Start() {
            switch (Singleton<Improvements>.Instance.ShotSpeedLevel)
            {
                case 1:
                    Projectile = ProjectileL1;
                    break;
                case 2:
                    Projectile = ProjectileL2;
                    break;
                case 3:
                    Projectile = ProjectileL3;
                    break;
                case 4:
                    Projectile = ProjectileL4;
                    break;
                case 5:
                    Projectile = ProjectileL5;
                    break;
                // Level 0 and any level outside 1 to 5, including negative values, use the base
                // projectile.
                default:
                    Projectile = ProjectileL0;
                    break;
            }
        }

        public void Fire() {
            Instantiate(Projectile, Muzzle.position, Muzzle.rotation);
            Instantiate(MuzzleEffect, Muzzle.position, Muzzle.rotation);
            // Each shot adds IncreaseTemperature, 10 by default, so three shots add 30.
            Singleton<TemperatureState>.Instance.Increase(IncreaseTemperature);
        }
    }
}
