using UnityEngine;
using System.Collections.Generic;
using System;
namespace BangGame
{
    /// <summary>
    /// Spawns targets on its Positions according to Pattern. It tracks which positions are taken.
    /// </summary>
    public class TargetController : MonoBehaviour
    {
        public List<Transform> Positions = new List<Transform>(); // список позиций
        public List<int> Pattern; // паттерн возникновения
        public float PatternTime = 2; // время с который новая мишень возникает
        /// <summary>
        /// This starts at 0, so the first wave appears on the first Update.
        /// </summary>
        public float PatternTimeLeft { get; private set; } // время оставшееся до появления новой мишени
        /// <summary>
        /// The array has one flag per entry in Positions, and it is sized once in Start.
        /// </summary>
        private bool[] isFreePosition; // массив свободных и занятых мишенью позиций
        public List<Target> TargetPrefab; // префабы мишеней
        private int patternIndex = 0; // индекс в паттерне
        private Transform TargetsConteiner;
        void Start()
        {
            // There must be a child named "Targets", or SetParent below gets null and the targets
            // end up at the scene root.
            TargetsConteiner = transform.Find("Targets"); // поиск контейнера для мишеней
            isFreePosition = new bool[Positions.Count];
            for(int i = 0; i < isFreePosition.Length; i++)
            {
                isFreePosition[i] = true;
            }
            for(int i = 0; i < TargetPrefab.Count; i++)
            {
                // The prefabs are scene objects used as templates. Deactivating them keeps their
                // own Life from running.
                TargetPrefab[i].gameObject.SetActive(false);
            }
        }
        void Update()
        {
            PatternTimeLeft -= Time.deltaTime;
            if(PatternTimeLeft > 0)
            {
                return; // если время не подошло новая мишень не добавляется
            }
            // Resetting to PatternTime instead of adding to it drops any overshoot from the frame.
            PatternTimeLeft = PatternTime;
            // This is a snapshot of free positions for this wave. Each pick removes one, so a wave
            // never uses one spot twice, even for non-blocking targets.
            List<int> indexes = new List<int>(); // список индексов свободных позиций
            for(int i = 0; i < Positions.Count; i++)
            {
                if (isFreePosition[i])
                {
                    indexes.Add(i);
                }
            }
            // Each decimal digit, lowest first, is a prefab index plus one. For example, 312
            // spawns prefab 1, then prefab 0, then prefab 2. Every digit must be 1 to 9.
            int toBeShow = Pattern[patternIndex]; // целое число в котором записан список индексов мишеней, закодированных в нем
            patternIndex++;
            if (patternIndex >= Pattern.Count)
                patternIndex = 0;
            // случайное по очереди создание мишеней
            float startPause = 0;
            // When free positions run out, the remaining digits of this wave are dropped.
            while(toBeShow > 0 && indexes.Count > 0)
            {
                Target t = Instantiate(TargetPrefab[toBeShow % 10 - 1]); // создание мишени
                toBeShow /= 10;
                int freeIndex = getFreeIndex(indexes); // индекс свободной позиции
                // The instance must be active before ControllerStart, because Unity refuses to
                // start coroutines on inactive objects.
                t.gameObject.SetActive(true);
                t.transform.position = Positions[freeIndex].position;
                t.transform.localScale = Positions[freeIndex].localScale;
                // Only blocking targets mark the spot as taken. Non-blocking ones leave it
                // available for later waves.
                isFreePosition[freeIndex] &= (!t.isBlockPlace);
                t.ControllerStart(this, freeIndex, startPause);  // создаем мишень на свободной позиции
                t.transform.SetParent(TargetsConteiner);
                t.gameObject.SetActive(true);
                // Each following target in the wave appears 0.1 to 0.2 seconds after the previous
                // one.
                startPause += UnityEngine.Random.Range(0.1f, 0.2f);
            }
        }

        public void FreePlace (int placeIndex) // освобождение позиции
        {
            isFreePosition[placeIndex] = true;
        } 

        // получить случайный индекс из списка
        private int getFreeIndex(List<int> indexes)
        {
            if (indexes.Count <= 0)
                return -1;
            // The upper bound is exclusive, so any of the remaining entries can be picked.
            int ind = UnityEngine.Random.Range(0, indexes.Count);
            int freeIndex = indexes[ind];
            indexes.RemoveAt(ind);
            return freeIndex;
        }
    }
}
