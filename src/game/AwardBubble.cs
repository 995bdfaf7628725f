/*
 * Shared tooltip for award medals: Show copies three text lines and moves the bubble to the
 * hovered medal, while Hide parks it at z -1000 instead of deactivating it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class AwardBubble : MonoBehaviour
    {
        [SerializeField]
        private Text header;

        [SerializeField]
        private Text content;

        [SerializeField]
        private Text result;

        private void Start()
        {
            Hide();
        }

        public void Show(Vector3 position, string[] tipText)
        {
            header.text = tipText[0];
            content.text = tipText[1];
            result.text = tipText[2];
            // Clamps x to within 4.6 of zero, keeping its sign; -7 becomes -4.6.
            position.x = Math.Min(Math.Abs(position.x), 4.6f) * Math.Sign(position.x);
            transform.position = position;
        }

        public void Hide()
        {
            transform.position = Vector3.back * 1000;
        }
    }
}
