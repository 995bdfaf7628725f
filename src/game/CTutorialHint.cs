/*
 * Runs tutorial hints as chains linked through nextHint. Awake counts predecessors on each next
 * hint, so only hints that nothing points to start themselves from Start, and the rest wait for
 * chainStart. A started hint waits for its needToStart resources and any open dialog, then shows
 * itself and its arrows. It ends once all arrows are done, any timer has run out and needToEnd is
 * met; ending destroys the arrows, deactivates the hint and starts the next one.
 */
using System.Collections;
using Interactable;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class CTutorialHint : MonoBehaviour
    {
        public ResourceList needToStart;
        public float timeToEnd; // время через которое подсказка исчезает. 0 нонстоп показывается
        public CTutorialHint nextHint;// следующая подсказка
        public ResourceList needToEnd;

        public TutorialArrowConfig[] TutorialArrowConfigs;
        public CTutorialArrow TutorialArrowPrefrab;
        public bool isPanelTutorial;

        private CTutorialArrow[] TutorialArrows;

        private bool isTimeActiv;  // есть ли таймер
        private int ActivateArowCount;
        private int pendingPredecessors;    // есть ли цепочка 
        private bool isChainEnd;
        private bool isStartWate;

        public bool SkipOnEasi = false; // if true - skip on easi

        void Awake()
        {
            // Awake runs before any Start, so each next hint knows how many hints lead into it
            // before it decides whether to start itself.
            if(nextHint)
                nextHint.pendingPredecessors++;
        }

        void Start()
        {
            isTimeActiv = timeToEnd > 0;//есть ли таймер
            ActivateArowCount = TutorialArrowConfigs.Length;
            TutorialArrows = new CTutorialArrow[ActivateArowCount];
            for(int i = ActivateArowCount, j= 0; j < i; j++)
            {
               TutorialArrows[j] = Instantiate(TutorialArrowPrefrab);
                TutorialArrows[j].transform.SetParent(transform.parent);
                TutorialArrows[j].InitializeByParent(this, TutorialArrowConfigs[j]);
            }
            selfShow(false);
            isStartWate = true;

            //can't start before chainStart
            if (pendingPredecessors <= 0)
            {
                // A stored value of 0 turns off this hint and every hint after it.
                isChainEnd = ProfileManager.GetCommonProperty("isShowHint") == 0;
                if (isChainEnd)
                {
                    chainOff();
                    return;
                }

                StartCoroutine(WaitResAndDo(needToStart, () => { chainStart(); }));
            }
        }

        void chainStart()
        {
            // A chain head reaches this with 0 and goes to -1, which still passes the check below.
            pendingPredecessors--;
            if (pendingPredecessors > 0)
                return;

            if (!CLevelController.Instance.EnoughResources(needToStart))
            {
                StartCoroutine(WaitResAndDo(needToStart, () => { chainStart(); }));
                return;
            }
            
            // A skipped hint shows nothing and hands over straight to the next one.
            if (isChainEnd || (SkipOnEasi && ProfileManager.CurrentProfileDifficulty == DIFFICULTY_NAMES.EASY))
            {
                if(nextHint)
                {
                    nextHint.chainStart();
                }
                return;
            }
            foreach (CTutorialArrow p in TutorialArrows)
            {
                p.Show();
            }
            selfShow(true);
            isStartWate = false;
            transform.parent.GetComponent<CTutorialControl>().isPanelTutorial = isPanelTutorial;
            // With no arrows, GoNextHint runs now; if a timer is still positive it returns, and
            // Update calls it again once the time runs out.
            if (ActivateArowCount <= 0)
            {
                GoNextHint();
            }
        }

        // Update is called once per frame
        void Update()
        {
            if (!isTimeActiv) return; //гасим подсказку если закончилось время
            if (isStartWate) return;
            // Counts only after the hint has been shown, because isStartWate stays true until
            // chainStart shows it.
            timeToEnd -= Time.deltaTime;
            if (timeToEnd < 0)
            {
                GoNextHint();
            }
        }

        void selfShow(bool isOn)
        {
            foreach (var p in transform.GetComponentsInChildren<Image>(true))
            {
                p.gameObject.SetActive(isOn);
            }
        }
        public void hideHint()  // скрыть подсказку но не перейти на следующую 
        {
            selfShow(false);
            if (ActivateArowCount <= 0)//без стрелок не может оставаться неопределенно
            {
                timeToEnd = 0;
            }
        }
        // скрыть/показать меню выбора действия
        public void SkipTutorial()
        {
            transform.parent.GetComponent<CTutorialControl>().ShowSkipMenu();
        }

        public void ArowDeactiv()
        {
            ActivateArowCount--;
            if (ActivateArowCount <= 0)
            {
                GoNextHint();
            }
        }

        void GoNextHint()
        {
            // Arrows that finish early don't end a timed hint: with timeToEnd 5 and all arrows
            // done at 2 seconds, the hint stays until the timer passes zero.
            if (timeToEnd > 0)
                return;
            
            if (!CLevelController.Instance.EnoughResources(needToEnd))
            {
                StartCoroutine(WaitResAndDo(needToEnd, () => { GoNextHint(); }));
                return;
            }
            
            foreach (CTutorialArrow p in TutorialArrows)
            {
                Destroy(p.gameObject);
            }
                
            gameObject.SetActive(false);
            if (pendingPredecessors <= 0)
            {
                if (nextHint)
                {
                    nextHint.chainStart();
                }
            }
            else
                isChainEnd = true;
        }
        delegate void simpleDeligate();
        IEnumerator WaitResAndDo(ResourceList need, simpleDeligate p)
        {
            // Waiting to the end of the frame and then while the dialog panel is current holds the
            // callback back during an open dialog; the loop below always waits at least one more
            // frame.
            yield return new WaitForEndOfFrame();
            while (CLevelController.Instance.GetComponent<CDialog>().DialogPanel.IsCurrent)
                yield return null;
            do
            {
                yield return null;
            }
            while (!CLevelController.Instance.EnoughResources(need));

            p();
        }

        void chainOff()
        {
            isChainEnd = true;
            HintOff();
            if(nextHint)
            {
                nextHint.chainOff();
            }
        }

        //turn off
        public void HintOff()
        {
            selfShow(false);

            // Null when Start has not run yet, which happens when chainOff from an earlier hint
            // reaches this one first.
            if (TutorialArrows == null)
                return;

            foreach (CTutorialArrow p in TutorialArrows)
            {
                if(p)
                    Destroy(p.gameObject);
            }
            // An empty array makes later calls loop over no arrows instead of destroyed ones.
            TutorialArrows = new CTutorialArrow[0];
            gameObject.SetActive(false);
        }
    }
}
