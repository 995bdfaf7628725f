/*
 * Panel shown before a level starts. It pauses the game while open and shows the level name.
 * Objective texts go, in order, into the children whose names contain "goal", and goal slots
 * beyond the number of objectives are hidden. Disabling the panel restores normal time.
 */
using System.Collections.Generic;
using game;
using UnityEngine;
using UnityEngine.UI;

public class StartPanel : Panel
{
    private void Start()
    {
        Time.timeScale = 0;
        var root = transform.Find("all").Find("Content");
        var LevelNumber = GameController.CurrentLevelNumber;
        var episodeText = root.Find("Episode").GetComponent<Text>();

        episodeText.text = TextReplaceController.GetLevelName(LevelNumber);

        var goals = root.Find("Goals");
        List<CObective> objectives = CLevelConfig.Instance.objectives;
        for (int i = 0, j = 0; i < goals.childCount; i++)
        {
            var child = goals.GetChild(i);
            if (child.name.Contains("goal"))
            {
                if (objectives.Count > j)
                    child.GetComponent<Text>().text = TextReplaceController.GetTextWithParameter<int>(objectives[j].dict_text, objectives[j].current_count);
                else
                    child.gameObject.SetActive(false);
                // j counts only goal children, so other children between them don't shift which
                // objective fills which slot.
                j++;
            }
        }

    }

    private void OnDisable()
    {
        Time.timeScale = 1;
    }
}
