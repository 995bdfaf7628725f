/*
 * Declares shared data for interactable objects: a rail-object state enum, a resource enum with
 * power-of-two values, and serializable structs for interaction events, required workers, and
 * stage income and price. It also declares a one-method start hook interface. The structs carry no
 * logic. Their fields show up in the Unity inspector, except Worker, which NonSerialized leaves
 * out of serialized data.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

namespace Interactable
{ 
    public enum E_RAIL_OBJECT_STATE
    {
        FREE             = 0,  //  свободный рельс
        STATION          = 1,  //  станция
        BLOCK            = 2,  //  блокировка рельса
        SPEED_DOWN       = 3,  //  замедление
        STATION_SHORT    = 4,  //  короткая станция
        STOP             = 5,  //  стояние
        STATION_WATER    = 6,  //  станция для воды
        INVISIBLE        = BLOCK,  //  hidden branch of a switch: no train routes through it
            
    };

    internal interface IObjectComponent
    {
        void OnStartObject();
    }

    [Serializable]
    public struct Interaction
    {
        public UnityEvent StartWorkingInteraction;
        public UnityEventFloat StartInteraction;
        public UnityEvent EndInteraction;
    }

    [Serializable]
    public struct RequiredWorker
    {
        public game.E_PEOPLE_TYPE workerType;
        public string   Animation;
        /// <summary>
        /// Not serialized, so this field is set only at run time.
        /// </summary>
        [NonSerialized] public game.IUniversalWorker Worker;
    }


    /// <summary>
    /// Each value is a distinct power of two, so values can be combined with bitwise OR. Load,
    /// UnLoad and Count sit in much higher bits than the resources.
    /// </summary>
    public enum ResourseType
    {
        Empty   = 0,
        Food    = 1,
        Wood    = 2, 
        Iron    = 4,
        Money   = 8,
        People  = 16,
        Cow     = 32,
        Mail    = 64,
        Vagon   = 128,
        Coal    = 256,
        Limestone = 512,
        Blub    = 1024,
        Load    = 0x80000,
        UnLoad  = 0x100000,
        Count   = 0x1000000,
        // The station count starts at Danger, so one resource station divides to 1 and is
        // stripped with the custom flags.
        Takeable     = 0x200000,
        Interactable = 0x1000000,
        Danger       = 0x1000000,
    }

    [Serializable]
    public struct StageIncom
    {
        public game.ResourceList Resources;
    }

    [Serializable]
    public struct StagePrice
    {
        public Sprite SpecialRequirementsSprite;
        public game.ResourceList Resources;
    }
}
