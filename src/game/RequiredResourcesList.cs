/*
 * Asset listing base and additional resource sprites, loaded once from a Resources asset named
 * "RequiredResourcesList" and cached in a static field.
 */
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    [CreateAssetMenu(fileName = "RequiredResourcesList", menuName = "RequiredResources List")]
    public class RequiredResourcesList : ScriptableObject
    {
        public Sprite[] baseResources;
        public Sprite[] additionalResources;

        private static RequiredResourcesList instance;

        public static readonly int baseResourceCount = 5;

        public RequiredResourcesList()
        {
        }

        public static RequiredResourcesList Get()
        {
            // If the asset is missing, the load yields null and the next call tries again.
            if (instance == null)
            {
                instance = Resources.Load<RequiredResourcesList>("RequiredResourcesList");
            }

            return instance;
        }
    }
}
