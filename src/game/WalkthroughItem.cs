/*
 * Builds and caches a level's walkthrough text from localized strings: the level name, a goals
 * header and list, then a heading and the step strings for the level.
 */
using System.Collections.Generic;
using game;
using System.Linq;
using System.Text;
using UnityEngine;

namespace game
{
    [CreateAssetMenu(fileName = "WalkthroughItem", menuName = "WalkthroughItem", order = 58)]
    public class WalkthroughItem : ScriptableObject
    {
        private string _walkthroughText;
        [SerializeField] public int LevelNumber;
        [SerializeField] public Sprite LevelScreenshot;
        [SerializeField] public List<string> LevelObjectives;
        private const string StepKey = "walkthrough_step_";
        public string GetWalkthroughText()
        {
            // An empty result is not cached, so it is rebuilt on the next call.
            if (!string.IsNullOrEmpty(_walkthroughText))
                return _walkthroughText;
            
            _walkthroughText = PrepareWalkthroughText();
            return _walkthroughText;
        }

        private string PrepareWalkthroughText()
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.AppendLine(TextReplaceController.GetLevelName(LevelNumber));
            stringBuilder.AppendLine();

            if (LevelObjectives.Count > 0)
            {
                stringBuilder.AppendLine(TextReplaceController.GetTextByKey("Goals"));                
            }
            
            for (int i = 0; i < LevelObjectives.Count; i++)
            {
                var objective = LevelObjectives[i];
                
                stringBuilder.Append(" - ");
                
                var splitValues = objective.Split('|');
                stringBuilder.AppendLine(TextReplaceController.GetRawObjective(LevelNumber, i));
                // "#p" takes the last '|'-separated part of the stored objective: "a|b|5" puts 5
                // in its place, and a string with no '|' is used whole. Earlier lines were already
                // replaced, so only the new line changes.
                stringBuilder.Replace("#p", splitValues[splitValues.Length - 1]);
            }
            stringBuilder.AppendLine();

            stringBuilder.AppendLine(TextReplaceController.TryGetTextByKey($"{StepKey}head_{LevelNumber}"));
            // For level 3 the heading key is "walkthrough_step_head_3", and the steps are the
            // strings returned for "walkthrough_step_3_".
            var steps = TextReplaceController.GetStringsContains($"{StepKey}{LevelNumber}_");
            foreach (var step in steps)
            {
                stringBuilder.AppendLine(step);
            }
            
            return stringBuilder.ToString();
        }

        public void ApplyModifiedProperties()
        {
        }
    }
}
