/*
 * Builds the level map from saved progress and updates map-wide achievements from medal and owl
 * counts. Each level button, found by name, is unlocked, given its stars and joined by road
 * pieces. Level ids carry an offset per group: standard from 1, extra from 101, collections from
 * 1001. The activator arrays map an id's last two digits to the level that must be finished first.
 * InstantiateButtons records each group's next playable level in lastLevels; Start uses it to
 * scroll the map and PlayLastLevel uses it to launch that level.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

namespace game
{
    public class CMapScene : MonoBehaviour
    {
        //Add or remove according to the number of levels
        public int debug_levels_count = 13;
        public int extra_levels_count = 18;
        public int collections_levels_count = 15;
        public Sprite[] extraSprites = new Sprite[5];
        public Sprite[] starSprites = new Sprite[5];
        
        /// <summary>
        /// Indexed by level id modulo 100. Each entry is the id whose medal unlocks that level. An
        /// entry equal to its own id, as for level 1, means the level needs nothing.
        /// </summary>
        public int[] standartLevelActivators = 
        {
            0,1,1,2,3,4,5,6,7,8,9,10,11,12,13,14,15,16,17,18,19,20,21,22,23,24,25,26,27,28,29,30,31,32,33,34,35,36,37,38,39,40,41,42,43,44
        };

        /// <summary>
        /// Same scheme for extra levels: level 103 needs level 102, while 101 points to itself and
        /// so needs nothing.
        /// </summary>
        public int[] extraLevelActivators = 
        {
            0,
            101,101,102,103,104,105,
            106,107,108,109,110,111,
            112,113,114
        };
        /// <summary>
        /// Same scheme for collection levels; 1001 points to itself.
        /// </summary>
        public int[] collectionsLevelActivators = 
        {
            0,
            1001,1001,1002,1003,1004,1005,
            1006,1007,1008,1009,1010,1011,
            1012,1013,1014
        };

        /// <summary>
        /// Counts three-star levels per zone achievement name. It persists across
        /// InstantiateButtons calls, so each group's counts add to those of the groups built
        /// earlier.
        /// </summary>
        private Dictionary<string, int> levelZonesAchivements = new Dictionary<string, int>();
        
        //Parameters of the last target levels - 0 - main, 1 - extra, 2 - collections.
        int[] lastLevels;

        public void MoveToGame(Button _button) //Runs the clicked level
        {
            // The button's GameObject name is the scene name, so a button named level_5 loads
            // scene level_5.
            SceneManager.Instance.MoveToScene(_button.gameObject.name);
        }

        /// <summary>
        /// Stores the scene to load after a cartoon ends, under the same key the main menu sets
        /// before the first cartoon.
        /// </summary>
        public void SetAfterCartooneScene(string sceneName)
        {
            ProfileManager.SetString("AfterCartooneScene", sceneName);
        }
        
        public void MoveToCartoon(Button _button) //Runs the clicked cartoon
        {
            SceneManager.Instance.MoveToScene(_button.name);
        }

        public void MoveBackToMenu()
        {
            SceneManager.Instance.MoveToSceneFast("MainMenuScene");
        }

        public void ShowBubble(Button _button) //Shows button tip with its name
        {
            // Shows no tip for locked buttons, or while the left mouse button is held down.
            if (!_button.interactable || Input.GetMouseButton(0))
                return;
            bubble.SetActive(true);
            // Drops the six-character prefix before the number. Ids whose last two digits exceed
            // 60 show the id minus 60, and any id above 60 gets " (A)". For example, level_7 shows
            // 7 and level_105 shows "5 (A)".
            int index = int.Parse(_button.gameObject.name.Remove(0, 6));
            string level = index % 100 > 60 ? (index - 60).ToString() : (index % 100).ToString();
            if (index > 60)
                level += " (A)";
            bubble.transform.position = _button.GetComponent<Transform>().position;
            Text bubble_text = bubble.GetComponentInChildren<Text>();
            Transform image_transform = bubble.GetComponentInChildren<Image>().transform;
            bubble_text.text = level;
            bubble.transform.localScale = new Vector3(1, 1, 1);
            image_transform.localScale = new Vector3(1, 1, 1);
        }
        public void ShowNamedBubble(Button _button) //Shows button tip with its name
        {
            if (!_button.interactable)
                return;
            bubble.SetActive(true);
            Transform bubbleTransform = bubble.transform;
            Text bubble_text = bubble.GetComponentInChildren<Text>();
            Transform image_transform = bubble.GetComponentInChildren<Image>().transform;
            bubbleTransform.position = _button.GetComponent<Transform>().position;
            
            // Splits the name at its last underscore into a text key and a parameter; Zone_3 gives
            // key Zone and value 3.
            int index = _button.gameObject.name.LastIndexOf('_');
            string key = _button.gameObject.name.Remove(index);
            string value = _button.gameObject.name.Remove(0, key.Length + 1);
            bubble_text.text = TextReplaceController.GetTextWithParameter(key, value);
            
            
            bubble.transform.localScale = new Vector3(1, 1, 1);
            image_transform.localScale = new Vector3(1, 1, 1);
        }

        public void ShowBubble(string key)
        {
            bubble.SetActive(true);
            // Places the bubble at the world origin and leaves its current scale as it is.
            bubble.transform.position = Vector2.zero;
            bubble.GetComponentInChildren<Text>().text = TextReplaceController.GetText(key);
        }
        
        public void ShowBubbleNamedButton(Button _button, int openLevel) //Shows which level unlocks the button
        {
            // Only locked buttons get this tip. It names the prerequisite level passed in as
            // openLevel.
            if (_button.interactable)
                return;
            bubble.SetActive(true);
            Transform bubbleTransform = bubble.transform;
            Text bubble_text = bubble.GetComponentInChildren<Text>();
            Transform image_transform = bubble.GetComponentInChildren<Image>().transform;
            bubbleTransform.position = _button.GetComponent<Transform>().position;
            bubble_text.text = TextReplaceController.GetTextWithParameter("AfterLevel", TextReplaceController.GetShortLevelName(openLevel));
            
            bubble.transform.localScale = new Vector3(1, 1, 1);
            image_transform.localScale = new Vector3(1, 1, 1);
        }
        
        public void HideGoldStarBubble()
        {
            GameObject gold_star_bubble = GameObject.Find("gold_star_buble");
            gold_star_bubble.gameObject.SetActive(false);
        }
        
        public void PlayLastLevel() // Runs the last unlocked level
        {
            // Clicks the recorded level's button as if it were pressed. While nothing is recorded
            // the id is -1, so no level_-1 object is found and nothing happens.
            GameObject.Find($"level_{GetLastLevel()}")?.GetComponent<Button>().onClick.Invoke();
        }

        private int GetLastLevel()
        {
            // In collector mode, a playable collection level takes priority. The extra-level slot
            // is never read here.
            if (!GameController.IsCollectorMode || lastLevels[2] <= 0)
            {
                return lastLevels[0];
            }
            else
            {
                return lastLevels[2];
            }
        }

        public void Quit()
        {
            Application.Quit();
        }

        public void HideBubble()
        {
            if(bubble)
                bubble.SetActive(false);
        }

        public GameObject bubble;
        public AudioClip bonusLevelMove;
        private RectTransform Move;

        /// <summary>
        /// Awake runs before Start. It resets lastLevels to -1, meaning nothing is recorded, and
        /// finds the scrolling content Move before InstantiateButtons writes to them.
        /// </summary>
        private void Awake()
        {
            lastLevels = new int[3] { -1, -1, -1 };
            Move = GameObject.Find("Move").GetComponent<RectTransform>();
        }
        
        private void SetCartoons()
        {
            // With map cheats on, the cartoon buttons keep whatever state they already have.
            if (GameController.IsMapCheats)
                return;
            
            // Cartoon i unlocks when level cartoonActivators[i] has a medal. Index 0 is never
            // read, so cartoon_2 needs level 12 and cartoon_5 needs level 1010.
            int[] cartoonActivators =
            {
                0, 0, 12, 50,1001,1010
            };
            
            for (int i = 1; i < cartoonActivators.Length; i++)
            {
                bool isAchieved = ProfileManager.GetLevelMedal(cartoonActivators[i]) > 0; 
                GameObject button_cartoon = GameObject.Find($"cartoon_{i}");
                if (button_cartoon)
                    button_cartoon.GetComponent<Button>().interactable = isAchieved;
            }
        }
        private void Start()
        {
            // Gives level 0 a medal. Level 0 is what cartoon_1 and index 0 of each activator array
            // point to.
            ProfileManager.SetProperty("level0_medal", 1);

            bool isCheats = GameController.IsMapCheats,
                 isCollect = GameController.IsCollectorMode;

            SetCartoons();
          
            // Only standard stars, plus collection stars in collector mode, are summed into
            // completedLvlsCount. Extra levels are built later and their stars are not added.
            int completedLvlsCount = InstantiateButtons(Move.Find("StandartLevels"), debug_levels_count, 0, isCheats, starSprites);
            if (isCollect)
            {
                completedLvlsCount += InstantiateButtons(Move.Find("ColectionsLevels"), collections_levels_count, 1000, isCheats, starSprites);
            }

            if (ProfileManager.GetLevelMedal(1) == 3)
            {
                ChangeAchivment("ach_stars_1", 1);
            }

            // Counts three-star levels among standard ids 1 to debug_levels_count and collection
            // ids from 1001 upward. ChangeAchivment passes on only increases.
            int starsCount = 0;
            for (int i = 1; i <= debug_levels_count; i++)
            {
                if (ProfileManager.GetLevelMedal(i) == 3)
                {
                    starsCount++;
                }
            }
            for (int i = 1; i <= collections_levels_count; i++)
            {
                if (ProfileManager.GetLevelMedal(i + 1000) == 3)
                {
                    starsCount++;
                }
            }
            ChangeAchivment("ach_stars", starsCount);


            // Counts the levels with a nonzero Owl_{id} property in the same two groups.
            int owlsAmount = 0;
            for (int i = 1; i <= debug_levels_count; i++)
            {
                if (ProfileManager.GetProperty($@"Owl_{i}") != 0)
                {
                    owlsAmount++;
                }
            }
            for (int i = 1; i <= collections_levels_count; i++)
            {
                if (ProfileManager.GetProperty($@"Owl_{i + 1000}") != 0)
                {
                    owlsAmount++;
                }
            }
            ChangeAchivment("ach_owl", owlsAmount);
            InstantiateButtons(Move.Find("ExtraLevels"), extra_levels_count, 100, isCheats, extraSprites);


            //Hides the collection bubble
            GameObject plushBumpers = GameObject.Find("collection_bubble");
            // The collection tip is hidden first. It is shown again below only when the last
            // standard level is done, level 1001 has no medal yet and collector mode is on.
            plushBumpers?.SetActive(false);
            //if the last standard level is completed
            if(ProfileManager.GetLevelMedal(debug_levels_count) > 0)
            {
                //Unlocks the collection levels
                if(GameObject.Find("collection_blocker"))
                {
                    GameObject.Find("collection_blocker").gameObject.SetActive(false);
                }

                //Prompts on plush bumpers
                if (ProfileManager.GetProperty("level1001_medal") <= 0 & isCollect)
                {
                    plushBumpers?.SetActive(true);
                }
            }

            int third_level_count = 0;
            // Counts three-star extra levels for ids 101 up to 100 plus the last index of
            // extraLevelActivators, which is 101 to 114 with the current array.
            for (int i = 1; i < extraLevelActivators.Length; i++)
            {
                if (ProfileManager.GetLevelMedal(i + 100) == 3)
                {
                    third_level_count++;
                }
            }
            ChangeAchivment("ach_tir", third_level_count);

            int lastLevel = isCollect && lastLevels[2] > 0? lastLevels[2] : lastLevels[0];
            // Resetting here matters twice. With no recorded level the map starts at its origin,
            // and the shift below is measured from zero.
            Move.position = Vector3.zero;
            //Restores the camera to the previous position
            if (lastLevel > 0)
            {
                Vector3 position = GameObject.Find($"level_{lastLevel}").transform.position;
                position.z = 0;
                // Move is zero at this point, so setting it to minus the button's position moves
                // that button to the world origin. The zeroed z keeps the content at depth 0.
                Move.position = -position;

                ScrollRect scrollRect = Move.parent.parent.GetComponent<ScrollRect>();
                Vector2 normalizedPosition = scrollRect.normalizedPosition;
                // Clamps the scroll position to 0..1 on both axes, so the jump never places the
                // view past the content's edges.
                normalizedPosition = Vector2.Min(Vector2.Max(normalizedPosition, Vector2.zero), Vector2.one);
                scrollRect.normalizedPosition = normalizedPosition;
            }

            // A stored value of zero or less means unset and falls back to 5. For example, 5
            // needed with 7 stars summed above shows the bonus mark.
            int needBonusStarCount = ProfileManager.GetProperty("BonusNeedStarCount");
            if (needBonusStarCount <= 0)
                needBonusStarCount = 5;
            GameObject.Find("BonusExclamation").SetActive(needBonusStarCount <= completedLvlsCount);

            ProfileManager.SaveProfile();
        }

        /// <summary>
        /// Only ever raises an achievement: the gap between the new count and the stored one is
        /// sent as progress, and the new count is stored. Stored 4 with count 7 sends 3; count 3
        /// sends nothing and keeps 4.
        /// </summary>
        void ChangeAchivment(string achName, int count)
        {
            int differense = count - ProfileManager.GetProperty(achName);
            if (differense > 0)
            {
                CInGameAwards.Instance.AddProgress(achName, differense);
                ProfileManager.SetProperty(achName, count);
            }
        }
        /// <summary>
        /// Sets up one group's buttons, ids shift+1 to shift+level_count, and returns the sum of
        /// the positive star counts that InitButton reports.
        /// </summary>
        private int InstantiateButtons(Transform LevelsHolder, int level_count, int shift, bool isCheats, Sprite[] sprites)
        {
            int starsCount = 0;
            int last_level = 0;

            Transform pointer = LevelsHolder.Find("pointer");
            Transform road = LevelsHolder.Find("road");

            for (int i = shift + 1; i <= level_count + shift; i++)
            {
                LevelButton buttonObject = LevelsHolder.Find($"level_{i}")?.GetComponent<LevelButton>();
                if (buttonObject != null)
                {
                    int starCount = buttonObject.InitButton(i);
                    if (starCount > 0)
                    {
                        starsCount += starCount;
                    }
                    // An unfinished level whose prerequisites all have medals is the next playable
                    // one. It is marked -1 so it stays clickable but shows no road, and the
                    // pointer moves to it. Ids go up, so the highest such level ends up in
                    // last_level.
                    if (starCount == 0 && AllPreviousDone(i))
                    {
                        starCount = -1;
                        last_level = i;

                        if (pointer)
                        {
                            pointer.transform.position = buttonObject.transform.position;
                        }
                    }
                    if (starCount == 3)
                    {
                        AddZoneAchivementCount(buttonObject);
                    }

                    // Finished levels (positive) and the next playable level (-1) are clickable;
                    // cheats make every level clickable.
                    buttonObject.SetInteractable((starCount != 0) || isCheats);

                    GameObject road_object = road.Find($"Road ({i})")?.gameObject;
                    road_object?.SetActive(starCount > 0);

                    GameObject noRoad_object = road.Find($@"NotRoad ({i})")?.gameObject;
                    noRoad_object?.SetActive(starCount <= 0);
                    AddEventTrigers(i, buttonObject);
                }
            }

            // lastLevels is written only when the group has a playable unfinished level. The slot
            // is id/100 capped at 2, so 5 goes to slot 0, 105 to slot 1 and 1005 to slot 2.
            if (last_level > 0)
            {
                foreach (var achivement in levelZonesAchivements)
                {
                    ChangeAchivment(achivement.Key, achivement.Value);
                }

                int last_index = last_level / 100;
                if (last_index > 2)
                    last_index = 2;
                lastLevels[last_index] = last_level;
            }

            return starsCount;
        }

        private void AddZoneAchivementCount(LevelButton buttonObject)
        {
            if(!buttonObject.zone)
                return;
            string achivementName = buttonObject.zone.achivementName;
            if (levelZonesAchivements.ContainsKey(achivementName))
                levelZonesAchivements[achivementName] += 1;
            else
                levelZonesAchivements.Add(achivementName, 1);
            ChangeAchivment(achivementName, levelZonesAchivements[achivementName]);
        }

        private void AddEventTrigers(int i, LevelButton buttonObject)
        {
            // Adds a new EventTrigger on each call. Pointer enter shows the unlock tip, which
            // appears only on locked buttons, and pointer exit hides the bubble.
            EventTrigger trigger_entry = buttonObject.gameObject.AddComponent<EventTrigger>();
            EventTrigger.Entry entry_pointer_enter = new EventTrigger.Entry() { eventID = EventTriggerType.PointerEnter };
            entry_pointer_enter.callback.AddListener(
                e =>
                {
                    ShowBubbleNamedButton(
                        buttonObject.GetComponent<Button>(),
                        GetPreviousIndex(i));
                }
            );
            trigger_entry.triggers.Add(entry_pointer_enter);

            EventTrigger.Entry entry_pointer_exit = new EventTrigger.Entry() { eventID = EventTriggerType.PointerExit };
            entry_pointer_exit.callback.AddListener(
                e =>
                {
                    HideBubble();
                }
            );
            trigger_entry.triggers.Add(entry_pointer_exit);
        }
        
        
        /// <summary>
        /// True when every prerequisite of level i has a medal. An activator can pack several ids
        /// of four decimal digits each, read from the low end: 10020005 would need levels 5 and
        /// 1002. A level that points to itself, or an activator of 0, needs nothing.
        /// </summary>
        private bool AllPreviousDone(int i)
        {
            int initialIndex = GetPreviousIndex(i);
            if (initialIndex == i)
                return true;
            
            int index = initialIndex;
            while (index > 0)
            {
                if (ProfileManager.GetProperty("level" + (index % 10000) + "_medal") <= 0)
                    return false;
                index /= 10000;
            }
            return true;
        }

        /// <summary>
        /// Picks the array by id/100 and indexes it by id%100. For example, 7 reads
        /// standartLevelActivators[7] = 6, 103 reads extraLevelActivators[3] = 102, and 1005
        /// (1005/100 = 10) reads collectionsLevelActivators[5] = 1004.
        /// </summary>
        private int GetPreviousIndex(int i)
        {
            int type = i / 100;
            i %= 100;
            if (type <= 0)
                return standartLevelActivators[i];
            if (type <= 1)
                 return extraLevelActivators[i];
            return collectionsLevelActivators[i];
        }
    }
}
