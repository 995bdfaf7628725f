/*
 * Holds a single option, CheckResources, with the explicit value 1.
 */
using UnityEngine;

namespace game
{
    public enum BubbleLineOptions
    {
        CheckResources = 1
    }
}
