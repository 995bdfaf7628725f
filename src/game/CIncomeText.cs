/*
 * Shows a floating income label with an icon at a world position. The label scales up, drifts one
 * unit upward and is then destroyed. Queued labels share a static slot time, so each starts at
 * least half a second after the queued one before it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class CIncomeText : MonoBehaviour
    {
        public IEnumerator show(string text, Sprite resSprite, Vector2 pos, bool isQueue)
        {

            if (isQueue)
            {
                // Example: LastTime 5.0 and now 4.6 gives a 0.4 s wait, and the next queued label
                // gets 5.5.
                var dif = LastTime - Time.time;
                if (dif > 0f)
                {
                    LastTime += 0.5f;
                    yield return new WaitForSeconds(dif);
                }
                // Only a text that starts at once sets the slot, so a waking one keeps the later
                // reservations.
                else
                    LastTime = Time.time + 0.5f;
            }

            var tr = gameObject.transform;
            gameObject.SetActive(true);
            gameObject.GetComponent<Text>().text = text;
            tr.Find("icon").GetComponent<Image>().sprite = resSprite;
            Vector3 startPos = pos;

            tr.localPosition = Vector3.zero;
            startPos.z = tr.position.z;
            tr.position = startPos;

            float scale = 0;
            // Scale grows at 3 per second, so the pop-in takes about a third of a second. The rise
            // below takes about one second, both in scaled time.
            while (scale <= 1)
            {
                tr.localScale = new Vector3(scale, scale, 1);
                yield return null;
                scale += 3 * Time.deltaTime;
            }

            var endPosition = startPos + new Vector3(0, 1);
            scale = 0;
            while (scale <= 1)
            {
                tr.position = Vector3.Lerp(startPos, endPosition, scale);
                yield return null;
                scale += Time.deltaTime;
            }
            // Each label destroys itself when done, so it is used only once.
            Destroy(gameObject);

        }

        private static float LastTime = 0f;
    };
}
