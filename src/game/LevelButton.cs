/*
 * Level button on the map. InitButton labels the button, wires the click, shows the level's medal
 * stars and owl icon, plays each icon's appear animation only the first time, and returns the
 * medal count. A click saves the button's name and loads the cartoon, or the scene of that name.
 * SetInteractable locks or unlocks the button.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class LevelButton : MonoBehaviour
    {
        [SerializeField] public LevelZone zone;

        [SerializeField] private Sprite DisabledIcon;

        [SerializeField] private string CartoonName = "";

        public int InitButton(int i)
        {
            transform.Find("Index").GetComponent<Text>().text = TextReplaceController.GetShortLevelName(i);

            Button b = GetComponent<Button>();
            b.onClick.AddListener(MoveToGame);

            if (!b)
            {
                return 0;
            }
            int cnt_stars = ProfileManager.GetLevelMedal(i);
            int cur = 0;
            // Children 2 to 5 are the icons; with 2 medals, j = 0 and 1 show. The icon at j = 3
            // also shows when Owl_i is above 0.
            for (int j = 0; j < 4; j++)
            {
                // The key looks like "Star_1_Lvl_5_isShow"; a value of 0 or less means the icon
                // has not been animated yet.
                bool need_anim = ProfileManager.GetProperty(string.Format("Star_{0}_Lvl_{1}_isShow", j, i)) <= 0;

                GameObject star_icon = transform.GetChild(j + 2).gameObject;
                bool is_active = cnt_stars > j || (j == 3 && ProfileManager.GetProperty(string.Format("Owl_{0}", i)) > 0);
                star_icon.SetActive(is_active);

                if (is_active && need_anim)
                {
                    // Set before playing, so the animation never repeats on later visits.
                    ProfileManager.SetProperty(string.Format("Star_{0}_Lvl_{1}_isShow", j, i), 1);

                    Animator a = star_icon.GetComponent<Animator>();
                    if (a)
                    {
                        a.enabled = true;
                        // cur counts only the icons animated now, so they get ApearAfter_0,
                        // ApearAfter_1 and so on, whatever their j.
                        a.Play(string.Format("ApearAfter_{0}", cur++));
                    }
                }
            }
            return cnt_stars;
        }

        void MoveToGame()
        {
            ProfileManager.SetString("AfterCartooneScene", gameObject.name);

            // The GameObject's name is saved as AfterCartooneScene, and it is also the scene
            // loaded when no cartoon is set.
            SceneManager.Instance.MoveToScene(string.IsNullOrEmpty(CartoonName) ? gameObject.name : CartoonName);

        }

        public void SetInteractable(bool isInteractable)
        {
            GetComponent<Button>().interactable = isInteractable;
            // Child 1 shows only when the button can be used; the disabled sprite is not swapped
            // back when it is enabled again.
            transform.GetChild(1).gameObject.SetActive(isInteractable);
            if (!isInteractable)
            {
                GetComponent<Image>().sprite = DisabledIcon;
            };
        }
    }
}
