/*
 * Drives a level walkthrough browser. A fixed set of Text slots shows one page ("group") of level
 * names, and a pointer marks the selected slot. Selecting a level loads its screenshot from
 * Resources and its localized task and strategy texts. Indices are zero-based, standard levels
 * first and collection levels after them; the group is the index divided by the slot count. When a
 * level controller exists, the list is hidden and the current level opens directly.
 */
using game;
using UnityEngine;
using UnityEngine.UI;

public class GuidePanelController : MonoBehaviour
{
    public Transform Strings;

    public AudioClip BookClip;
    private AudioSource audioSource;

    private int StandartLevelCount = 45;
    private int ColectionLevelCount = 15;

    private Text[] Texts;
    private Text CurentLevel;

    private Text GuideTasks;
    private Text GuideStrings;

    private Image ScreenImage;
    private RectTransform PointerTransform;

    private int TextsLength;

    private int AllCount;

    /// <summary>
    /// Starting at 10000 means the first selection never equals the current index. Its modulo still
    /// names a real slot to recolor.
    /// </summary>
    private int curtentIndex = 10000;
    private int groupIndex = -1;

    private string Level = "Level";

    private Button ButtoUp;
    private Button ButtonDown;
    private Scrollbar ScrollbarVertical;

    private void Start()
    {
        audioSource = gameObject.AddComponent<AudioSource>();

        AllCount = StandartLevelCount + ColectionLevelCount;
        CurentLevel = transform.Find("CurentLevel").GetComponent<Text>();
        ScreenImage = transform.Find("ScreenImage").GetComponent<Image>();
        GuideTasks = Strings.Find("task_body").GetComponent<Text>();
        GuideStrings = Strings.Find("strategy_body").GetComponent<Text>();

        var LevelsTransform = transform.Find("Levels");
        Texts = LevelsTransform.GetComponentsInChildren<Text>();
        PointerTransform = LevelsTransform.Find("Pointer").GetComponent<RectTransform>();
        ButtoUp = LevelsTransform.Find("ButtonUP").GetComponent<Button>();
        ButtonDown = LevelsTransform.Find("ButtonDown").GetComponent<Button>();
        var point = PointerTransform.anchoredPosition;

        TextsLength = Texts.Length;
        ScrollbarVertical = gameObject.GetComponentInChildren<ScrollRect>().verticalScrollbar;
        Level = TextReplaceController.GetTextWithParameter<string>(Level, "");

        if (CLevelController.Instance)
        {
            LevelsTransform.gameObject.SetActive(false);

            var levelIndex = GameController.CurrentLevelNumber;
            // Numbers above 1000 are collection levels placed after the standard ones. For
            // example, 1003 gives 2 + 45 = 47, and standard level 7 gives 6.
            levelIndex = levelIndex > 1000 ? ((levelIndex - 1001) + StandartLevelCount) : (levelIndex - 1);

            setCurentIndex(levelIndex);
        }
        else
            setCurentIndex(0);

        // Puts the pointer back at its scene position, overwriting the spot the first selection
        // gave it.
        PointerTransform.anchoredPosition = point;
    }

    private void setCurentIndex(int newIndex)
    {
        // Indices that are out of range or unchanged are ignored. The group is set first so slot
        // labels are renamed before the selected label is copied to the header.
        if (newIndex < 0) return;
        if (newIndex >= AllCount) return;
        if (curtentIndex == newIndex) return;

        setGroupIndex(newIndex / TextsLength);
  
        PointerTransform.anchoredPosition = Texts[newIndex % TextsLength].rectTransform.anchoredPosition;
        CurentLevel.text = Texts[newIndex % TextsLength].text;
        

        // The old slot is reset before the new one is colored. When both fall on the same slot
        // number, that slot ends up cyan.
        Texts[curtentIndex % TextsLength].color = Color.black;
        Texts[newIndex % TextsLength].color = Color.cyan;

        SetLoadedSprite(newIndex);
        curtentIndex = newIndex;
        SoundManager.StartSound(this, audioSource, BookClip, 0f);

    ScrollbarVertical.value = 1f;
  }

  private void SetLoadedSprite(int index)
    {
        // Gives the resource and text key: index 47 gives 1000 + (2 + 1) = 1003, and index 6 gives
        // 7.
        var levelNumber = (index / StandartLevelCount > 0 ? 1000 : 0) + (index % StandartLevelCount + 1);
        var str = levelNumber.ToString();

        var spr = ScreenImage.sprite;
        ScreenImage.sprite = Resources.Load<Sprite>(str);
        // The previous screenshot is unloaded after the swap, so only the shown one stays loaded.
        if (spr)
            Resources.UnloadAsset(spr);

        GuideTasks.text = TextReplaceController.GetTextThroughParameter<string>("ToGuideTask", str);
        GuideStrings.text = TextReplaceController.GetTextThroughParameter<string>("ToGuideString", str);
    }

    private void setGroupIndex(int v)
    {
        if (v != groupIndex)
        {
            // Moves the pointer far off screen while the page changes, so it marks no slot of the
            // new page until a selection places it.
            PointerTransform.anchoredPosition = new Vector2(float.MaxValue, 0);
            groupIndex = v;
            renameAllTexts();
        }
    }

    private void renameAllTexts()
    {
        var lev = groupIndex * TextsLength;
        for (var i = 0; i < TextsLength; i++)
        {
            // The label is the localized level word, then "B" for collection levels, then the
            // number within its set. For example, with 9 slots, group 5 starts at index 45 and
            // shows "B1".
            Texts[i].text = Level + ((lev / StandartLevelCount > 0 ? "B" : "") + (lev % StandartLevelCount + 1));
            lev++;
        }
    }

    /// <summary>
    /// Turns a slot position on the current page into a global level index.
    /// </summary>
    public void SetActivIndexByCurentGroup(int i) => setCurentIndex(i + groupIndex * TextsLength);

    public void moveGroup(int to)
    {
        var newGroup = groupIndex + to;
        if (newGroup < 0) return;
        // Valid groups run from 0 to AllCount / TextsLength - 1, using integer division.
        if (newGroup >= AllCount / TextsLength) return;

        // The arrow buttons turn non-interactable at the first and last page.
        ButtoUp.interactable = (newGroup - 1) >= 0;
        ButtonDown.interactable = (newGroup + 1) < AllCount / TextsLength;

        setGroupIndex(newGroup);
    }
}
