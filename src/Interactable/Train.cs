/*
 * Moves the lead wagon of a train along a BaseRailroad in a loop that never ends. It waits for a
 * reachable station, then drives from station to station. At each station it stops until
 * LeaveStation is called, and after the last one it returns to the start or the end of the path.
 * It then waits out stopTime and teleports back to index 0. MoveToStation speeds up and slows down
 * toward each stop and calls WagonUpdate on every frame. OnNewRoadPart tells each part the train
 * enters.
 */
using game;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace Interactable
{
    public class Train : Wagon
    {
        [SerializeField] private float stationStopTime = 1;
        [SerializeField] private float stopTime = 10;
        [SerializeField] public float maxSpeed = 6;
        [SerializeField] private float maxAccelerationUp = 1;
        [SerializeField] private float maxAccelerationDown = 3;
        private float trainSpeed;
        private Animator animator;
        /// <summary>
        /// LiveCycle sets this when it arrives at a station, and LeaveStation clears it. While it
        /// is set, the train waits at the station.
        /// </summary>
        private bool isStationStopFlag = false;

        [SerializeField]
        private AudioClip StopAC;
        [SerializeField]
        private AudioClip StartAC;
        [SerializeField]
        private AudioClip LoopAC;

        AudioSource AudioSource;
        AudioSource AudioSourceLoop;

        private static readonly int floatSpeed = Animator.StringToHash("speed");
        private static readonly int stateStart = Animator.StringToHash("start");

        private WagonAnimator MainWagonAnimator;

        protected void Start()
        {
            AudioSource = gameObject.AddComponent<AudioSource>();

            animator = GetComponentInChildren<Animator>();
            BaseRailroad railroad = GetComponentInParent<BaseRailroad>();
            // Both of these are read once at start. Later changes to the path or the switch do not
            // change how this train returns or where it starts.
            var isTeleportTotStart = railroad.IsAllPathClear();
            var isTwoTrain = FindObjectOfType<RailroadSwitch>() != null;
            MainWagonAnimator = GetComponentInChildren<WagonAnimator>();
            MainWagonAnimator.SetType(railroad.GetResourseTypes());

            StartCoroutine(LiveCycle(railroad, isTeleportTotStart, isTwoTrain));
            base.Start();
        }

        IEnumerator LiveCycle(BaseRailroad railroad, bool isTeleportToStart, bool isTwoTrain)
        {
            // One frame is waited so that other components can finish their Start before the
            // railroad is queried.
            yield return null;

            // With a switch in the scene, the search for stations starts at index 0. Otherwise it
            // starts at index 1.
            var StartIndex = isTwoTrain ? 0 : 1;

            while (railroad.GetNextAchievableStation(StartIndex) < 0)
            {
                yield return null;
            }
            transform.position = railroad.GetPart(0).transform.position;
            game.SoundManager.StartSound(this, AudioSource, LoopAC, 6);
            while (true)
            {
                int stationIndex = railroad.GetNextAchievableStation(StartIndex);

                // The start part is blocked for each run. A sub-railroad frees it again when a
                // train enters a fork part.
                railroad.GetPart(0).State = E_RAIL_OBJECT_STATE.BLOCK;

                while (stationIndex > 0)
                {
                    // A reset, which respaces the wagons, happens only when the train starts from
                    // index 0 or below.
                    yield return MoveToStation(stationIndex, railroad, currentIndex <= 0);

                    isStationStopFlag = true;
                    railroad.TrainAchievStation(stationIndex, this);
                    while (isStationStopFlag)
                    {
                        yield return null;
                    }

                    yield return new WaitForSeconds(stationStopTime);
                    game.SoundManager.StartSound(this, AudioSource, StartAC, 0f);

                    // The next station is searched from where the train now is. A result of 0 or
                    // less ends the run.
                    stationIndex = railroad.GetNextAchievableStation(currentIndex);
                }

                // The return trip's travel time is subtracted from stopTime. For example, with
                // stopTime 10 and a 4-second trip, the train waits 6 more seconds. A trip of 10
                // seconds or longer means no extra wait.
                float freeTime = Time.time;

                yield return MoveToStation(isTeleportToStart ? railroad.GetPathEndIndex() : 0, railroad, !isTeleportToStart);


                float waitTime = Time.time - freeTime;

                MainWagonAnimator.LoadUnLoad();

                if (waitTime < stopTime)
                {
                    yield return new WaitForSeconds(stopTime - waitTime);
                }
                TeleportTo(0);

                while (railroad.GetNextAchievableStation(StartIndex) < 0)
                {
                    yield return null;
                }
                game.SoundManager.StartSound(this, AudioSource, LoopAC, 6);
            }
        }

        internal void LoadUnLoad()
        {
            MainWagonAnimator.LoadUnLoad();
        }

        public void LeaveStation()
        {
            isStationStopFlag = false;
        }

        public virtual void MoveToEdge()
        {
            StopAllCoroutines();
            BaseRailroad railroad = GetComponentInParent<BaseRailroad>();
            // A train close to the start (index below 5) goes back to 0, and any other train goes
            // to the path end.
            var index = currentIndex < 5 ? 0 : railroad.GetPathEndIndex();
            StartCoroutine(MoveToStation(index, railroad, true));
        }

        protected IEnumerator MoveToStation(int stopIndex, BaseRailroad railroad, bool isReset = false)
        {
            // inc is +1 or -1 for the direction. When the train is already at stopIndex, nothing
            // moves.
            int inc = Math.Sign(stopIndex - currentIndex);
            if (inc == 0)
            {
                yield break;
            }
            trainSpeed = 0;

            animator.Play(stateStart);

            float dstSpeed = maxSpeed;

            // The first child is hidden while the wagons are placed, so the respacing is not seen.
            transform.GetChild(0).gameObject.SetActive(false);

            if (isReset)
            {
                WagonStartMove(inc, railroad, currentIndex);
                while (!WagonUpdate(.1f, .1f)) ;
            }
            else
            {
                WagonStartMove(inc, railroad, -1);
            }
            transform.GetChild(0).gameObject.SetActive(true);
            while (true)
            {
                float delta = dstSpeed - trainSpeed;

                // Speed snaps to the target once it is within one frame's speed-up step. Otherwise
                // it rises by maxAccelerationUp per second or falls by maxAccelerationDown per
                // second. For example, with an acceleration of 1 and a deltaTime of 0.02, speed
                // rises by 0.02 each frame.
                if (Mathf.Abs(delta) < maxAccelerationUp * Time.deltaTime)
                {
                    trainSpeed = dstSpeed;
                }
                else if (delta > 0)
                {
                    trainSpeed += maxAccelerationUp * Time.deltaTime;
                } 
                else
                {
                    trainSpeed -= maxAccelerationDown * Time.deltaTime;
                }

                animator.SetFloat(floatSpeed, trainSpeed);
                WagonUpdate(trainSpeed, Time.deltaTime);

                if (currentIndex == stopIndex)
                {
                    animator.SetFloat(floatSpeed, 0);
                    yield break;
                }
                // One point before the stop, the target drops to 0.1 and the stop sound plays,
                // only once. Before that, the target speed is maxSpeed scaled by the railroad's
                // speed factor at the next point.
                if (currentIndex == stopIndex - inc)
                {
                    if(dstSpeed != 0.1f)
                    {
                        game.SoundManager.StartSound(this, AudioSource, StopAC, 0);
                        dstSpeed = 0.1f;
                    }
                } 
                else
                {
                    dstSpeed = maxSpeed * railroad.GetSpeedByPoint(currentIndex + inc);
                }
                yield return null;
            }
        }
        protected override void OnNewRoadPart(BaseRailroad railroad)
        {
            // Raises the entered part's TrainMoveOn event, which stop objects and sub-railroads
            // listen to.
            railroad.GetPart(currentIndex).MoveOn(this);
        }
    }
}
