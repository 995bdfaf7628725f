/*
 * Fills every Award under this object from stored profile values each time the object is enabled,
 * and on the first enable also builds the global CInGameAwards.Achievments list of medals still in
 * progress. Each award's GameObject name drives the lookups: it gives the profile property, the
 * localisation keys and the icon resource path. On its first Start the component moves a distant
 * ancestor panel away, waits one frame, then deactivates it and restores its position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class AwardsControl : MonoBehaviour
    {
        bool isFirstTime = true;
        void Awake()
        {
            
        }

        private IEnumerator Start()
        {
            if (isFirstTime)
            {
                isFirstTime = false;
                // Four levels up is the panel holding the awards; it is moved to world
                // (100,100,100) for one frame and then hidden, with its anchored position restored
                // for later openings.
                RectTransform rect = transform.parent.parent.parent.parent.gameObject.GetComponent<RectTransform>();
                Vector3 startPos = rect.anchoredPosition3D;
                rect.position = new Vector3(100,100,100);
                yield return new WaitForEndOfFrame();
                rect.gameObject.SetActive(false);
                rect.anchoredPosition3D = startPos;
            }
        }

        #region Methods

        private void OnEnable()
        {
            // Builds the global list only while none exists yet.
            SetAwardsValue(CInGameAwards.Achievments == null);
        }

        public void SetAwardsValue(bool setGlobalAchievment)
        {
            // Includes inactive awards so hidden medals are filled too.
            List<Award> awards = new List<Award>(gameObject.GetComponentsInChildren<Award>(true));
            if (setGlobalAchievment)
            {
                CInGameAwards.Achievments = new List<Achievment>(awards.Count);
            }
            
            AwardBubble awardBubble = GetComponentInChildren<AwardBubble>();
            foreach (Award award in awards)
            {
                if (!award)
                {
                    continue;
                }
                award.parentStart(awardBubble);

                var textKey = award.name.Replace('|', '_');
                string awardPropertyName = award.name;
                const int maxTypeSeparetorIndex = -1;
                // Names may carry a '|' suffix: "Gold|2" gives key Gold_2 and property Gold; only
                // the last '|' is cut, so "A|B|3" gives property A|B.
                if (awardPropertyName.IndexOf('|') > maxTypeSeparetorIndex)
                {
                    awardPropertyName = awardPropertyName.Remove(awardPropertyName.LastIndexOf('|'));
                }

                var awardProperty = ProfileManager.GetProperty(awardPropertyName);
                var nextAwardCount = award.setRichedValue(awardProperty);
                var tipText = TextReplaceController.GetTextWithParameter(textKey + "_text", TextReplaceController.GetCulturedNumber(nextAwardCount));
                var tipTextName = TextReplaceController.GetTextByKey(textKey + "_name");
                // Progress line such as "7/20" only while a next level exists; at the top level it
                // is empty.
                string collectedText = nextAwardCount <= 0 ? "":TextReplaceController.GetTextWithParameter("Collected", TextReplaceController.GetCulturedNumber(awardProperty)+"/"+ TextReplaceController.GetCulturedNumber(nextAwardCount));
                award.setFullTipText(tipTextName, tipText, collectedText);

                var sprite = Resources.Load<Sprite>("Ach/" + textKey);
                award.transform.GetChild(1).GetComponent<Image>().sprite = sprite;

                // Only medals not yet at their top level (a non-zero next threshold) enter the
                // global list.
                if (setGlobalAchievment && nextAwardCount != 0)
                {
                    CInGameAwards.Achievments.Add(new Achievment(awardPropertyName, Mathf.Abs(nextAwardCount), sprite, tipTextName, textKey));
                }
            }
        }

        #endregion
    }
}
