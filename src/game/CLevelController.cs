/*
 * Runs one level's resources and lifecycle. Awake creates the resource totals, the per-hero
 * building lists and the static Instance. Start adds the configured starting resources, registers
 * every InteractableObject in the scene and starts the level dialog. Income goes through
 * AddResource, which reports award progress, adds shown resources to PlayersResources, refreshes
 * the base-resource texts and spawns floating income labels. PayPrice checks and deducts costs,
 * and flat and percentage bonus tables scale income in UseAllIncomeResourcesBonus.
 * SetLevelComplete freezes every registered object and shows the result panel after a delay. Other
 * scripts reach this controller through Instance, which Awake sets.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using static Interactable.InteractableObject;
using Interactable;

namespace game
{
    public class CLevelController : MonoBehaviour, ISerializationCallbackReceiver
    {
        /// <summary>
        /// Raised by UpdateResourceStrings and AddHiddenResources, so listeners hear of every
        /// change to PlayersResources made through those paths, including payments and shown
        /// income.
        /// </summary>
        public UnityEvent OnResourceCountChange;
        /// <summary>
        /// Assigned in Awake with no check for an existing controller, so the last controller to
        /// wake becomes Instance.
        /// </summary>
        public static CLevelController Instance { get; private set; }

        #region serialize varible
        /// <summary>
        /// Replaced in Awake by the CBubble on this same GameObject, so whatever the inspector held
        /// is overwritten.
        /// </summary>
        public CBubble Bubble;
        /// <summary>
        /// Matched by index to ResourceList.BaseResources: UpdateResourceStrings writes entry i
        /// from base resource i. GetResUiPos uses entry 0 as the fallback position, so the list
        /// needs at least as many entries as there are base resources.
        /// </summary>
        public List<Text> resource_text;

        public CIncomeText IncomeTextPrefrab;
        public Transform incomParent;

        public GameObject defaultCheckMark;
        public GameObject defaultInteractionVFX;

        public InteractableObject defaultDropRes;

        #endregion

        #region private varible
        /// <summary>
        /// Flat amount added per resource by UseAllIncomeResourcesBonus, applied only to positive
        /// incomes.
        /// </summary>
        private ResourceList bonus_income_resource;

        /// <summary>
        /// Percentage points per resource, added to 100 to form the income multiplier; 50 means
        /// 150% of the base income.
        /// </summary>
        private ResourceList bonus_income_resource_percent;

        /// <summary>
        /// Stays false until the end of Start, so the starting resources added in Start are not
        /// reported to CInGameAwards; later income is.
        /// </summary>
        private bool achivementUnlocked;
        #endregion

        #region properties
        public ResourceList PlayersResources { get; private set; }
        public List<InteractableObject> LevelObjectsList { get; private set; }
        #endregion
        /// <summary>
        /// Filled only by RegisterInventoryDisplayPanel. A second display for the same sprite
        /// replaces the first. Non-base sprites with no entry here get their inventory slot created
        /// through CUIinventory when they arrive.
        /// </summary>
        private readonly Dictionary<Sprite, InventoryItemDisplay>        _inventoryItemDisplays = new Dictionary<Sprite, InventoryItemDisplay>();
        /// <summary>
        /// One list per hero type, holding the buildings linked to that hero.
        /// AlarmBuildingContainsHero reads it.
        /// </summary>
        private          Dictionary<E_PEOPLE_TYPE, List<InteractableObject>> HeroesList;

        private Panel scroll_panel;
        private Panel SelfPanel;
        private Transform fireworks;

        /// <summary>
        /// Set once by SetLevelComplete; it blocks repeat completion and keeps IsUIPanelVisible
        /// true afterwards.
        /// </summary>
        private bool is_level_complete = false;

        public Sprite[] BaseResources;
        public AudioClip end_level_clip;
        public AudioClip end_level_sad_clip;
        AudioSource audioSource;
        CObjectivesController objectivesController;
        CLevelResult levelResultPanel;


        #region API
        void Awake()
        {
            GetComponent<Canvas>().worldCamera = Camera.main;
            PlayersResources = new ResourceList();
            LevelObjectsList = new List<InteractableObject>();
            HeroesList = new Dictionary<E_PEOPLE_TYPE, List<InteractableObject>>();
            // Steps through the enum's integer values from E_WORKER to E_UNKNOWN_SAMURAI
            // inclusive, so every type in that range has an empty list before AddAllObjects
            // indexes the dictionary.
            for (E_PEOPLE_TYPE type = E_PEOPLE_TYPE.E_WORKER; type <= E_PEOPLE_TYPE.E_UNKNOWN_SAMURAI; ++type)
            {
                HeroesList.Add(type, new List<InteractableObject>());
            }
            Instance = this;
            bonus_income_resource = new ResourceList();
            bonus_income_resource_percent = new ResourceList();
            audioSource = gameObject.AddComponent<AudioSource>();
            Bubble = gameObject.GetComponent<CBubble>();
        }
        void Start()
        {
            objectivesController = gameObject.GetComponentInChildren<CObjectivesController>();

            CUnitController.Instance.LevelStart();
            bool IsEasyDifficulty = ProfileManager.CurrentProfileDifficulty == DIFFICULTY_NAMES.EASY;
            // GameObject.Find returns only active objects, so both timer backgrounds must be
            // active when Start runs. Easy difficulty shows the no-timer one and hides the other.
            GameObject.Find("bg_top_timer").SetActive(!IsEasyDifficulty);
            GameObject.Find("bg_top_no_timer").SetActive(IsEasyDifficulty);
            // Runs while achivementUnlocked is still false, so the starting stock earns no award
            // progress. The fixed position is not NaN and skipShowIncomeText is false, so income
            // labels are spawned for it.
            AddResource(CLevelConfig.Instance.start_resorce, new Vector3(-10, -10, -10), false);
            UpdateResourceStrings();
            // Objects are registered after the starting stock is in place, and their OnLevelStart
            // calls run here.
            AddAllObjects();
            CLevelConfig.Instance.skills.ForEach(s => CSkillController.ActivateSkill(s.type));
            // The fireworks child is optional. When present, it starts hidden.
            if (transform.Find("fireworks"))
            {
                fireworks = transform.Find("fireworks");
                fireworks.gameObject.SetActive(false);
            }
            if (transform.Find("level_number_text") && TextReplaceController.IsInstance)
            {
                transform.Find("level_number_text").GetComponent<Text>().text = TextReplaceController.GetLevelName(GameController.CurrentLevelNumber);
            }

            SelfPanel = transform.Find("InterfacePanel").GetComponent<Panel>();
            scroll_panel = transform.Find("scroll_panel").GetComponent<Panel>();

            // The true argument includes inactive children, so the result panel can start hidden.
            // Indexing [0] requires at least one CLevelResult below this object.
            levelResultPanel = gameObject.GetComponentsInChildren<CLevelResult>(true)[0];
            SoundManager.SetAllSoundVolume();

            var Dialog = GetComponent<CDialog>();
            // The dialog asset is looked up under "Dialog/" plus the active scene name.
            Dialog.MainStart(Resources.Load<LevelDialog>("Dialog/" + SceneManager.Instance.GetActiveSceneName()));

            achivementUnlocked = true;
        }
        /// <summary>
        /// A base resource returns the position of its counter text. A non-base sprite with a
        /// registered display returns that display's position. Any other sprite falls back to the
        /// first counter text.
        /// </summary>
        public Vector3 GetResUiPos(Sprite res)
        {
            if (ResourceList.isBase(res))
            {
                int index = ResourceList.BaseResources.ToList().IndexOf(res);
                return resource_text[index].transform.position;
            }
            if (_inventoryItemDisplays.ContainsKey(res))
            {
                return _inventoryItemDisplays[res].transform.position;
            }
            else return resource_text[0].transform.position;
        }

        /// <summary>
        /// Counts of zero or less spawn nothing. A positive bonus is appended, so count 5 with
        /// bonus 2 shows "5+2". The label is parented under incomParent and animates through its
        /// own show coroutine, run by this controller.
        /// </summary>
        public void ShowIncomeText(Sprite resSprite, int count, Vector3 pos, bool isDoorPosition = false, int bonus = 0)
        {
            if (count <= 0)
            {
                return;
            }
            string s = count.ToString();
            if (bonus > 0)
            {
                s += "+" + bonus.ToString();
            }
            var incomeText = Instantiate(IncomeTextPrefrab);
            incomeText.transform.SetParent(incomParent);
            StartCoroutine(incomeText.show(s, resSprite, pos, isDoorPosition));

        }
        /// <summary>
        /// This adds resources to view count Text and can add income text to doors
        /// </summary>
        public void AddResource(ResourceList res)
        {

            AddResource(res, CommonIncludes.NanVector3);
        }

        /// <summary>
        /// Works on a copy of resList after RemoveNegativeValues, so this path only adds stock.
        /// Resources for which IsNeedShow is false are still reported to awards but are neither
        /// stored nor labelled here; AddHiddenResources stores those.
        /// </summary>
        public void AddResource(ResourceList resList, Vector3 pos, bool skipShowIncomeText = false)
        {
            ResourceList copy = resList.Copy();
            copy.RemoveNegativeValues();
            if (achivementUnlocked)
            {
                CInGameAwards.Instance.AddProgress(copy, false);
            }
            foreach (var item in copy)
            {
                if (ResourceList.IsNeedShow(item.Key))
                {
                    PlayersResources.AddResource(item.Key, item.Value);
                }
            }
            // The base-resource texts refresh before any labels spawn, which also raises
            // OnResourceCountChange.
            UpdateResourceStrings();//Обновление строки в инвентаре

            // A NaN x component means no position was given, and labels then start at the unit
            // controller's DoorPosition.
            if (float.IsNaN(pos.x))
            {
                pos = CUnitController.Instance.DoorPosition;
            }
            foreach (var item in copy)
            {
                if (!ResourceList.IsNeedShow(item.Key))
                {
                    continue;
                }
                if (!ResourceList.isBase(item.Key))
                {                
                    // Only a non-base item with no registered display is sent to CUIinventory.
                    // Items whose display is already registered update nothing here.
                    if (!_inventoryItemDisplays.ContainsKey(item.Key))
                    {
                        CUIinventory.ChangeInventoryObject(item.Key, item.Value);
                    }
                }
                if (skipShowIncomeText)
                {
                    continue;
                }
                // Compares only x and y. A squared distance under 4 means within 2 units of the
                // door; an offset of (1, 1) gives 2 and counts as the door.
                bool is_door = ((Vector2)(pos - CUnitController.Instance.DoorPosition)).sqrMagnitude < 4;
                ShowIncomeText(item.Key, item.Value, pos,is_door);
            }

        }

        /// <summary>
        /// Counterpart of AddResource for resources where IsNeedShow is false. It reports them to
        /// awards with the hidden flag, stores only those entries, spawns no labels and refreshes
        /// no texts, but still raises OnResourceCountChange.
        /// </summary>
        public void AddHiddenResources(ResourceList res)
        {
            if (achivementUnlocked)
            {
                CInGameAwards.Instance.AddProgress(res, true);
            }
            foreach (var item in res)
            {
                if (!ResourceList.IsNeedShow(item.Key))
                {
                    PlayersResources.AddResource(item.Key, item.Value);
                }
            }
            OnResourceCountChange.Invoke();
        }

        void UpdateResourceStrings()
        {
            for (int i = 0; i < ResourceList.BaseResources.Length; i++)
            {
                resource_text[i].text = TextReplaceController.GetCulturedNumber(PlayersResources[ResourceList.BaseResources[i]]);
            }
            OnResourceCountChange.Invoke();
        }
        public void AddAllObjects()
        {
            // FindObjectsOfType returns only active objects, so objects that are inactive at Start
            // are never registered. AddRange appends to whatever the list already holds.
            LevelObjectsList.AddRange(FindObjectsOfType<InteractableObject>());

            foreach (var obj in LevelObjectsList)
            {
                // Objects named "castle" and "WorkerInCage" count as worker buildings for worker
                // alarms.
                if (obj.Name == "castle")
                {
                    HeroesList[E_PEOPLE_TYPE.E_WORKER].Add(obj);
                }

                if (obj.Name == "WorkerInCage")
                {
                    HeroesList[E_PEOPLE_TYPE.E_WORKER].Add(obj);
                }

                // An object is tied to a hero when the first child of its parent carries CHero.
                // That child can be the object itself.
                if (obj.transform.parent)
                {
                    CHero hero = obj.transform.parent.GetChild(0).GetComponent<CHero>();
                    if (hero)
                    {
                        HeroesList[hero.hero_type].Add(obj);
                    }
                }

                obj.OnLevelStart();
            }

            // Railroads get their level-start call after every interactable. ChangeDanger then
            // recomputes reachability once everything is initialised.
            Railroad[] rails = FindObjectsOfType<Railroad>();

            foreach (var rail in rails)
            {
                rail.OnLevelStart();
            }
            ChangeDanger();
        }

        /// <summary>
        /// Only buildings with a current state are alarmed. Alarms for the worker type also
        /// highlight workers in every BuildingWorkerController.
        /// </summary>
        public void AlarmBuildingContainsHero(E_PEOPLE_TYPE type)
        {
            foreach (var obj in HeroesList[type])
            {
                if (obj.CurrentState != null)
                {
                    obj.StartAlarm();
                }
            }

            if (type == E_PEOPLE_TYPE.E_WORKER)
            {
                var objects = FindObjectsOfType<BuildingWorkerController>();
                foreach (var obj in objects)
                {
                    obj.HilightWorkers();
                }
            }
        }

        public void ChangeDanger()
        {
            // Marks waypoints reachable from the unit controller's place_pos. This is called again
            // whenever the level's passable layout changes.
            CWaypoints.Instance.MarkAllReachablePointFrom(CUnitController.Instance.place_pos);
        }
        #endregion

        #region LevelControl
        public void OnObjectStageChange(InteractableObject _obj)
        {
            objectivesController.UpdateReadyInfo(_obj.Name);
        }
        /// <summary>
        /// With an empty or null stage name, counts objects of that name whose StateController has
        /// no current state. Otherwise it counts only those whose current StateName equals the
        /// stage name. An object that has a state is never counted for an empty stage name. Every
        /// object with a matching name must have a StateController.
        /// </summary>
        public int GetObjectCount(string _name, string _stage_name)
        {
            int count = 0;
            foreach (var obj in LevelObjectsList)
            {
                if (obj.Name != _name)
                {
                    continue;
                }
                var obj_state = obj.GetComponent<StateController>().CurrentState;
                if (obj_state == null)
                {
                    if (string.IsNullOrEmpty(_stage_name))
                    {
                        count++;
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(obj_state.StateName) && obj_state.StateName == _stage_name)
                    {
                        count++;
                    }
                }

            }
            return count;
        }

        public InteractableObject GetObjectByPlacePos(Point place_pos)
        {
            // Matches by reference, so a different Point with the same coordinates finds nothing.
            // It returns null when no object matches.
            return LevelObjectsList.Find(item => ReferenceEquals(item.PlacePos, place_pos));
        }

        public int GetInventoryObjectCount(Sprite _sprite)
        {
            if (_sprite == null)
            {
                return 0;
            }
            if (!PlayersResources.ContainsKey(_sprite))
            {
                return 0;
            }
            return PlayersResources[_sprite];
        }
        public bool IsUIPanelVisible()
        {
            // The non-short-circuit | always evaluates IsBaseUIPanelVisible. The result is true
            // after completion or whenever InterfacePanel is not the current panel.
            return is_level_complete | IsBaseUIPanelVisible();
        }
        public bool IsBaseUIPanelVisible()
        {
            return !(SelfPanel.IsCurrent);
        }

        /// <summary>
        /// Runs its body only once per level. The order is: stop the timer, freeze every object
        /// (cancel work, stop coroutines, disable its Collider2D so it takes no clicks), hide the
        /// tutorial, start the in-game dialog, fire EndLevelEvent, play the end clip, then show
        /// results after 3 seconds. Every registered object needs a workerController and a
        /// Collider2D.
        /// </summary>
        public void SetLevelComplete()
        {
            if (is_level_complete)
            {
                return;
            }
            CLevelTiming.Instance.StopTimer();

            foreach (var obj in LevelObjectsList)
            {
                obj.workerController.CancelInteraction();
                obj.workerController.CancelInteraction();
                obj.workerController.CancelInteraction();
                obj.StopAllCoroutines();
                obj.GetComponent<Collider2D>().enabled = false;
            }

            float delay_time = 3.0f;

            is_level_complete = true;
            var tutor = FindObjectOfType<CTutorialControl>();
            if (tutor)
            {
                tutor.gameObject.SetActive(false);
            }

            var inGameDialog = gameObject.GetComponent<InGameDialog>();
            if (inGameDialog)
            {
                inGameDialog.StartInGameDialog(GetComponent<CDialog>());
            }

            CLevelConfig.Instance.EndLevelEvent.Invoke();

            SoundManager.StartSound(this, audioSource, end_level_clip, 0f);
            Bubble.HideAnyBubble();
            StartCoroutine(ShowLevelResultPanel(delay_time));
        }

        IEnumerator ShowLevelResultPanel(float time)
        {
            if (time > 0)
            {
                // WaitForSeconds uses scaled time, so a time scale of 0 set by ShowScrollPanel
                // delays the panel until the game resumes.
                yield return new WaitForSeconds(time);
            }
            // Hides again any bubble that appeared during the wait.
            Bubble.HideAnyBubble();
            levelResultPanel.show();
        }

        /// <summary>
        /// A material the player lacks counts as 0. The check stops at the first short material,
        /// and with isAlarm it alarms every object whose current state's income includes that
        /// material.
        /// </summary>
        public bool EnoughResources(ResourceList price, bool isAlarm=false)
        {
            foreach (var material in price.Keys)
            {
                var count = PlayersResources.ContainsKey(material)?PlayersResources[material]:0;
                if (count < price[material])
                {
                    if (isAlarm)
                    {
                        var hadRes = LevelObjectsList.FindAll(o => o.CurrentState!=null && o.CurrentState.Incom.Resources.ContainsKey(material));
                        hadRes.ForEach(o => o.StartAlarm());
                    }
                    return false;
                }
            }
            return true;
        }

        public ResourceList GetResourcesDeficit(ResourceList price)
        {
            // Only the entries left after RemovePositiveValues are returned, which describes what
            // the player lacks against the price.
            var result = PlayersResources - price;
            result.RemovePositiveValues();
            return result;
        }

        public bool EnoughResource(Sprite sprite, int count)
        {
            // A sprite the player has never held returns false, even for a count of zero.
            if (!PlayersResources.ContainsKey(sprite))
            {
                return false;
            }
            else
            {
                return PlayersResources[sprite] >= count;
            }
        }

        /// <summary>
        /// Negative entries are removed from a copy first, so the price can only deduct. A failed
        /// check alarms the producers of the missing material and leaves the stock untouched. Shown
        /// non-base items are taken out of the inventory UI with negated amounts; hidden resources
        /// are deducted silently.
        /// </summary>
        public bool PayPrice(ResourceList _price)
        {
            var price=_price.Copy();
            price.RemoveNegativeValues();
            if (!EnoughResources(price, true))
            {
                return false;
            }

            PlayersResources.RemResourceList(price);
            foreach (var item in price)
            {
                if (ResourceList.IsNeedShow(item.Key))
                {
                    if (!ResourceList.isBase(item.Key))
                    {
                        CUIinventory.ChangeInventoryObject(item.Key, -item.Value);
                    }
                }
            }
            UpdateResourceStrings();
            return true;
        }
        /// <summary>
        /// The percentage applies first with integer division, then the flat bonus. For 7 units
        /// with 50% and +2: 7*150/100 = 10, then 12. Keys absent from incom, and non-positive
        /// amounts, receive no flat bonus.
        /// </summary>
        public ResourceList UseAllIncomeResourcesBonus(ResourceList incom)
        {
            var res = incom.Copy();
            foreach (var key in bonus_income_resource_percent.Keys)
            {
                if (!res.ContainsKey(key)) continue;

                res[key] = res[key] * (bonus_income_resource_percent[key] + 100) / 100;
            }
            foreach (var key in bonus_income_resource.Keys)
            {
                if (!res.ContainsKey(key)) continue;
                if (res[key] <= 0) continue;
                res[key] += bonus_income_resource[key];
            }
            return res;
        }
        /// <summary>
        /// Same arithmetic for one sprite. 4 units with 25% and +1 give 4*125/100 = 5, then 6. A
        /// null sprite returns count unchanged. This overload applies the flat bonus whatever the
        /// sign of count.
        /// </summary>
        public int UseAllIncomeResourcesBonus(Sprite res, int count)
        {
            if (res == null)
            {
                return count;
            }
            else
            {
                return count * (bonus_income_resource_percent[res] + 100) / 100 + bonus_income_resource[res];
            }
        }

        public void AddBonusIncomeResource(Sprite sprite, int count)
        {
            if (sprite == null) return;
            bonus_income_resource.AddResource(sprite, count);
        }

        public void AddBonusIncomeResourcePercent(Sprite sprite, int count)
        {
            bonus_income_resource_percent.AddResource(sprite, count);
        }

        public void OnAfterDeserialize()
        {
        }

        /// <summary>
        /// The title text comes from the key scene_name + "_title". Listeners are cleared before
        /// adding, so reopening the panel never stacks handlers, and "yes" calls MoveToScene with
        /// scene_name.
        /// </summary>
        public void ShowSimplePanel(string scene_name)
        {
            Panel simple_panel = transform.Find("simple_panel").GetComponent<Panel>();
            simple_panel.transform.Find("title").GetComponent<Text>().text = TextReplaceController.GetTextByKey(scene_name + "_title");
            simple_panel.Open();
            var buttonEvent = simple_panel.transform.Find("yes_button").GetComponent<Button>().onClick;
            buttonEvent.RemoveAllListeners();
            buttonEvent.AddListener(() => { MoveToScene(scene_name); });
        }

        public void ShowScrollPanel(Sprite sprite)
        {
            // Sprites whose name contains "Scroll" open the panel, pause sounds and set time scale
            // to 0. Any other sprite closes it and restores time scale 1. The text is looked up by
            // the sprite's name.
            bool isOpen = sprite.name.Contains("Scroll");
            if (isOpen)
            {
                scroll_panel.Open();
            }
            else
            {
                scroll_panel.Close();
            }
            SoundManager.SetAllSoundPause(isOpen);
            Time.timeScale = isOpen ? 0 : 1; //пауза
            if (isOpen)
            {
                scroll_panel.transform.Find("Text").GetComponent<Text>().text = TextReplaceController.GetTextByKey(sprite.name);
                scroll_panel.transform.Find("Image").GetComponent<Image>().sprite = sprite;
            }
        }

        public void MoveToScene(string button_name)
        {
            // Stored before every branch, including restart.
            ProfileManager.SetString("AfterCartooneScene", "MapScene");
            // "continue_button" goes to next_cartoon when one is set, otherwise to MapScene.
            // "Restart" reloads the scene, and any other value is used as a scene name.
            if (button_name== "continue_button")
            {
                if (CLevelConfig.Instance.next_cartoon != "")
                {
                    SceneManager.Instance.MoveToScene(CLevelConfig.Instance.next_cartoon);
                    
                }
                else
                {
                    SceneManager.Instance.MoveToScene("MapScene");
                }
            }
            else if (button_name == "Restart")
            {
                SceneManager.Instance.RestartScene();
            }
            else
            {
                SceneManager.Instance.MoveToScene(button_name);
            }
        }

        public void ShowDanger(Point dangerPoint)
        {
            // Alarms only the first object at the point with positive DangerWeight, even if
            // several qualify.
            var obj = dangerPoint.objects.Find(n => n.DangerWeight > 0);
            if (obj)
            {
                obj.StartAlarm();
            }
        }
        #endregion

        public void OnBeforeSerialize()
        {
        }

        public void RegisterInventoryDisplayPanel(InventoryItemDisplay inventoryItemDisplay)
        {
            var sprite = inventoryItemDisplay.ItemSprite;
            _inventoryItemDisplays[sprite] = inventoryItemDisplay;
        }
    }
}
