/*
 * Counts play time and takes away medals. Play starts with three medals, and each stage (GoldTime,
 * then SilverTime, then BronzeTime) drains part of TimerImage before removeMedal drops one and
 * animates its star out. The clock reads Pause from the MajongController on the same GameObject,
 * so it stops in the menu and after the level ends. FullTime sums all unpaused time, and Medal
 * exposes the medals left.
 */
using UnityEngine;
using UnityEngine.UI;
using game;
using System.Collections.Generic;

namespace Majong
{
public class MajongTimer : MonoBehaviour {
    public Image TimerImage;
    public float GoldTime=60;
    public float SilverTime=20;
    public float BronzeTime=20;
    /// <summary>
    /// Time spent in the current medal stage. removeMedal resets it; fullTime is never reset.
    /// </summary>
    float currentTimer;
    /// <summary>
    /// Medals left, counting down from 3. At 0 no branch in Update matches, so the fill stops while
    /// fullTime keeps growing.
    /// </summary>
    int currentMedal = 3;

    public int Medal
    {
        get
        {
            return currentMedal;
        }
    }


    float fullTime;
    public float FullTime
    {
        get { return fullTime; }
    }
    public List<GameObject> Stars;

    private Majong.MajongController controller = null;

    void Start()
    {
        controller = GetComponent<Majong.MajongController>();
    }
    /// <summary>
    /// Each stage owns a slice of the fill: gold goes from 1 to 0.5, silver from 0.5 to 0.25 and
    /// bronze from 0.25 to 0. Example: 30 s into a 60 s gold stage gives 1 - 30/120 = 0.75.
    /// </summary>
    void Update () {
        if (controller.Pause) return;
        currentTimer += Time.deltaTime;
        fullTime += Time.deltaTime;
        if (currentMedal==3)
        {
            if (currentTimer<GoldTime)
            {
                TimerImage.fillAmount = 1 - currentTimer / (GoldTime*2);
            }
            else
            {
                removeMedal();
            }
        }
        else if (currentMedal==2)
        {
            if (currentTimer < SilverTime)
            {
                TimerImage.fillAmount = 0.5f - currentTimer / (SilverTime * 4);
            }
            else
            {
                removeMedal();
            }
        }
        else if (currentMedal==1)
        {
            if (currentTimer < BronzeTime)
            {
                TimerImage.fillAmount = 0.25f - currentTimer / (BronzeTime * 4);
            }
            else
            {
                removeMedal();
            }
        }
    }

    void removeMedal()
    {
        currentMedal--;
        currentTimer = 0;
        // The star index is read after the decrement, so losing gold hides Stars[2], then
        // Stars[1], then Stars[0]. Stars needs at least three entries.
        RectTransform rect = Stars[currentMedal].GetComponent<RectTransform>();
        Image img = Stars[currentMedal].GetComponent<Image>();
        Vector3 prewMedalPos = rect.localPosition;
        Vector3 removeMedalPos = new Vector3(prewMedalPos.x, prewMedalPos.y - 50, prewMedalPos.z);
        // Two coroutines move the star 50 units down and take its alpha from 1 to 0, both with
        // 0.25.
        StartCoroutine(CommonIncludes.UniversalLerp(prewMedalPos, removeMedalPos, 0.25f, (Vector3 p) => { rect.localPosition = p; }));
        StartCoroutine(CommonIncludes.UniversalLerp(1, 0, 0.25f, (float a) => { img.color = new Color(1, 1, 1, a); }));
    }
}
}
