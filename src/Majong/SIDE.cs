/*
 * Names a neighbour direction on the tile grid. MajongController links chips with TOP, BOTTOM,
 * LEFT and RIGHT.
 */
using UnityEngine;

namespace Majong
{
    public enum SIDE
    {
        TOP,
        BOTTOM,
        LEFT,
        RIGHT,
        ABOVE
    }
}
