/*
 * A shooting target that, after reaching its destination, shoots at a fixed interval and sways
 * left and right. Both loops run until their coroutines are stopped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShootingFloatingTarget : BangGame.ShootingTarget
{
    [SerializeField]
    private float shootingTimeInterval = 3f;
    
    [SerializeField]
    private float floatingInterval = 4;
    
    [SerializeField]
    private float floatingSpeed = 1;
    
	protected override IEnumerator Move (Vector3 to, float speed)
	{
        // The sway starts only after the base move finishes.
        yield return base.Move(to, speed);
        StartCoroutine(Shooting());

        while (true)
        {
            Speed = floatingSpeed;
            // With floatingInterval 4, the target moves 4 units right, then 4 units left, and the
            // sign flips after each leg.
            yield return base.Move(transform.position + Vector3.right * floatingInterval, Speed);
            floatingInterval *= -1;
        }
    }

    private IEnumerator Shooting()
    {
        while (true)
        {
            yield return new WaitForSeconds(shootingTimeInterval);
            Shoot();
        }
    }
}
