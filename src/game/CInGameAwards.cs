/*
 * Tracks achievement progress during a level and shows a sliding popup when a goal is reached.
 * Counters in level_awards start at zero on each enable and grow through AddProgress. They are
 * added to the saved profile totals by SaveResults, or, for one counter, at the moment its
 * achievement completes. After each scene load the popup panel is looked up again by name, and
 * popups queue behind one another through a shared start time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using System.Text;
using System.Linq;
using UnityEngine.SceneManagement;

namespace game
{
    /// <summary>
    /// A goal met when the counter named by Need reaches NeedCount in total. As a struct it is
    /// copied out of the list, so changes must be written back.
    /// </summary>
    public struct Achievment
    {
        public string Need;
        public int NeedCount;
        public Sprite Image;
        public string Name;
        public bool isComplete;
        public string Key;

        public Achievment(string _need, int _needCount, Sprite _image, string _name, string _key)
        {
            Need = _need;
            NeedCount = _needCount;
            Image = _image;
            Name = _name;
            isComplete = false;
            Key = _key;
        }
    }

    public class CInGameAwards : MonoBehaviour
    {
        public static CInGameAwards Instance { get; private set; }
        /// <summary>
        /// Static and shared. CheckAchievment does nothing while it is null.
        /// </summary>
        public static List<Achievment> Achievments;
        Dictionary<string, int> level_awards;

        RectTransform achievmentPanel;
        float showTime = 3;
        float lastStartTime = 0f;
        public List<string> award_medal_image;

        void OnEnable()
        {
            Instance = this;
            // Sets the first popup slot in the future: an achievement 1 s after enable waits 3 + 3
            // - 1 = 5 s.
            lastStartTime = Time.unscaledTime + showTime;
            award_medal_image = new List<string>();
            // Only these names are counted; AddProgress drops any other name.
            level_awards = new Dictionary<string, int>{
                            { "ach_road_1", 0},
                            { "ach_wigwam", 0},
                            { "ach_city", 0},
                            { "ach_wreath", 0},
                            { "ach_garden", 0},
                            { "ach_people", 0},
                            { "ach_tir", 0},
                            { "ach_stars", 0},
                            { "ach_owl", 0},
                            { "ach_stars_1", 0},
                            { "ach_bonuses", 0},
                            { "ach_road_2", 0},
                            { "ach_food", 0},
                            { "ach_TNT", 0},
                            { "ach_stone", 0},
                            { "ach_gold", 0},
                            { "ach_wood", 0},
                            { "ach_letter", 0},
                            { "ach_tools", 0},
                            { "ach_coal", 0},
                            { "ach_limestone", 0},
                            { "ach_fire", 0},
                            { "ach_ferris", 0},
                            { "ach_business", 0},
                            { "ach_exhibition", 0},
                            { "ach_levels_suburbs", 0},
                            { "ach_levels_forest", 0},
                            { "ach_levels_city", 0},
                            { "ach_levels_snow", 0},
                            { "ach_levels_river", 0},
                            { "ach_levels_prairies", 0},
                            { "ach_levels_ce", 0},
                            { "ach_levels_exhibition", 0},
                         };


            // The callback is added on enable and removed on disable, so only an enabled instance
            // reacts to scene loads.
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnLevelFinishedLoading;
        }

        void OnDisable()
        {
            UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnLevelFinishedLoading;
        }


        public void SaveResults()
        {
            foreach (var a in level_awards)
            {
                // Adds the level counts to the saved totals, for example 10 saved plus 4 earned
                // gives 14, then zeroes them so they are never added twice.
                ProfileManager.SetProperty(a.Key, ProfileManager.GetProperty(a.Key) + a.Value);
            }
            level_awards.Keys.ToList().ForEach(k => level_awards[k] = 0);
            ProfileManager.SaveProfile();
        }

        void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
        {
            // "evel" matches both "Level" and "level". If no panel is found, the panel from an
            // earlier scene stays assigned.
            if (scene.name.Contains("evel") || scene.name.Contains("Bonus"))
            {
                GameObject GO = GameObject.Find("AchievmentPanel");
                if (!GO) return;
                achievmentPanel = GO.GetComponent<RectTransform>();
            }
            if (scene.name.Contains("Map"))//map
            {
                FindObjectOfType<AwardsControl>().SetAwardsValue(true);
                GameObject GO = GameObject.Find("AchievmentPanel");
                if (!GO) return;
                achievmentPanel = GO.GetComponent<RectTransform>();
            }
        }

        StringBuilder stringBuilder = new StringBuilder();
        /// <summary>
        /// isAddHiden picks either the hidden or the shown resources. The stroke resources feed
        /// ach_people and the train load feeds ach_road_1. Hidden resources use their own name, and
        /// shown ones map to "ach_" plus the name without "_res", so "gold_res" becomes "ach_gold".
        /// The builder is reused across calls.
        /// </summary>
        public void AddProgress(ResourceList resList, bool isAddHiden)
        {
            foreach (var it in resList)
                if (ResourceList.IsNeedShow(it.Key) != isAddHiden)
                {
                    if (it.Key.name == "farmer_stroke" || it.Key.name == "indian_stroke")
                        AddProgress("ach_people", it.Value);
                    else if (it.Key.name == "train_load_objective")
                        AddProgress("ach_road_1", it.Value);
                    else if (!ResourceList.IsNeedShow(it.Key))
                        AddProgress(it.Key.name, it.Value);
                    else
                        AddProgress((stringBuilder.Clear()
                                    .Append("ach_").Append(it.Key.name)
                                    .Replace("_res", "")).ToString(), it.Value);
                }
        }

        public void AddProgress(string _name, int _count)
        {
            if (!level_awards.ContainsKey(_name))
                return;
            level_awards[_name] += _count;
            CheckAchievment(_name);
        }

        public void CheckAchievment(string _name)
        {
            // While there is no panel, progress is still counted but nothing is completed.
            if (achievmentPanel == null)
                return;
            if (Achievments == null)
                return;
            for (int i = 0; i < Achievments.Count; i++)
            {
                Achievment a = Achievments[i];
                if (_name == a.Need)
                {
                    // Example: NeedCount 100, 80 saved and 25 this level gives 105, so the
                    // achievement completes. The 25 then move into the profile and the level
                    // counter resets, which keeps SaveResults from adding them again.
                    var cur = level_awards[_name];
                    var old = ProfileManager.GetProperty(_name);
                    if (!a.isComplete && a.NeedCount <= cur + old)
                    {
                        a.isComplete = true;
                        Achievments[i] = a;
                        ProfileManager.SetProperty(_name, ProfileManager.GetProperty(_name) + level_awards[_name]);
                        ProfileManager.SaveProfile();
                        level_awards[_name] = 0;
                        ShowPanel(a, achievmentPanel);
                    }
                }
            }
        }

        void ShowPanel(Achievment achiev, RectTransform panel)
        {
            // curTime is how long until the previous popup's slot ends. If the last one started at
            // 10 with showTime 3, a call at 11 waits 2 s and records 13 as the new start. A call
            // at 20 gives a negative value, starts at once and records 20.
            float curTime = lastStartTime + showTime - Time.unscaledTime;
            StartCoroutine(MovePanel(achiev, curTime, panel));
            lastStartTime = Time.unscaledTime + Mathf.Max(curTime, 0f);
        }

        /// <summary>
        /// Splits showTime into thirds: slide up by the panel's height, hold, then slide back. It
        /// uses unscaled time, so it still runs while the game is frozen. Child 0 takes the icon
        /// and child 2 the name.
        /// </summary>
        IEnumerator MovePanel(Achievment achiev, float waitTime, RectTransform panel)
        {
            if (waitTime > 0f)
                yield return new WaitForSecondsRealtime(waitTime);
            float timePart = showTime / 3f;
            panel.GetChild(0).GetComponent<Image>().sprite = achiev.Image;
            panel.GetChild(2).GetComponent<Text>().text = achiev.Name;
            Vector2 minVector = new Vector2(0, panel.anchoredPosition.y);
            Vector2 maxVector = minVector + new Vector2(0, panel.sizeDelta.y);
            float t = 0f;
            while (t < timePart)
            {
                panel.anchoredPosition = Vector2.Lerp(minVector, maxVector, t / timePart);
                yield return null;
                t += Time.unscaledDeltaTime;
            }
            panel.anchoredPosition = maxVector;
            yield return new WaitForSecondsRealtime(timePart);

            t = Time.fixedUnscaledDeltaTime;
            while (t < timePart)
            {
                panel.anchoredPosition = Vector2.Lerp(maxVector, minVector, t / timePart);
                yield return null;
                t += Time.unscaledDeltaTime;
            }
            panel.anchoredPosition = minVector;
        }
    }
}
