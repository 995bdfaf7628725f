/*
 * Dialogue box that shows a line of text beside an animated Spine speaker. Each distinct speaker's
 * skeleton is instantiated once under the speaker place and kept in a list. Changing speakers
 * hides the current skeleton and shows the cached or new one; then the speaker's animator trigger
 * is fired.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Spine.Unity;

public class Replica : MonoBehaviour
{
    public GameObject root;
    public GameObject speakerPlace;
    public Text replicaText;

    List<SkeletonMecanim> speakers = new List<SkeletonMecanim>();

    [HideInInspector]
    public bool isActive { get { return root.activeInHierarchy; } }
    SkeletonMecanim activeMecanim;

    private void Awake()
    {
        // An empty placeholder, so the first speaker switch has something to hide. It is never
        // added to the list.
        activeMecanim = new GameObject().AddComponent<SkeletonMecanim>();
    }

    public SkeletonMecanim GetActiveMecanim() => activeMecanim;

    void ActivateMecanim(Speaker speaker)
    {
        SetActiveMecanim(speaker);
        activeMecanim.GetComponent<Animator>().SetTrigger(speaker.GetTrigger());
    }

    void SetActiveMecanim(Speaker speaker)
    {
        var existed = speakers.Find(s => speaker.CompareWith(s));

        // When the same speaker speaks again nothing is swapped, and only the trigger fires.
        if (existed == activeMecanim) return;

        activeMecanim.gameObject.SetActive(false);
        if (existed == null)
        {
            activeMecanim = Instantiate(speaker.skeleton, speakerPlace.transform);
            speakers.Add(activeMecanim);
        }
        else
        {
            activeMecanim = existed;
        }

        activeMecanim.gameObject.SetActive(true);
    }

    public void SetReplica(string text, Speaker speaker)
    {
        root.SetActive(true);
        ActivateMecanim(speaker);
        replicaText.text = text;
    }

    public void Deactivate()
    {
        root.SetActive(false);
    }

}
