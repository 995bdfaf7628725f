using UnityEngine;

namespace game
{
    /// <summary>
    /// A named hero (hero_type), the first child of its home building. It joins the units as a
    /// worker does, and CUnitController.GetHero finds it by type.
    /// </summary>
    public class CHero : CWorker
    {
    }
}
