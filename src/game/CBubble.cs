/*
 * Runs the shared hover tooltip: ShowBubble copies a BubbleInfo, fills the need, worker, income,
 * before/after, times-left and progress rows, and schedules placement after the info's deltaTime,
 * which Update then carries out once. Placement keeps the bubble inside its parent by flipping its
 * pivot near the top and clamping x. ShowDeficit, handled in LateUpdate, swaps the normal rows for
 * missing resources and workers, and resource-count changes refill whichever need row is shown.
 * Hiding pushes the bubble back in z and ignores senders other than the last one to show it.
 * BubbleInfo carries the data for one bubble.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace game
{
    public class CBubble : MonoBehaviour
    {
        /// <summary>
        /// Placeholder parked at (-100,-100) until the first ShowBubble.
        /// </summary>
        private BubbleInfo bubbleInfo = new BubbleInfo { position = Vector2.one * -100 };
        public GameObject bubble;
        RectTransform bubbleRectTransform;

        [SerializeField]
        private Text Title;
        [SerializeField]
        private CBubbleLine NeedRow;
        [SerializeField]
        private CBubbleLine NeedRowDeficit;
        [SerializeField]
        private CBubbleLine WorkerNeedRowDeficit;
        [SerializeField]
        private CBubbleLine WorkerNeedRow;
        [SerializeField]
        private CBubbleLine IncomeRow;

        [SerializeField]
        private CBubbleLine NowRow;
        [SerializeField]
        private CBubbleLine NowRowText;
        [SerializeField]
        private CBubbleLine AfterRow;
        [SerializeField]
        private CBubbleLine AfterRowText;
        [SerializeField]
        private CBubbleLine LeftRow;
        [SerializeField]
        private Image HeroImage;
        [SerializeField]
        private Image Picture;
        [SerializeField]
        private Image ProgressBar;

        public Sprite[] PeopleTypeToSprite;


        public AudioClip BubleStartSound;
        public AudioClip BubleClickSound;
        public AudioClip BubleBadClickSound;
        public AudioClip BubleNeedResourcesSound;
        private AudioSource audioSource;

        /// <summary>
        /// Time when the pending bubble is placed; isTimeSet marks that a placement is pending.
        /// </summary>
        private float endTime;
        private bool isTimeSet;
        /// <summary>
        /// Set by ShowDeficit and consumed in LateUpdate.
        /// </summary>
        bool isShowDeficit;
        /// <summary>
        /// Element that last asked for the bubble; HideBubble compares against it.
        /// </summary>
        GameObject _sender;

        void Start()
        {
            bubble.SetActive(true);
            bubbleRectTransform = bubble.GetComponent<RectTransform>();
            // Need rows are refreshed whenever the level's resources change.
            CLevelController.Instance.OnResourceCountChange.AddListener(UpdateBuble);
            audioSource = gameObject.AddComponent<AudioSource>();
        }

        public void ShowBubble(BubbleInfo _bubbleInfo, GameObject sender)
        {
            // Recorded before the title check, so a call with a null title still claims the bubble
            // for that sender.
            _sender = sender;
            if (_bubbleInfo.title == null)
            {
                return;
            }
            // MemberwiseClone shares reference fields, so both resource lists are copied again
            // before negative values are removed, leaving the caller's lists untouched.
            bubbleInfo = _bubbleInfo.Copy();

            bubbleInfo.needRes = bubbleInfo.needRes.Copy();
            bubbleInfo.incomRes = bubbleInfo.incomRes.Copy();
            bubbleInfo.needRes.RemoveNegativeValues();
            bubbleInfo.incomRes.RemoveNegativeValues();

            Title.text = bubbleInfo.title;

            
            TextReplaceController.SetTextParametr(Title);
            NeedRow.FillBubbleLine(bubbleInfo.needRes, true);
            WorkerNeedRow.FillBubbleLine(bubbleInfo.needWorkers, false);

            // Income is replaced by the list the level controller returns after applying its
            // bonuses.
            bubbleInfo.incomRes = CLevelController.Instance.UseAllIncomeResourcesBonus(bubbleInfo.incomRes);

            IncomeRow.FillBubbleLine(bubbleInfo.incomRes, false, bubbleInfo.isChoice);
            
            Picture.sprite = bubbleInfo.bigSprite;
            Picture.gameObject.SetActive(Picture.sprite != null);
            // Secondary income is filled with last argument 1, then the primary with 0. When
            // buildingIncom holds a sprite, the icon rows NowRow and AfterRow show it and the text
            // rows are hidden; otherwise the text rows are filled and the icon rows hidden.
            NowRow.FillBubbleLine(_bubbleInfo.buildingSecondIncom, _bubbleInfo.nowSecondText, false, false, 1);
            AfterRow.FillBubbleLine(_bubbleInfo.buildingSecondIncom, _bubbleInfo.afterSecondText, false, false, 1);
            (_bubbleInfo.buildingIncom ? NowRow : NowRowText)
                .FillBubbleLine(_bubbleInfo.buildingIncom, _bubbleInfo.nowText, false, false, 0);
            (_bubbleInfo.buildingIncom ? NowRowText : NowRow).HideBubbleLine();
            (_bubbleInfo.buildingIncom?AfterRow: AfterRowText)
                .FillBubbleLine(_bubbleInfo.buildingIncom, _bubbleInfo.afterText, false, false, 0);
            (_bubbleInfo.buildingIncom ? AfterRowText : AfterRow).HideBubbleLine();
            // The times-left row stays visible only if filling left it active and timesLeft is
            // positive.
            LeftRow.FillBubbleLine(null, bubbleInfo.timesLeft+"", false, false, 0);
            LeftRow.gameObject.SetActive(LeftRow.gameObject.activeSelf && bubbleInfo.timesLeft > 0);
            // The progress group, two levels above the bar, appears only when a load callback is
            // set.
            ProgressBar.transform.parent.parent.gameObject.SetActive(bubbleInfo.getLoad != null);
            NeedRowDeficit.gameObject.SetActive(false);
            WorkerNeedRowDeficit.gameObject.SetActive(false);


            // Nothing moves yet: Update places the bubble once deltaTime has passed, 0.2 seconds
            // by default.
            endTime = Time.time + _bubbleInfo.deltaTime;
            isTimeSet = true;
            // The default pivot hangs the bubble above its point; it is reset on each show because
            // placement may flip it.
            bubbleRectTransform.pivot = new Vector2(0.5f, -0.17f);
        }

        private void ShowBubbleDeficit()
        {
            // The deficit view keeps the title, swaps the normal rows for the missing resources
            // and workers, and is placed at once, without the delay.
            NeedRow.gameObject.SetActive(false);
            IncomeRow.gameObject.SetActive(false);
            WorkerNeedRow.gameObject.SetActive(false);
            Picture.gameObject.SetActive(false);
            NowRow.gameObject.SetActive(false);
            AfterRow.gameObject.SetActive(false);
            LeftRow.gameObject.SetActive(false);
            ProgressBar.transform.parent.parent.gameObject.SetActive(false);

            NeedRowDeficit.FillBubbleLine(CLevelController.Instance.GetResourcesDeficit(bubbleInfo.needRes));
            WorkerNeedRowDeficit.FillBubbleLine(bubbleInfo.needWorkersDeficit);
            ShowBubble();
        }

        private void UpdateBuble()
        {
            if (!bubble.activeSelf)
            {
                return;
            }

            // Only rows currently shown are refilled, so the normal and deficit views stay
            // separate.
            if (NeedRow.gameObject.activeSelf)
            {
                NeedRow.FillBubbleLine(bubbleInfo.needRes, true);
            }
            if (NeedRowDeficit.gameObject.activeSelf)
            {
                NeedRowDeficit.FillBubbleLine(CLevelController.Instance.GetResourcesDeficit(bubbleInfo.needRes));
            }
        }

        void Update()
        {
            // The progress bar follows the callback every frame, even before the bubble is placed.
            if (bubbleInfo.getLoad != null)
            {
                ProgressBar.fillAmount = bubbleInfo.getLoad();
            }

            // Placement runs once per ShowBubble, after the delay.
            if (!isTimeSet || Time.time < endTime)
            {
                return;
            }
            ShowBubble();
            isTimeSet = false;
        }

        private void ShowBubble()
        {
            bubbleRectTransform.position = new Vector3(bubbleInfo.position.x, bubbleInfo.position.y, -25);
            Vector2 position = bubbleRectTransform.anchoredPosition;
            Vector2 gameView = bubble.transform.parent.GetComponent<RectTransform>().sizeDelta / 2;
            // If the top edge plus 15 units of margin reaches half the parent height, the pivot
            // flips so the bubble hangs below the point.
            if (position.y + bubbleRectTransform.sizeDelta.y + 15 >= gameView.y)
            {
                bubbleRectTransform.pivot = new Vector2(0.5f, 1.17f);
            }
            // Clamps x inside the parent: a half width of 960 and a bubble width of 400 give a
            // limit of 760 either side, so x 900 becomes 760.
            float borderX = gameView.x - bubbleRectTransform.sizeDelta.x / 2;
            if (position.x > borderX)
            {
                position.x = borderX;
            }
            else if (position.x < -borderX)
            {
                position.x = -borderX;
            }
            bubbleRectTransform.anchoredPosition = position;
        }

        public void HideAnyBubble()
        {
            // Hides by moving to z -100 while keeping x and y, and cancels a pending placement.
            bubbleRectTransform.position = new Vector3(bubbleRectTransform.position.x, bubbleRectTransform.position.y, -100);
            isTimeSet = false;
        }

        public void HideBubble(GameObject sender)
        {
            // Ignores requests from elements that did not open the current bubble.
            if(_sender == sender)
            HideAnyBubble();
        }

        public void ShowDeficit()
        {
            // Deferred to LateUpdate so the deficit view is built after this frame's Update calls.
            isShowDeficit = true;
        }

        private void LateUpdate()
        {
            if (isShowDeficit)
            {
                isShowDeficit = false;
                ShowBubbleDeficit();
            }
        }

        public bool IsBubbleVisible()
        {
            // The bubble object is activated in Start; showing and hiding in this class move it
            // rather than deactivate it.
            return bubble.activeSelf;
        }

        internal void NeedResourcesSound()
        {
            // Plays through the AudioSource this component adds to itself in Start.
            SoundManager.StartSound(this, audioSource, BubleNeedResourcesSound);
        }

        public void ClickSound()
        {
            SoundManager.StartSound(this, audioSource, BubleClickSound);
        }

        public void BadClickSound()
        {
            SoundManager.StartSound(this, audioSource, BubleBadClickSound);
        }
    }

    /// <summary>
    /// Data for one bubble; Copy is shallow, so lists, sprites and the load callback are shared
    /// with the copy.
    /// </summary>
    public class BubbleInfo
    {
        /// <summary>
        /// Defaults to a worker hero, unlike the other constructor's E_TIME default.
        /// </summary>
        public BubbleInfo()
        {
            title = string.Empty;
            position = Vector3.zero;
            needRes = ResourceList.EmptyResourceList;
            incomRes = ResourceList.EmptyResourceList;
            needWorkers = ResourceList.EmptyResourceList;
            needWorkersDeficit = ResourceList.EmptyResourceList;
            hero = E_PEOPLE_TYPE.E_WORKER;
            bigSprite = null;
            buildingIncom = null;
            nowText = "";
            afterText = "";
            // Default delay in seconds before the bubble is placed.
            deltaTime = 0.2f;
            complet = -1;
            getLoad = null;
        }

        public BubbleInfo(string _title, Vector2 _position, ResourceList _needRes = null, ResourceList _incomRes = null, E_PEOPLE_TYPE _hero = E_PEOPLE_TYPE.E_TIME, Sprite _bigSprite = null)
        {
            title = _title;
            position = _position;
            needRes = _needRes ?? ResourceList.EmptyResourceList;
            incomRes = _incomRes ?? ResourceList.EmptyResourceList;
            needWorkers = ResourceList.EmptyResourceList;
            needWorkersDeficit = ResourceList.EmptyResourceList;
            hero = _hero;
            bigSprite = _bigSprite;
            buildingIncom = null;
            nowText = "";
            afterText = "";
            deltaTime = 0.2f;
            complet = -1;
            getLoad = null;
        }

        internal BubbleInfo Copy()
        {
            return (BubbleInfo)MemberwiseClone();
        }

        public string title;
        public Vector2 position;
        public ResourceList needRes;
        public ResourceList needWorkers;
        public ResourceList incomRes;
        /// <summary>
        /// isChoice and timesLeft are set by neither constructor, so they start as false and 0.
        /// </summary>
        public bool isChoice;
        public E_PEOPLE_TYPE hero;
        public Sprite bigSprite;
        public Sprite buildingIncom;
        internal Sprite buildingSecondIncom;
        public string nowText;
        internal string nowSecondText;
        public string afterText;
        internal string afterSecondText;
        public int timesLeft;
        public float deltaTime;
        public float complet;
        /// <summary>
        /// When set, drives the progress bar fill each frame and makes its group visible.
        /// </summary>
        public GetLoad getLoad;
        internal ResourceList needWorkersDeficit;
    }
}
