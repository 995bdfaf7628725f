/*
 * Shows the time bar's fill by setting this object's SpriteMask alpha cutoff to the fill value.
 */
using UnityEngine;
 
namespace game
{
    public class CMaskTimeBar : CTimeBar
    {
        private SpriteMask mask;

        private void Awake()
        {
            mask = GetComponent<SpriteMask>();
            base.Awake();
        }

        protected override void SetImageFilling(float f)
        {
            mask.alphaCutoff = f;
        }
    }
}
