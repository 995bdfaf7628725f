/*
 * Serializable stage cost: a ResourceList plus a sprite for a special requirement.
 */
using System;
using UnityEngine;

namespace game
{
    [Serializable]
    public struct StagePrice
    {
        public Sprite SpecialRequirementsSprite;
        public ResourceList Resources;
    }
}
