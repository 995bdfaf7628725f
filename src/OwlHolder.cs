/*
 * Loads an animated owl prefab from Resources as a child of this object and switches it between
 * two looks. Inactive means every sprite is tinted black and the animator is stopped; active means
 * a white tint and a running animator. Click fires the owl's "Click" trigger.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class OwlHolder : MonoBehaviour
{
    private Animator owlAnimator;
    private List<SpriteRenderer> spriteRenderers;

    public void LoadOwl(string path)
    {
       owlAnimator = Instantiate(Resources.Load<Animator>(path), transform);
        spriteRenderers = owlAnimator.GetComponentsInChildren<SpriteRenderer>().ToList();
        SetOwlActive(false);
    }

    public void SetOwlActive(bool active)
    {
        // Both null checks let SetOwlActive run before any owl has been loaded.
        if (spriteRenderers != null)
            foreach (var spr in spriteRenderers)
                spr.color = active ? Color.white : Color.black;

        if (owlAnimator != null)
            owlAnimator.enabled = active;

        // Activating also turns on the parent's Animator if it has one; deactivating leaves that
        // Animator as it is.
        if (active)
        {
            var anim = transform.parent.GetComponent<Animator>();
            if (anim)
                anim.enabled = true;
        }
    }

    public void Click()
    {
        if (owlAnimator)
            owlAnimator.SetTrigger("Click");
    }
}
