/*
 * Declares GetLoad, a callback that takes no arguments and returns a float.
 */
using UnityEngine;

namespace game
{
    public delegate float GetLoad();
}
