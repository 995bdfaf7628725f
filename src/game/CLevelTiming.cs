/*
 * Runs the medal countdown for a level. It starts at 3 medals and loses one each time the current
 * medal's timer runs out. game_main_timer counts the whole level time no matter what, while
 * gameCurrentTimer counts time toward the current medal only. Easy difficulty or StopTimer puts it
 * in relax mode, which stops the countdown; on easy, the timer UI children are also hidden.
 */
using System.Collections;
using UnityEngine.UI;
using UnityEngine;

namespace game
{
    public class CLevelTiming : MonoBehaviour
    {
        public static CLevelTiming Instance { get; private set; }

        float gameCurrentTimer = 0f;
        public float game_main_timer { get; private set; }
        public float externalChangedTime { get; private set; }
        float[] timers = new float[3];
        public int medal { get; private set; }
        public Image[] medalImages;
        public Image freezeImage;
        public Animator snowParticle;
        public Animator whistleAnimator;
        public Animator[] medalAnimator;

        private bool isRelaxMode = false;
        public AudioClip Timeout;
        AudioSource audioSource;

        void OnEnable()
        {
            Instance = this;
        }

        void Start()
        {
            medal = 3;
            audioSource = gameObject.AddComponent<AudioSource>();
            externalChangedTime = 0f;
            // Indexed by medal - 1: the 3rd medal uses the configured gold time, then 80 s for the
            // 2nd and 60 s for the 1st.
            timers = new float[] { 60f, 80f, CLevelConfig.Gold_time };
            isRelaxMode = ProfileManager.IsExist() ? ProfileManager.CurrentProfileDifficulty == DIFFICULTY_NAMES.EASY : false;
            StartCoroutine(DelayedStart());
            if (!isRelaxMode)
                return;
            for (int i = 0; i < transform.childCount; ++i)
            {
                transform.GetChild(i).gameObject.SetActive(false);
            }
        }
        IEnumerator DelayedStart()
        {
            // Update is switched off for two frames and for as long as game time is frozen, so no
            // time counts while the game is paused at the start.
            enabled = false;
            Debug.Log("_______________Time Off");
            yield return null; yield return null; //pause
            while (Time.timeScale <= 0f)
            {
                yield return null;
            }
            Debug.Log("_______________Time On");
            enabled = true;
        }

        public void StopTimer()
        {
            isRelaxMode = true;
        }
        // Update is called once per frame
        void Update()
        {
            game_main_timer += Time.deltaTime;
            if (isRelaxMode) return;
            gameCurrentTimer += Time.deltaTime;
            int curMedal = medal - 1;
            if (curMedal < 0) return;
            // val is the fraction of time left: a timer of 80 s with 20 s used gives 0.75. The
            // fill only ever decreases, so time given back does not refill the image.
            float curTimer = timers[curMedal], val = (curTimer - gameCurrentTimer) / curTimer;
            if (medalImages[curMedal].fillAmount > val)
                medalImages[curMedal].fillAmount = val;
            if (val <= 0f)
            {
                SoundManager.StartSound(this, audioSource, Timeout);
                medalImages[curMedal].gameObject.SetActive(false);
                if (medalAnimator[curMedal])
                    medalAnimator[curMedal].enabled = true;
                whistleAnimator.SetTrigger("toto");
                GetComponent<AnimationHelper>().StartSoundWithDalay(0, 1f);
                // The next medal's countdown starts from zero. When medal reaches 0, curMedal is
                // -1 and counting stops.
                medal--;
                gameCurrentTimer = 0f;
            }

        }

        /// <summary>
        /// A positive delta uses up medal time and a negative one gives it back. The total is also
        /// kept for the result screen.
        /// </summary>
        public void ChangeCurentTimer(float delta)
        {
            gameCurrentTimer += delta;
            externalChangedTime += delta;
        }

        /// <summary>
        /// Fades in over about 1 s, holds for delta - 2 s, then fades out over about 1 s, so the
        /// effect lasts roughly delta seconds of scaled time.
        /// </summary>
        public IEnumerator setFreezePause(float delta)
        {
            Color col = freezeImage.color;
            snowParticle.SetBool("isWorking", true);
            for (float r = 0; r <= 1f; r += Time.deltaTime)
            {
                col.a = r;
                freezeImage.color = col;
                yield return null;
            }
            yield return new WaitForSeconds(delta - 2f);
            snowParticle.SetBool("isWorking", false);
            for (float r = 1; r >= 0f; r -= Time.deltaTime)
            {
                col.a = r;
                freezeImage.color = col;
                yield return null;
            }

        }

    }
}
