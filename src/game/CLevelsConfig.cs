/*
 * Keeps the gold-time tables across scenes and returns the target time for a level and difficulty.
 * Awake keeps the first instance, destroys later copies, then fills a 3×2 table whose rows are
 * level kinds and whose columns are normal and hard.
 */
using System.Collections.Generic;
using UnityEngine;
namespace game
{
    public class CLevelsConfig : MonoBehaviour
    {
        public static CLevelsConfig Instance;

        public List<float> LevelsGoldTime;
        public List<float> ExtraLevelsGoldTime;
        public List<float> CollectorGoldTime;

        public List<float> HardLevelsGoldTime;
        public List<float> HardExtraLevelsGoldTime;
        public List<float> HardCollectorGoldTime;

        public List<Sprite> HeroSprites;
        

        List<float>[,] AllLevels = new List<float>[3, 2];
        void Awake()
        {
            if (Instance != null && Instance != this)
                Destroy(gameObject);
            else
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
                AddAll();
                AllLevels[0, 0] = LevelsGoldTime;
                AllLevels[1, 0] = ExtraLevelsGoldTime;
                AllLevels[2, 0] = CollectorGoldTime;

                AllLevels[0, 1] = HardLevelsGoldTime;
                AllLevels[1, 1] = HardExtraLevelsGoldTime;
                AllLevels[2, 1] = HardCollectorGoldTime;
            }
        }
        void AddAll()
        {
        }
        /// <summary>
        /// Level 105 on HARD gives index 5 and kind 1, so it reads HardExtraLevelsGoldTime[5].
        /// Kinds above 1 collapse to 2, so 342 reads a collector list. Any difficulty other than
        /// HARD uses column 0.
        /// </summary>
        public float GetGoldTime(int level,DIFFICULTY_NAMES difficulty)
        {
            var number = level % 100;
            var type = level / 100;
            type = type > 1 ? 2 : type;
            int difficultyN = difficulty == DIFFICULTY_NAMES.HARD ? 1 : 0;
            return GetElementByIndex(AllLevels[type, difficultyN], number);
        }

        private float GetElementByIndex(List<float> list, int i)
        {
            // An index past the end of the list yields 0 rather than an exception.
            return i >= list.Count ? 0:list[i];
        }
    }
}
