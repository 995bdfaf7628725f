/*
 * Switches every child hint off on request and, each frame, moves its tutorial canvas in front of
 * or behind the game's UI panels.
 */
using Interactable;
using UnityEngine;

namespace game
{
    public class CTutorialControl : MonoBehaviour
    {
        public bool isPanelTutorial { get; set; }
        private Canvas _canvas;

        private void OnValidate()
        {
            gameObject.GetComponent<Canvas>().worldCamera = Camera.main;
        }

        void Start()
        {
            _canvas = gameObject.GetComponent<Canvas>();
        }

        public void ShowSkipMenu()
        {
            // ПО УМОЛЧАНИЮ НЕ ДОЛЖНО РАБОТАТЬ
        }
        // выключить все подсказки
        public void OffTutorial()
        {
            // Stored as a common profile property, which CTutorialHint.Start reads to switch its
            // chain off on later loads.
            ProfileManager.SetCommonProperty("isShowHint", 0);
            allHintOff();
        }
        
        // выключить все подсказки
        void allHintOff()
        {
            foreach (CTutorialHint th in gameObject.GetComponentsInChildren<CTutorialHint>(true))
            {
                th.HintOff();
            }
        }

        private void Update()
        {
            
            bool isBehind = isPanelTutorial ? !CLevelController.Instance.IsBaseUIPanelVisible() : CLevelController.Instance.IsUIPanelVisible();
            // A higher sorting order draws on top, so 19 puts the hints behind the panels and 21
            // puts them in front.
            _canvas.sortingOrder = isBehind ? 19 : 21;
        }
    }
}
