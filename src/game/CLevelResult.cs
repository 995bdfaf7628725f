/*
 * Fills the level-end panel. It saves award progress, shows the level name and elapsed time,
 * stores the best medal and animates the stars and owl. Time and medal come from CLevelTiming when
 * it exists, otherwise from a MajongTimer on the parent.
 */
using System.Collections;
using UnityEngine.UI;
using UnityEngine;

namespace game
{
    public class CLevelResult : MonoBehaviour
    {
        public Text title, time_text;
        readonly int StarsCount = 3;

        public void show()
        {
            GetComponent<Panel>().Open();
            if (CInGameAwards.Instance)
                CInGameAwards.Instance.SaveResults();
            int curLevel = GameController.CurrentLevelNumber;
            title.text = TextReplaceController.GetLevelName(curLevel);

            int time = 0;
            int medal = 0;
            if (CLevelTiming.Instance)
            {
                // The shown time includes time added or removed from outside the timer.
                time = (int)(CLevelTiming.Instance.game_main_timer + CLevelTiming.Instance.externalChangedTime);
                medal = CLevelTiming.Instance.medal;
            }
            else if (transform.parent.GetComponent<Majong.MajongTimer>())
            {
                time = (int)transform.parent.GetComponent<Majong.MajongTimer>().FullTime;
                medal = transform.parent.GetComponent<Majong.MajongTimer>().Medal;
            }

            // Minutes and zero-padded seconds: 125 s shows as "2:05".
            var timeString = string.Format("{0}:{1:00}", time / 60, time % 60);

            time_text.text = TextReplaceController.GetTextWithParameter<string>("Time", timeString);


            string key = "level" + curLevel + "_medal";
            int prev_medal = ProfileManager.GetProperty(key);
            int cur_medal = medal;

            // A finished level always records at least 1 medal, and only a better result
            // overwrites the stored one.
            if (cur_medal <= 0)
                cur_medal = 1;

            if (cur_medal > prev_medal)
            {
                ProfileManager.SetProperty(key, cur_medal);
            }
            ProfileManager.SaveProfile();


            OwlHolder owlHolder = transform.Find("all").Find("Content").Find("OwlPaper").Find("Owl").GetComponent<Image>().GetComponentInParent<OwlHolder>();
            owlHolder.LoadOwl("Owl/owl_" + curLevel);

            // The owl is revealed only when the profile flag for this level's owl is non-zero.
            owlHolder = (0 != ProfileManager.GetProperty("Owl_" + curLevel)) ? owlHolder : null;

            StartCoroutine(StarAnimation(medal, owlHolder));

        }

        private IEnumerator StarAnimation(int medal, OwlHolder owlHolder)
        {
            Transform medals = transform.Find("all").Find("Content").Find("medals");
            for (int i = 0; i < StarsCount; ++i)
            {
                // Each lit star waits 1 s of real time, so it runs while paused, and unlit stars
                // do not wait. With 2 medals the owl appears after 2 s.
                var star_on = i < medal;
                medals.GetChild(i).gameObject.SetActive(star_on);
                yield return new WaitForSecondsRealtime(star_on ? 1f : 0f);
            }
            if (owlHolder)
                owlHolder.SetOwlActive(true);
        }


    }
}
