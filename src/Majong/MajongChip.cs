/*
 * A mahjong-style tile that tracks which tiles block it and animates its selection, removal and
 * type change. At Start it records overlapping tiles on higher layers as lying above it. Side
 * neighbours come through AddNearChip, which also subscribes to the neighbour's completion notice
 * so the neighbour leaves these lists when removed. A click on a free tile goes to the controller,
 * and a click on a blocked one flashes red. SetCompleted notifies subscribers, disables the
 * collider and plays a fall-and-fade before deactivating.
 */
using game;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Majong
{
    public class MajongChip : MonoBehaviour
    {
        /// <summary>
        /// The colours are given as 0–255 channels. disableColor is fully transparent white and
        /// serves as the fade target.
        /// </summary>
        static Color enableColor = CommonIncludes.ConvertColor(255, 255, 255, 255);
        static Color disableColor = CommonIncludes.ConvertColor(255, 255, 255, 0);
        static Color dangerColor = CommonIncludes.ConvertColor(255, 75, 75, 255);
        static Color darkColor = CommonIncludes.ConvertColor(170, 170, 130, 255);

        public SpriteRenderer ChipImage;
        public SpriteRenderer SelectionImage;

        private Vector3 defaultScale;

        private readonly List<MajongChip> horizontalNear = new List<MajongChip>();
        private readonly List<MajongChip> verticalNear = new List<MajongChip>();
        private readonly List<MajongChip> aboveNear = new List<MajongChip>();

        private Action<MajongChip> notifications;

        private Collider2D Collider;

        private Coroutine selectedCoroutine;
        private bool isCompleted;

        private Sprite curentSprite;

        public bool IsActive
        {
            // A tile is free when nothing is above it and at most one neighbour exists on each
            // axis. A tile with both left and right neighbours is blocked; one with only a left
            // neighbour is not.
            get { return aboveNear.Count == 0 && horizontalNear.Count <= 1 && verticalNear.Count <= 1; }
        }

        public bool IsCompleted
        {
            get { return isCompleted; }
        }

        public MajongController Controller { get; set; }

        public int Layer { get; set; }

        public int Type { get; private set; }

        public Action<MajongChip> Notification
        {
            // The setter only adds handlers with +=, so assigning never replaces earlier ones.
            set { notifications += value; }
        }
        // Use this for initialization
        private void Start()
        {
            Collider = GetComponent<Collider2D>();
            var results = new Collider2D[10];
            var size = Collider.OverlapCollider(new ContactFilter2D(), results);

            for (var i = 0; i < size; ++i)
            {
                var chip = results[i].GetComponent<MajongChip>();
                // Only tiles on a higher Layer count as above; overlaps on the same or lower
                // layers are skipped.
                if (chip.Layer > Layer)
                    AddNearChip(chip, SIDE.ABOVE);
            }

            ChipImage = GetComponent<SpriteRenderer>();
            // The type is the integer left after removing "chip_" from the sprite name, so chip_12
            // gives 12. A remainder that isn't an integer makes Convert.ToInt32 throw.
            Type = Convert.ToInt32(ChipImage.sprite.name.Replace("chip_", ""));
            curentSprite = ChipImage.sprite;

            defaultScale = transform.localScale;
        }

        public void AddNearChip(MajongChip chip, SIDE side)
        {
            switch (side)
            {
                case SIDE.TOP:
                case SIDE.BOTTOM:
                    verticalNear.Add(chip);
                    break;
                case SIDE.LEFT:
                case SIDE.RIGHT:
                    horizontalNear.Add(chip);
                    break;
                case SIDE.ABOVE:
                    aboveNear.Add(chip);
                    break;
            }
            // Registering this tile's handler on the neighbour means the neighbour's SetCompleted
            // removes it from this tile's lists.
            chip.Notification = NotificateMe;
        }

        public void OnMouseUp()
        {
            if (isCompleted || Controller.Pause)
                return;

            if (IsActive)
            {
                Controller.ClickOnChip(this);
                return;
            }
            if (SelectionImage)
            {
                if (selectedCoroutine != null)
                    StopCoroutine(selectedCoroutine);

                selectedCoroutine = StartCoroutine(CommonIncludes.UniversalPingPongLerp(0, 1, 0.2f, true,
                    ((a) =>
                    {
                        SelectionImage.color = new Color(dangerColor.r, dangerColor.g, dangerColor.b, a);
                    })));
            }
        }

        public void SetSelected(bool b)
        {
            if (SelectionImage)
            {
                // The selection is reset to transparent; when selected, its alpha then fades in
                // over 0.25 s.
                SelectionImage.color = disableColor;
                if (b)
                {
                    if (selectedCoroutine != null)
                        StopCoroutine(selectedCoroutine);

                    selectedCoroutine = StartCoroutine(CommonIncludes.UniversalTimeLerp(0, 1, 0.25f,
                        ((a) =>
                        {
                            SelectionImage.color = new Color(enableColor.r, enableColor.g, enableColor.b, a);
                        })));
                }
            }
        }

        public void SetCompleted()
        {
            // Neighbours are notified before isCompleted is set. Their lists shrink, and they may
            // become free at once.
            notifications?.Invoke(this);
            StartCoroutine(CompleteAnim());
            GetComponent<Collider2D>().enabled = false;
            isCompleted = true;
        }

        private IEnumerator CompleteAnim()
        {
            float flyTime = 1.5f;
            float currentFlyTimer = 0;
            Vector3 fromPos = transform.position;
            // Over 1.5 s the tile moves 8 units down and 10 along negative z while turning to a
            // random angle between 200 and 300 degrees.
            Vector3 toPos = transform.position - new Vector3(0, 8, 10);
            if (SelectionImage)
            {
                SelectionImage.gameObject.SetActive(false);
            }
            Quaternion fromRot = transform.rotation;
            Quaternion toRot = Quaternion.Euler(0, 0, UnityEngine.Random.Range(200, 300));

            // Fading begins at 70% of the fly time, so alpha falls from 1 to 0 between 1.05 s and
            // 1.5 s.
            float invisibleOffset = flyTime * 0.7f;

            while (currentFlyTimer < flyTime)
            {
                currentFlyTimer += Time.deltaTime;
                transform.rotation = Quaternion.Lerp(fromRot, toRot, currentFlyTimer / flyTime);
                transform.position = Vector3.Lerp(fromPos, toPos, currentFlyTimer / flyTime);
                if (currentFlyTimer >= invisibleOffset)
                    ChipImage.color = Color.Lerp(enableColor, disableColor, (currentFlyTimer - invisibleOffset) / (flyTime - invisibleOffset));

                yield return new WaitForEndOfFrame();
            }
            gameObject.SetActive(false);
        }

        private void NotificateMe(MajongChip sender)
        {
            // Removal stops at the first list that held the sender.
            var result = horizontalNear.Remove(sender);
            if (!result) result = verticalNear.Remove(sender);
            if (!result) aboveNear.Remove(sender);
        }

        public void UpdateLayerColor(int currentLayer)
        {
            if (!isCompleted)
            {
                // Tiles on the current layer get full colour and the others are darkened.
                // Completed tiles keep their fade colour.
                if (currentLayer == Layer)
                    ChipImage.color = enableColor;
                else
                    ChipImage.color = darkColor;
            }
        }

        public void ChangeTypeS(Sprite new_sprite)
        {
            Type = Convert.ToInt32(new_sprite.name.Replace("chip_", ""));

            float animTime = UnityEngine.Random.Range(0.15f, 0.35f);
            // StopAllCoroutines also cancels any selection or completion animation running on this
            // tile.
            StopAllCoroutines();
            curentSprite = new_sprite;

            // The sprite swaps after half the random animation time while the scale lerps between
            // defaultScale.x and 0. Type and curentSprite update at once, so GetTypeS returns the
            // new sprite before it is visible.
            StartCoroutine(CommonIncludes.DoAfterSeconds(animTime/2f, () =>
            {
                ChipImage.sprite = new_sprite;
            }));

            StartCoroutine(CommonIncludes.UniversalPingPongLerp(defaultScale.x, 0, animTime, true, 
                (s => { transform.localScale = new Vector3(s, s, 1); })));
        }

        public Sprite GetTypeS()
        {
            return curentSprite;
        }
    }
}
