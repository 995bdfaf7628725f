using UnityEngine;
using UnityEngine.Events;

namespace BangGame
{
    /// <summary>
    /// A target that fires back at the player; each shot raises OnShoot, which the scene wires to
    /// the round's timer (CountDownTimer.ChangeTime with a negative delta).
    /// </summary>
    public class ShootingTarget : Target
    {
        public UnityEvent OnShoot; // shot effect

        protected void Shoot()
        {
            // A target that was hit has its collider off and shoots no more.
            if (GetComponent<Collider2D>().enabled)
                OnShoot.Invoke();
        }
    }
}
