using System;
using UnityEngine;

namespace game
{
    /// <summary>
    /// A level's skill entry; the level applies its type once when it starts.
    /// </summary>
    [Serializable]
    public class Skill
    {
        public SkillType type;
    }
}
