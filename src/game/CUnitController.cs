/*
 * Keeps the list of workers of every people type for a level, spawns them at the home building and
 * hands queued work targets to them each frame. Requests enter through AddWorkerTarget and wait in
 * workerTargets until Update finds a free worker of the first or second requested type, preferring
 * the one with the shortest safe road as measured by CWaypoints. Workers leaving home are spaced
 * at least 0.1 s apart. LevelStart must run after Awake and after the waypoint graph exists,
 * because it sets the home point that spawned workers stand on. Counts of active and total adults
 * are written to the on-screen text every frame.
 */
using System;
using System.Collections.Generic;
using Interactable;
using System.Linq;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace game
{
/// <summary>
/// A pending job: the target, the preferred worker type, a fallback type and whether taking the job
/// marks the worker inactive.
/// </summary>
struct WorkerTarget
{
    public WorkerController target;
    public E_PEOPLE_TYPE firstWorkerType;
    public E_PEOPLE_TYPE secondWorkerType;
    /// <summary>
    /// Copied into the chosen worker's IsInactive, so a worker on hard work drops out of the active
    /// counts.
    /// </summary>
    public bool isHardWork;

    public WorkerTarget(WorkerController _target, E_PEOPLE_TYPE _firstWorkerType, E_PEOPLE_TYPE _secondWorkerType, bool _isHardWork = false)
    {
        target = _target;
        firstWorkerType = _firstWorkerType;
        secondWorkerType = _secondWorkerType;
        isHardWork = _isHardWork;
    }

    public void SetSecondWorkerType(E_PEOPLE_TYPE _secondWorkerType)
    {
        secondWorkerType = _secondWorkerType;
    }
}

public class CUnitController : MonoBehaviour
{
    private readonly List<CWorker> workers = new List<CWorker>(20);
    [SerializeField] private int initialWorkersNumber = 1;

    [SerializeField] private CWorker WorkerPrefrab;
    public float default_speed = 0.04f;
    public float slow_speed = 0.02f;
    public float debug_default_speed = 0.08f;
    public Point place_pos;
    public UnityEvent OnWorkerCountChange = new UnityEvent();
    /// <summary>
    /// Minimum gap in seconds between two workers leaving home, enforced through
    /// nextWorkerCanLeaveHomeAt.
    /// </summary>
    private const float workersTimeSpace = 0.1f;
    [SerializeField] private bool IsSadEnd;
    /// <summary>
    /// Set to the initial worker count in LevelStart and raised by one for each worker spawned
    /// through AddWorker().
    /// </summary>
    int UpgradeIndex = 0;
    private List<WorkerTarget> workerTargets;

    int upgrade_stage = 0;
    private Button upgrade_button;

    public AudioClip add_worker_sound;
    AudioSource audio;
    private Text WorkerText;
    public AudioClip putRes;
    public static CUnitController Instance { get; private set; }

    public Vector3 DoorPosition { get; private set; }

    /// <summary>
    /// Set on enable rather than in Awake, so a component that is re-enabled becomes the current
    /// instance again.
    /// </summary>
    void OnEnable()
    {
        Instance = this;
    }

	public void AddRes(ResourceList add) {
	}

    void Awake()
    {
        workerTargets = new List<WorkerTarget>(10);
        audio = gameObject.AddComponent<AudioSource>();
        audio.loop = false;
        audio.clip = add_worker_sound;
        // The cooldown starts at the current time, and GetFreeHero needs a strictly later time, so
        // no worker leaves home in this same frame.
        nextWorkerCanLeaveHomeAt = Time.time;
        
        // The scene must contain an object named WorkerCountText; if it is missing, Find returns
        // null and this line throws.
        WorkerText = GameObject.Find("WorkerCountText").GetComponent<Text>();
    }

    public void LevelStart()
    {
        // Floats the worker counter 1.1 units above the home building.
        WorkerText.transform.parent.position = transform.position + Vector3.up * 1.1f;


        // The home point is the waypoint nearest the building itself, while place_pos uses the
        // child named waypoint when there is one.
        homePoint = CWaypoints.Instance.GetNearPoint(transform.position);
        var pointPosition = transform.position;

        var waypoint = transform.Find("waypoint");
        if (waypoint) pointPosition = waypoint.position;

        DoorPosition = pointPosition;
        

        place_pos = CWaypoints.Instance.GetNearPoint(pointPosition);
        UpgradeIndex = initialWorkersNumber;
        
        // Runs after homePoint is set, because every spawned worker is placed on it.
        InstantiateWorkers();

        // Without a profile the speed rises from the default 0.04 to 0.08. The loop below
        // reapplies the speed because the workers were created with the earlier value.
        if (!ProfileManager.IsExist())
        {
            default_speed = debug_default_speed;
        }

        foreach (var worker in workers)
        {
            worker.SetRunSpeed(default_speed);
        }
        
    }
    /// <summary>
    /// Spawns one worker at the building, visible-waiting and active, on the home point. It does
    /// not fire OnWorkerCountChange; its callers do.
    /// </summary>
    private void InstantiateWorker()
    {
        var worker = Instantiate(WorkerPrefrab, transform.position, WorkerPrefrab.transform.rotation);
        worker.SetRunSpeed(default_speed);
        worker.StarActive = false;
        worker.IsInactive = false;
        worker.invisible_wait_state = true;

        workers.Add(worker);

        worker.SetCurrentPosition(homePoint);
    }

    private void InstantiateWorkers()
    {

        for (var i = 0; i < initialWorkersNumber; i++)
        {
            InstantiateWorker();
        }

        OnWorkerCountChange.Invoke();
    }

    /// <summary>
    /// Plays the add sound, spawns one worker and notifies listeners of the new count.
    /// </summary>
    public void AddWorker()
    {

        SoundManager.StartSound(this, audio, add_worker_sound);

        InstantiateWorker();
        UpgradeIndex++;

        OnWorkerCountChange.Invoke();
    }

    public IList<CWorker> GetWorkers()
    {
        // The wrapper blocks callers from changing the list but still shows later additions and
        // removals.
        return workers.AsReadOnly();
    }




    /// <summary>
    /// A positive delta turns on the fast particle and a zero or negative one turns it off. The
    /// delta is added to each worker's current speed.
    /// </summary>
    public void SpeedUp(float delta_speed)
    {
        foreach (var w in workers)
        {
            w.SetEffectByName("fast_particle", delta_speed > 0);
            w.ChangeRunSpeed(delta_speed);
        }
    }

    /// <summary>
    /// Adds a share of default_speed to each worker without touching the particle: 50 percent of
    /// 0.04 adds 0.02.
    /// </summary>
    public void SpeedUpByPercent(int percent)
    {
        var deltaSpeed = default_speed * (percent / 100f);
        workers.ForEach(w => {
            w.ChangeRunSpeed(deltaSpeed);
        });
    }

    void Update()
    {
        
        if (workerTargets == null) return;
        // After a dispatched entry is removed, i is stepped back so the entry that moved into slot
        // i is not skipped.
        for (int i = 0; i < workerTargets.Count; i++)
        {
            var targetPoint = workerTargets[i].target.PlacePos;
            CWorker freeWorker = GetFreeHero(workerTargets[i].firstWorkerType, targetPoint);
            if (freeWorker == null)
            {
                // The fallback type is tried only when no worker of the first type is free.
                freeWorker = GetFreeHero(workerTargets[i].secondWorkerType, targetPoint);
            }
            if (freeWorker != null)
            {
                // Sending out a worker that is still at home blocks other home workers for
                // workersTimeSpace seconds.
                if (freeWorker.IsInHome()) nextWorkerCanLeaveHomeAt = Time.time + workersTimeSpace;

                freeWorker.AddTarget(workerTargets[i].target, true);
                freeWorker.IsInactive = workerTargets[i].isHardWork;
                workerTargets.RemoveAt(i);
                i--;

                // The count only changes when the worker became inactive, so listeners are
                // notified only then.
                if (freeWorker.IsInactive)
                    OnWorkerCountChange.Invoke();
            }
        }

        Vector2 adultCounts = new Vector2();
        // x counts adults that are not inactive and y counts all adults: three adults with one on
        // hard work show "2/3".
        adultCounts = workers.Aggregate(adultCounts, (currRes, w) => currRes + new Vector2(w.hero_type == E_PEOPLE_TYPE.E_ADULT && !w.IsInactive ? 1 : 0, w.hero_type == E_PEOPLE_TYPE.E_ADULT ? 1 : 0));
        WorkerText.text = string.Format("{0:0}/{1:0}", adultCounts.x, adultCounts.y);		
    }

    /// <summary>
    /// Picks a free worker matching the type that is either already outside or allowed to leave
    /// home. With zero or one candidate it returns that candidate or null without a path search.
    /// Otherwise it floods hop counts outward from the target point and returns the candidate whose
    /// last road point is nearest.
    /// </summary>
    private CWorker GetFreeHero(E_PEOPLE_TYPE type, Point targetPoint)
    {
        var freeWorkers = workers.FindAll(worker =>
        {
            return CommonIncludes.IsPeopleTypesEqual(type, worker.hero_type);
        });
        freeWorkers = freeWorkers.FindAll(worker =>
        {
            return worker.IsFreeState() && (!worker.IsInHome() || nextWorkerCanLeaveHomeAt < Time.time);
        });

        if (freeWorkers.Count < 2)
        {
            return freeWorkers.ElementAtOrDefault(0);
        }

        // Weights count hops from the target, and links are added both ways, so they equal each
        // worker's distance to it. Points beyond a dangerous point stay unreached.
        CWaypoints.Instance.MarkAllReachablePointFrom(targetPoint);

        var minWeight = int.MaxValue;
        foreach (var freeWorker in freeWorkers)
        {
            var weight = freeWorker.lastRoadPoint.weight;
            if (weight >= 0 && weight < minWeight)
            {
                minWeight = weight;
            }
        }
        // Drops workers whose last road point got -1, meaning it could not be reached from the
        // target.
        freeWorkers.RemoveAll(w => w.lastRoadPoint.weight < 0);

        if (freeWorkers.Count < 2)
        {
            return freeWorkers.ElementAtOrDefault(0);
        }
        
        // A strict less-than keeps the earlier worker on ties: weights 4, 2, 2 return the second
        // worker.
        return freeWorkers.Aggregate((curMin, x) => curMin == null || x.lastRoadPoint.weight < curMin.lastRoadPoint.weight ? x : curMin);
    }

    /// <summary>
    /// The second type defaults to E_TIME. The award progresses each time an addition brings the
    /// queue to exactly five entries.
    /// </summary>
    public void AddWorkerTarget(WorkerController _target, E_PEOPLE_TYPE type, bool isHardWork = false, E_PEOPLE_TYPE secondType = E_PEOPLE_TYPE.E_TIME)
    {
        workerTargets.Add(new WorkerTarget(_target, type, secondType, isHardWork));
        if(CInGameAwards.Instance && workerTargets.Count == 5)
            CInGameAwards.Instance.AddProgress("ach_wreath", 1);
    }

    /// <summary>
    /// Adds award progress on every call, drops every queued entry for the target and makes every
    /// worker release it.
    /// </summary>
    public void RemoveWorkerTarget(WorkerController _target)
    {
        if(CInGameAwards.Instance)
            CInGameAwards.Instance.AddProgress("ach_heand", 1);
        workerTargets.RemoveAll(el => el.target == _target);

        workers.ForEach(worker => worker.RemoveTarget(_target));
    }

    private Point homePoint;
    private float nextWorkerCanLeaveHomeAt;

    /// <summary>
    /// Clears all pending jobs so Update dispatches nothing more, then reports the inspector's
    /// sad-ending flag.
    /// </summary>
    public bool EndLevelDance()
    {
        workerTargets.Clear();
        return IsSadEnd;
    }
    /// <summary>
    /// Takes in an existing worker: gives it this building's home point, frees and shows it, then
    /// registers it through AddHero.
    /// </summary>
    public void AddWorker(CWorker worker)
    {
        worker.homePoint = homePoint;
        worker.IsInactive = false;
        worker.invisible_wait_state = true;
        worker.FreeMe();
        worker.SetVisible(true);

        AddHero(worker);
    }

    public CWorker GetWorkerByType(E_PEOPLE_TYPE type)
    {
        return workers.Find( worker => {
            return CommonIncludes.IsPeopleTypesEqual(type, worker.hero_type);  
        });
    }

    /// <summary>
    /// E_TIME and E_CLICK need no walker and always pass. Otherwise it uses the first worker of a
    /// matching type and checks the road from that worker's home point for danger. With isAlarm
    /// set, a missing hero or a found danger is also shown to the player.
    /// </summary>
    public bool HeroCanCame(E_PEOPLE_TYPE type, Point to, bool isAlarm = false)
    {
        if (type == E_PEOPLE_TYPE.E_TIME || type == E_PEOPLE_TYPE.E_CLICK)
        {
            return true;
        }

        var hero = GetWorkerByType(type);
        if (hero == null)
        {
            if (isAlarm)
                CLevelController.Instance.AlarmBuildingContainsHero(type);

            return false;
        }

        var danger = CWaypoints.Instance.GetRoadDangerousPoint(hero.homePoint, to, isAlarm);
        if (danger != null & isAlarm)
        {
            CLevelController.Instance.ShowDanger(danger);
        }

        return danger == null;
    }

    public bool HeroesCanCame(List<E_PEOPLE_TYPE> types, Point to, bool isAlarm = false)
    {
        // Uses the first worker's home point as the start for every type, so at least one worker
        // must exist or this indexing throws. The road is checked before the heroes.
        var danger = CWaypoints.Instance.GetRoadDangerousPoint(workers[0].homePoint, to, isAlarm);
        if (danger != null & isAlarm)
        {
            CLevelController.Instance.ShowDanger(danger);
        }
        if (danger != null) return false;
        return HeroesExist(types, isAlarm);
    }

    /// <summary>
    /// Uses exact type equality, unlike the type match in GetFreeHero, and counts only workers that
    /// are not inactive.
    /// </summary>
    public int HeroesCounts(E_PEOPLE_TYPE type)
    {
        return workers.FindAll(w => { return !w.IsInactive && w.hero_type == type; }).Count();
    }

    public bool HeroesExist(List<E_PEOPLE_TYPE> types, bool isAlarm = false)
    {
        // This removes E_TIME and E_CLICK from the caller's own list.
        types.RemoveAll(type => type == E_PEOPLE_TYPE.E_TIME || type == E_PEOPLE_TYPE.E_CLICK);
        var currentHeroesInGame = workers.FindAll(w => !w.IsInactive).Select(w => w.hero_type);

        // Multiset difference: requesting A, A, B with active A and B leaves A, so the check
        // fails. Distinct raises one alarm per missing type.
        var difference = ExceptAll(types, currentHeroesInGame).Distinct().ToList();

        if (difference.Count > 0)
        {
            if (isAlarm)
                difference.ForEach(type =>
                {
                    CLevelController.Instance.AlarmBuildingContainsHero(type);
                });

            return false;
        }
        return true;
    }

    /// <summary>
    /// Each element of a removes one equal element from a copy of b, and elements with nothing left
    /// to remove are kept. Where is lazy, so the result must be enumerated only once.
    /// </summary>
    static IEnumerable<T> ExceptAll<T>(IEnumerable<T> a, IEnumerable<T> b)
    {
        var _b = b.ToList();
        return a.Where(t => !_b.Remove(t));
    }

    public void AddHero(CWorker hero)
    {
        hero.SetRunSpeed(default_speed);
        workers.Add(hero);
        OnWorkerCountChange.Invoke();
    }

    /// <summary>
    /// Takes the first worker of the exact type; if that worker is not a CHero the result is null,
    /// and no later match is tried.
    /// </summary>
    public CHero GetHero(E_PEOPLE_TYPE type)
    {
        return workers.Find(worker =>
        {
            return worker.hero_type == type;
        }) as CHero;
    }

    /// <summary>
    /// Swaps in place, keeping the order. Speed and listeners are left alone, and nothing happens
    /// if the worker is not in the list.
    /// </summary>
    public void ReplaceHero(CWorker hero, CWorker to)
    {
        int idx = workers.FindIndex(h => hero == h);
        if (idx >= 0)
        {
            workers[idx] = to;
        }
    }

    /// <summary>
    /// With onlyWorkers, only adults count, and hidden workers are always skipped.
    /// </summary>
    public List<CWorker> GetWorkersInZone(Bounds zone, bool onlyWorkers = true)
    {
        return workers.FindAll(worker => {
            if (onlyWorkers && worker.hero_type != E_PEOPLE_TYPE.E_ADULT)
                return false;
            if (!worker.IsVisible()) return false;

            return IsWorkerInZone(worker, zone);
        });
    }

    private bool IsWorkerInZone(CWorker worker, Bounds zone)
    {
        var pos = worker.transform.position;
        // The z coordinate is set to the zone centre so only x and y decide containment.
        pos.z = zone.center.z;
        return zone.Contains(pos);
    }

    /// <summary>
    /// Unlike AddHero, this does not fire OnWorkerCountChange.
    /// </summary>
    public void RemoveWorker(CWorker worker)
    {
        workers.Remove(worker);
        Destroy(worker.gameObject);
    }
}
}
