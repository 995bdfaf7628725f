/*
 * Runs one tile-matching board. Awake collects every active MajongChip under the Layers objects,
 * counts the chips per layer, and links each chip to its grid neighbours through AddNearChip.
 * Clicks arrive through ClickOnChip, which keeps at most one selected chip and removes two chips
 * when their Type matches. After each removed pair, CheckResolvability looks for another open
 * pair; if there is none, ShuffleLayers trades tile types between chips. The highlighted layer
 * steps down when it empties, and when every chip is removed the level pauses and hands off to the
 * result panel, whose buttons are routed by moveToScene.
 */
using System.Collections.Generic;
using UnityEngine;
using game;
using UnityEngine.SceneManagement;

namespace Majong
{
    public class MajongController : MonoBehaviour
    {
        #region fields
        /// <summary>
        /// One parent object per layer. The last index is the starting current layer, and
        /// currentLayer only counts down from there toward 0.
        /// </summary>
        public List<GameObject> Layers;
        /// <summary>
        /// Number of chips in one grid row. Awake finds neighbours by child index, so each layer's
        /// children must run row by row, with inactive placeholders filling empty cells. With width
        /// 8, child 9 has left 8, right 10, top 1 and bottom 17.
        /// </summary>
        public int LayerFullWidth;
        public int DifferentChipTypes;
        public GameObject Fireworks;
        public CLevelResult LevelResultPanel;
        /// <summary>
        /// Read by MajongTimer to stop the clock. FinishGame and ShowInGameMenu set it.
        /// </summary>
        public bool Pause
        {
            get; set;
        }

        /// <summary>
        /// Becomes true only in FinishGame. From then on ShowInGameMenu does nothing.
        /// </summary>
        public bool LevelCompleted
        {
            get;
            private set;
        }
        public GameObject InGameMenuPanel;
        #region currently processed values
        /// <summary>
        /// The chip picked by the first click of a pair, or null when nothing is selected.
        /// </summary>
        MajongChip currentChip;
        /// <summary>
        /// Active chips counted in Awake. FinishGame runs once completeChipCount, which rises by
        /// two per pair, reaches this count.
        /// </summary>
        int chipCount;
        int completeChipCount;
        /// <summary>
        /// Unremoved chips left in each layer, indexed like Layers.
        /// </summary>
        int[] layersSize;
        /// <summary>
        /// Layer whose chips UpdateLayerColor treats as current.
        /// </summary>
        int currentLayer;
        private List<MajongChip> allChips = new List<MajongChip>(100);
        #endregion
        #region for Test
        /// <summary>
        /// Stays set for the delayed callback after a RearrangeTest press, so repeated presses in
        /// that window do not shuffle again.
        /// </summary>
        bool buttonLocked = false;
        #endregion
        #endregion


        #region Unity message handlers
        void Awake()
        {
            layersSize = new int[Layers.Count];
            currentLayer = Layers.Count - 1;
            //connect all chips
            for (int i = 0; i < Layers.Count; i++)
            {
                // Passing true includes inactive chips, so the child index still matches the grid
                // cell. Only active chips are registered.
                var chipsInThisLayer = Layers[i].GetComponentsInChildren<MajongChip>(true);
                for (int j = 0; j < chipsInThisLayer.Length; j++)
                {
                    if (chipsInThisLayer[j].gameObject.activeSelf)
                    {
                        allChips.Add(chipsInThisLayer[j]);
                        layersSize[i]++;
                        chipCount++;
                        chipsInThisLayer[j].Layer = i;
                        chipsInThisLayer[j].Controller = this;
                        // A child whose index divides evenly by the width starts a row and has no
                        // left neighbour.
                        if (j > 0 && j % LayerFullWidth != 0)
                        {
                            var lC = chipsInThisLayer[j - 1];
                            if (lC.gameObject.activeSelf)
                            {
                                chipsInThisLayer[j].AddNearChip(lC, SIDE.LEFT);
                            }
                        }
                        // A chip whose next index divides evenly by the width ends a row and gets
                        // no right neighbour.
                        if ((j + 1) % LayerFullWidth != 0)
                        {
                            var rC = chipsInThisLayer[j + 1];
                            if (rC.gameObject.activeSelf)
                            {
                                chipsInThisLayer[j].AddNearChip(rC, SIDE.RIGHT);
                            }
                        }
                        // Chips in row 0 have no grid neighbour above.
                        if (j / LayerFullWidth > 0)
                        {
                            var tC = chipsInThisLayer[j - LayerFullWidth];
                            if (tC.gameObject.activeSelf)
                            {
                                chipsInThisLayer[j].AddNearChip(tC, SIDE.TOP);
                            }
                        }
                        // A bottom neighbour is linked only when the index one row further lies
                        // inside this layer's child list.
                        if ((j + LayerFullWidth) < chipsInThisLayer.Length)
                        {
                            var bC = chipsInThisLayer[j + LayerFullWidth];
                            if (bC.gameObject.activeSelf)
                            {
                                chipsInThisLayer[j].AddNearChip(bC, SIDE.BOTTOM);
                            }
                        }
                    }
                }
            }

            // Colours are applied once all layers are linked, with the last layer as current.
            allChips.ForEach(c => { c.UpdateLayerColor(currentLayer); });
        }
        #endregion

        #region Logic methods

        /// <summary>
        /// A click on the selected chip is ignored. A first click selects the chip. A chip of
        /// another Type takes over the selection. A chip of the same Type removes both chips.
        /// </summary>
        public void ClickOnChip(MajongChip chip)
        {
            if (chip == currentChip)
                return;

            if (currentChip == null)
            {
                currentChip = chip;
                currentChip.SetSelected(true);
                return;
            }

            if (currentChip.Type == chip.Type)
            {
                currentChip.SetCompleted();
                chip.SetCompleted();
                // Each chip's own layer count drops, so a pair split across two layers lowers both
                // counts.
                layersSize[currentChip.Layer]--;
                layersSize[chip.Layer]--;
                currentChip = null;
                completeChipCount += 2;
                // The reshuffle happens before the layer and end checks, so those checks read the
                // board after any trade of types.
                if (!CheckResolvability())
                    ShuffleLayers();
                // Only the current layer is tested, so the highlight moves down at most one layer
                // per pair and never goes below 0.
                if (layersSize[currentLayer] <= 0)
                {
                    currentLayer = currentLayer > 0 ? currentLayer - 1 : 0;
                    allChips.ForEach(c => { c.UpdateLayerColor(currentLayer); });
                }

                if (completeChipCount >= chipCount)
                {
                    FinishGame();
                }
            }
            else
            {
                currentChip.SetSelected(false);
                currentChip = chip;
                currentChip.SetSelected(true);
            }
        }

        int getNextRandonIndex(int[] arr, int from_index)
        {
            if (from_index < 0 || from_index >= arr.Length - 1)
            {
                return -1;
            }

            int size = arr.Length - 1;
            int index = UnityEngine.Random.Range(from_index + 1, size);

            if (arr[index] == 0 || arr[index] == -1)
            {
                return index;
            }

            index = from_index + 1;
            while (index < arr.Length)
            {
                if (arr[index] == 0 || arr[index] == -1)
                {
                    return index;
                }

                ++index;
            }

            return -1;
        }

        /// <summary>
        /// Marks the level done and sets Pause, which stops MajongTimer. The panel's show call is
        /// passed with a 1 to CommonIncludes.DoAfterSeconds.
        /// </summary>
        void FinishGame()
        {
            LevelCompleted = true;
            Pause = true;

            StartCoroutine(CommonIncludes.DoAfterSeconds(1, () => { LevelResultPanel.show(); }));
        }

        /// <summary>
        /// Opens or closes the in-game menu and sets Time.timeScale to 0 while it is open. The call
        /// is ignored once LevelCompleted is true, so it cannot clear Pause after FinishGame.
        /// </summary>
        public void ShowInGameMenu(bool b)
        {
            if (LevelCompleted) return;
            InGameMenuPanel.SetActive(b);
            Time.timeScale = b ? 0 : 1;
            Pause = b;
        }
        #endregion

        #region Test
        /// <summary>
        /// Shuffles on demand. buttonLocked is cleared through a delayed callback, so presses in
        /// between are dropped.
        /// </summary>
        public void RearrangeTest()
        {
            if (!buttonLocked)
            {
                buttonLocked = true;
                StartCoroutine(CommonIncludes.DoAfterSeconds(1, () => { buttonLocked = false; }));
                ShuffleLayers();
            }
        }

        /// <summary>
        /// Trades types among unremoved chips without moving them. Chips whose IsActive is true go
        /// into result and the others into visibleChips. Open chips are then paired off, and each
        /// pair is given a shared type whenever a hidden chip holds the partner's type. Every step
        /// is a swap, so the count of each type on the board never changes.
        /// </summary>
        public void ShuffleLayers()
        {
            if (currentChip)
                currentChip.SetSelected(false);
            currentChip = null;
            var activeChips = allChips.FindAll(c => !c.IsCompleted);
            List<MajongChip> result = new List<MajongChip>(activeChips.Count);
            List<MajongChip> visibleChips = new List<MajongChip>(activeChips.Count);
            foreach (var item in activeChips)
            {
                if (item.IsActive)
                    result.Add(item);
                else
                {
                    visibleChips.Add(item);
                }
            }

            // A single open chip cannot form a pair. It is completed, and its type moves to a
            // not-completed inactive chip under the first layer. That chip is switched on and
            // replaces it in allChips, and then the colours and both lists are rebuilt without the
            // completed chip. The new chip reads its type in its Start, next frame, so it sits out
            // this shuffle together with the other chip of its type, which keeps every count even.
            if (result.Count == 1)
            {
                result[0].SetCompleted();
                //add new chip

                MajongChip newChip = new List<MajongChip>(Layers[0].transform.GetComponentsInChildren<MajongChip>(true)).Find(c => { return !c.gameObject.activeSelf && !c.IsCompleted; });
                newChip.GetComponent<SpriteRenderer>().sprite = result[0].GetTypeS();
                newChip.Controller = this;
                newChip.gameObject.SetActive(true);
                allChips.Remove(result[0]);
                allChips.Add(newChip);
                activeChips.Remove(result[0]);
                activeChips.Remove(activeChips.Find(c => c.Type == result[0].Type));

                result.Clear();
                visibleChips.Clear();
                allChips.ForEach(c => { c.UpdateLayerColor(currentLayer); });
                foreach (var item in activeChips)
                {
                    if (item.IsActive)
                        result.Add(item);
                    else
                    {
                        visibleChips.Add(item);
                    }
                }
            }

            // Example with result [A,B,C,D] and index2 = 2: if a hidden chip holds C's type, that
            // chip and A (or C, when the coin flips) trade types, so A and C now match. Both then
            // leave result.
            while (result.Count > 1)
            {
                int index1 = 0;
                int index2 = UnityEngine.Random.Range(1, result.Count);
                if (UnityEngine.Random.Range(0, 2) == 0)
                {
                    index1 = index2;
                    index2 = 0;
                }
                bool matchFound = false;
                for (int i = 0; i < visibleChips.Count; i++)
                {
                    if (visibleChips[i].Type == result[index2].Type)
                    {
                        SwapChips(visibleChips[i], result[index1], true);
                        matchFound = true;
                        break;
                    }
                }

                if (!matchFound)
                {
                    SwapChips(result[index1], result[index2]);
                }

                var item = result[index2];
                result.Remove(result[index1]);
                result.Remove(item);
            }
            // A leftover odd open chip is shuffled together with the hidden chips.
            visibleChips.AddRange(result);
            // The hidden chips trade types in random pairs, and each swapped pair leaves the list.
            while (visibleChips.Count > 0)
            {
                int index1 = 0;
                int index2 = UnityEngine.Random.Range(1, visibleChips.Count);
                SwapChips(visibleChips[index1], visibleChips[index2]);
                var item = visibleChips[index2];
                visibleChips.Remove(visibleChips[index1]);
                visibleChips.Remove(item);
            }
        }

        /// <summary>
        /// Only the type passes between the two chips through GetTypeS and ChangeTypeS. Layer,
        /// position and neighbour links stay as they were.
        /// </summary>
        void SwapChips(MajongChip chip1, MajongChip chip2, bool instant = false)
        {
            var spriteTmp = chip1.GetTypeS();
            chip1.ChangeTypeS(chip2.GetTypeS());
            chip2.ChangeTypeS(spriteTmp);
        }

        /// <summary>
        /// Returns true as soon as any two unremoved chips with IsActive share a Type. It compares
        /// every pair, so the cost grows with the square of the open chips.
        /// </summary>
        bool CheckResolvability()
        {
            var activeChips = allChips.FindAll(c => !c.IsCompleted && c.IsActive);
            for (int i = 0; i < activeChips.Count; i++)
            {
                for (int j = i + 1; j < activeChips.Count; j++)
                {
                    if (activeChips[i].Type == activeChips[j].Type)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion

        #region compatibility
        /// <summary>
        /// continue_button goes to CLevelConfig's next_cartoon, or to MapScene when that is empty.
        /// Restart reloads the active scene by name. Any other string is passed on as a scene name.
        /// </summary>
        public void moveToScene(string button_name) 
        {
            // Written on every call, before the branch on button_name.
            ProfileManager.SetString("AfterCartooneScene", "MapScene");
            if (button_name == "continue_button")
            {
                if (CLevelConfig.Instance.next_cartoon != "")
                {
                    game.SceneManager.Instance.MoveToScene(CLevelConfig.Instance.next_cartoon);
                }
                else
                {
                    game.SceneManager.Instance.MoveToScene("MapScene");
                }
            }
            else if (button_name == "Restart")
            {
                game.SceneManager.Instance.MoveToScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name); 
            }
            else
                game.SceneManager.Instance.MoveToScene(button_name);
        }
        #endregion
    }
}
