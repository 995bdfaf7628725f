/*
 * Moves a character along waypoint paths from CWaypoints, one point at a time, inside a coroutine.
 * Public calls such as MoveTo, MoveMaxTo, FollowTo and RandomMove replace the shared road list and
 * restart Move. Move asks GetNextTarget for each target, which comes from road order, a random
 * safe neighbour, or re-planning toward another People. MoveDirectlyTo interpolates each segment,
 * scans the rest of the road for dangerous points, and holds still while paused or force-stopped.
 * Subclasses react through virtual hooks such as Arrived, ProblemOnRoad and SetRoadProperty. Start
 * sets the home, last and next points that later path requests start from.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

using Interactable;

namespace game
{
	public class People : MonoBehaviour
	{
		/// <summary>
		/// The current path. currentRoadIndex is the entry being walked to, and -1 before the first
		/// target. During a random walk the road holds one entry, the current point.
		/// </summary>
		private List<Point> road = new List<Point>();
		private int currentRoadIndex = -1;

		/// <summary>
		/// Set in Move when leaving a property point toward another property point. While it is
		/// true, StartMoving does not skip road[0].
		/// </summary>
		private bool isActiveProperty;
		/// <summary>
		/// World units per second, because Move divides distance by it and MoveDirectlyTo counts
		/// down in seconds.
		/// </summary>
		public virtual float speed { get; protected set; } = 0.03f;
		public virtual Point lastRoadPoint { get; protected set; }
		public Point nextRoadPoint { get; protected set; }
		public bool isMoving { get; private set; }
		public bool isForceStop { get; private set; }
		public bool isArrived { get; private set; }
		public Point homePoint { get; set; }
		protected People peopleTarget;
		[System.NonSerialized]
		protected bool isFly;
		private bool isRandomMove;

		/// <summary>
		/// The dangerous object found ahead. It is kept so that ProblemOnRoad fires once per
		/// object, and so ProblemIsSolved fires when that object's place turns safe.
		/// </summary>
		private InteractableObject currentProblemObject;
		private Coroutine lastMove;
		/// <summary>
		/// Time left over from the previous segment's last frame, spent at the start of the next
		/// segment so frame boundaries do not slow the walk.
		/// </summary>
		private float startShift;
		/// <summary>
		/// A subclass may assign this before Start so that a child rotates instead of the root.
		/// </summary>
		protected Transform rotationTransform;
		private Quaternion startRotation;
		private Coroutine curentRotation;

		private readonly List<Renderer> AllRenderer = new List<Renderer>();

		/// <summary>
		/// Added only to the road's last point. MoveTo with an offset sets it after its inner
		/// MoveTo, because that call and StartMoving both reset it to zero.
		/// </summary>
		private Vector3 finalPointOffset = Vector3.zero;

		protected void Start()
		{
			if (rotationTransform == null) 
				rotationTransform = this.transform;

			startRotation = rotationTransform.rotation;
			
			isMoving = false;
			isForceStop = false;
			isArrived = true;

			// Home is the waypoint nearest the spawn position. Last and next both start there, so
			// the first MoveTo plans from home.
			homePoint = CWaypoints.Instance.GetNearPoint(this.transform.position);
			SetCurrentPosition(this.transform.position);
			lastRoadPoint = homePoint;
			nextRoadPoint = homePoint;
		}

		protected void Awake()
		{
			// Requires a child named image. AllRenderer[0] is the renderer that IsVisible reads.
			Transform image = this.transform.Find("image");
			AllRenderer.AddRange(image.GetComponentsInChildren<Renderer>());

			Renderer imageRenderer = image.GetComponent<Renderer>();
			if (imageRenderer)
			{
				AllRenderer.Add(imageRenderer);
			}
		}

		protected virtual void Update()
		{
		}

		public void SetCurrentPosition(Vector3 _position)
		{
			// Depth comes from height: z is replaced by y times PlaneAngle, so y 2 with PlaneAngle
			// 0.5 gives z 1.
			_position.z = _position.y * CommonIncludes.PlaneAngle;
			transform.position = _position;
		}

		public void SetCurrentPosition(Point point)
		{
			Vector3 _position = point.position;
			// Unlike the Vector3 overload, this keeps the point's own z and adds the
			// height-derived depth to it.
			_position.z += _position.y * CommonIncludes.PlaneAngle;
			transform.position = _position;
		}

		private void StartCoroutineMove()
		{
			// Stopping the old coroutine first means only one Move drives the transform at a time.
			StopCoroutineMove();
			lastMove = StartCoroutine(Move());
		}

		private void StopCoroutineMove()
		{
			if (lastMove != null)
				StopCoroutine(lastMove);
		}

		IEnumerator Move()
		{
			// StartMoving runs inside StartCoroutine before this returns. The single-frame wait
			// lets callers set peopleTarget, isRandomMove or finalPointOffset after StartMoving
			// has cleared them, and before the first target is read.
			StartMoving();

			yield return null;

			while (true)
			{
				Vector3 targetPosition = GetNextTarget();
				// GetNextTarget sets isArrived once the road is used up, which ends the coroutine.
				if (isArrived)
				{
					yield break;
				}

				NextDirection(targetPosition);

				// When moving from a property point to a different point that also has a property,
				// the subclass hook receives the property of the point being left.
				if (lastRoadPoint != null && lastRoadPoint.property.Length > 0 && lastRoadPoint != nextRoadPoint)
				{
					isActiveProperty = nextRoadPoint.property.Length > 0;
					if (isActiveProperty)
					{
						SetRoadProperty(lastRoadPoint.property);
					}
				}

				Vector3 vAxisRoad = targetPosition - transform.position;
				// Distance includes the height-derived depth. For example, dy 1 with PlaneAngle
				// 0.5 gives √1.25 ≈ 1.12, so at speed 0.03 the segment takes about 37 seconds.
				vAxisRoad.z = vAxisRoad.y * CommonIncludes.PlaneAngle;
				float distance = vAxisRoad.magnitude;

				// Zero-length segments are passed over without waiting a frame.
				if (distance > float.Epsilon)
				{
					float moveTime = distance / speed;
					yield return MoveDirectlyTo(targetPosition, moveTime);
				}
			}
		}

		/// <summary>
		/// moveTime counts down, so Lerp(target, start, remaining/total) slides from the start
		/// position to the target.
		/// </summary>
		IEnumerator MoveDirectlyTo(Vector3 targetPos, float moveTime)
		{ 
			Vector3 startPos = transform.position;
			float allTime = moveTime;
			// A segment no longer than the carried-over time is jumped in one step. For example,
			// shift 0.02 and moveTime 0.015 leave 0.005 for the next segment.
			if (moveTime <= startShift)
			{
				startShift -= moveTime;
				transform.position = targetPos;
				yield break;
			}

			// Otherwise the leftover time is spent at once, placing the walker part way along the
			// segment.
			moveTime -= startShift;
			transform.position = Vector3.Lerp(targetPos, startPos, moveTime / allTime);
			yield return null;
			while (moveTime > Time.deltaTime)
			{
				if(!isFly)
					SearchColliders();

				moveTime -= Time.deltaTime;
				transform.position = Vector3.Lerp(targetPos, startPos, moveTime / allTime);

				// The walker waits here while paused or force-stopped, and the countdown resumes
				// only after this loop exits. A problem object whose place is no longer dangerous
				// triggers ProblemIsSolved, which can unpause.
				do
				{ 
					if (currentProblemObject && !currentProblemObject.PlacePos.IsDangerous)
					{
						ProblemIsSolved();
					}
					yield return null;
				} while(isForceStop || !isMoving);
			}
			transform.position = targetPos;

			// The last frame overshot the segment by deltaTime minus the remaining time, and that
			// overshoot becomes the next segment's head start. For example, remaining 0.01 with
			// deltaTime 0.016 carries 0.006.
			startShift = Time.deltaTime - moveTime;
		}

		private void StartMoving()
		{
			currentRoadIndex = -1;
			isMoving = true;
			isArrived = false;
			peopleTarget = null;
			isRandomMove = false;
			finalPointOffset = Vector3.zero;
			startShift = 0;

			// If the walker is already at road[0], the index skips past road[0] so the walker does
			// not step back to it, and the last point becomes road[1]. This applies when last is
			// road[0] heading to road[1], or when last equals next.
			if (!isActiveProperty && road.Count > 1)
			{
				if ((lastRoadPoint == road[0] && nextRoadPoint == road[1]) || lastRoadPoint == nextRoadPoint)
				{
					currentRoadIndex++;
					lastRoadPoint = road[1];
				}
			}
		}

		protected virtual void SwapDirection()
		{

		}

		private Vector3 GetNextTarget()
		{
			Vector3 target;
			
			// Following takes precedence over a random walk, and a random walk takes precedence
			// over the plain road.
			if (peopleTarget != null)
			{
				target = NextTargetFollow();
			}
			else if (isRandomMove)
			{
				target = NextTargetRandom();
			}
			else
			{
				target = NextTargetRoad();
			}

			target.z += target.y * CommonIncludes.PlaneAngle;

			// A target equal to the current position is skipped by asking again, until a different
			// target or arrival comes up.
			if(!isArrived && target == transform.position)
				return GetNextTarget();

			return target;
		}

		protected virtual void SetRoadProperty(string property)
		{
		}

		private Vector3 NextTargetRoad()
		{
			currentRoadIndex++;

			// Past the end, the walk finishes, the Arrived hook runs, and the current position is
			// returned so Move stops.
			if (currentRoadIndex >= road.Count)
			{
				isMoving = false;
				isArrived = true;
				
				currentProblemObject = null;
				peopleTarget = null;
				Arrived();

				if (IsInHome())
				{
					lastRoadPoint = homePoint;
				}

				return transform.position;
			}

			// At index 0 there is no earlier road entry, so the previous next point becomes the
			// last point. Index 1 takes the same branch.
			lastRoadPoint = (currentRoadIndex > 1) ? road[currentRoadIndex-1] : nextRoadPoint;
			nextRoadPoint = road[currentRoadIndex];

			if (currentRoadIndex < road.Count - 1)
				return road[currentRoadIndex].position;
			else
				return road[currentRoadIndex].position + finalPointOffset;
		}

		private Vector3 NextTargetRandom()
		{
			// road[0] holds the random walk's current point and is replaced by the chosen
			// neighbour at each step.
			var oldPoint = road[0];
			if (road[0] != null)
			{
				lastRoadPoint = road[0];
			}

			List<Point> curNeighbours = new List<Point>();
			for (int i = 0; i < oldPoint.neighbours.Count; i++)
			{
				if (!oldPoint.neighbours[i].IsDangerous)
				{
					curNeighbours.Add(oldPoint.neighbours[i]);
				}
			}
			// Random.Range with int bounds excludes the max; with no safe neighbour the walk ends
			// at the current point, as a road does past its end.
			if (curNeighbours.Count == 0)
			{
				isRandomMove = false;
				return NextTargetRoad();
			}
			Point newPoint = curNeighbours[Random.Range(0, curNeighbours.Count)];

			road[0] = newPoint;
			nextRoadPoint = newPoint;

			return newPoint.position;
		}

		public void MoveFromTo(Point from, Point to)
		{ 
			// An empty path starts no new walk.
			road = CWaypoints.Instance.GetPath(from, to);
			if(road.Count > 0)
				StartCoroutineMove();
		}

		/// <summary>
		/// Move to point
		/// </summary>
		/// <param name="offset">(right, forward)</param>
		public void MoveTo(Point to, Vector2 offset, Vector3 targetPosition)
		{
			// Forward points from the final waypoint toward targetPosition, with z dropped. Right
			// is forward turned 90° counterclockwise, so offset (1, 0) with forward (0, 1) gives a
			// shift of (-1, 0).
			MoveTo(to);
			if (road.Count == 0)
				return;

			Vector2 forward = targetPosition - road[road.Count - 1].position;
			forward.Normalize();
			Vector2 right = new Vector2(-forward.y, forward.x);
			finalPointOffset = offset.x*right + offset.y*forward;
		}

		/// <summary>
		///	Move to point
		/// </summary>
		public void MoveTo(Point to)
		{
			road.Clear();
			// Plans from the point being walked to if it is safe, otherwise from the last point,
			// otherwise from the raw position.
			if (nextRoadPoint != null && !nextRoadPoint.IsDangerous)
			{
				road = CWaypoints.Instance.GetPath(nextRoadPoint, to);
			}
			else if (!lastRoadPoint.IsDangerous)
			{
				road = CWaypoints.Instance.GetPath(lastRoadPoint, to);
			}
			else
			{
				road = CWaypoints.Instance.GetPath(transform.position, to);
			}

			if(road.Count > 0)
			{
				int lastIndex = road.Count - 1;
				// A dangerous destination is dropped so the walk stops one point short, unless it
				// is the path's only point.
				if (lastIndex > 0 && road[lastIndex].IsDangerous)
				{
					road.RemoveAt(lastIndex);
				}

				StartCoroutineMove();
			}
			finalPointOffset = Vector3.zero;
		}

		/// <summary>
		/// Move to max reach point of this way
		/// </summary>
		public void MoveMaxTo(Point to)
		{
			road = CWaypoints.Instance.GetPath(lastRoadPoint, to);
			// The path is cut at the first dangerous point so the walker stops just before it. For
			// example, index 3 on a 6-point road keeps points 0 to 2. A result of 0 or below
			// leaves the path whole.
			int problemPointIndex = CWaypoints.Instance.GetRoadDangerousPointIndex(road);
			if (problemPointIndex > 0)
			{
				road.RemoveRange(problemPointIndex, road.Count - problemPointIndex);
			}

			if (road.Count == 0)
			{
				Arrived();
				return;
			}

			StartCoroutineMove();
		}

		public virtual void NextDirection(Vector3 p_next_position, bool rotate = false)
		{
			// Only x and y are used. A near-zero step keeps the current facing.
			Vector2 vec_cur_to_position = p_next_position - transform.position;

			if (vec_cur_to_position.sqrMagnitude <= float.Epsilon)
				return;

			// The facing for this direction is applied on top of the rotation captured in Start.
			Quaternion aimed_rot = startRotation * CommonIncludes.DirectionByVector2(vec_cur_to_position);

			// A new turn replaces any unfinished one.
			if (curentRotation != null)
			{
				StopCoroutine(curentRotation);
			}

			if (rotate)
			{
				rotationTransform.rotation = aimed_rot;
			}
			else
			{
				curentRotation = StartCoroutine(smoothlyRotation(rotationTransform.rotation, aimed_rot));
			}
		}

		IEnumerator smoothlyRotation(Quaternion from_rot, Quaternion to_rot)
		{
			float elapsed_time = 0;
			// Turn time shrinks as speed grows: 0.72 / 0.03 = 24 seconds.
			float rot_time = (0.72f / speed);
			while (elapsed_time < rot_time)
			{
				elapsed_time += Time.deltaTime;
				rotationTransform.rotation = Quaternion.Lerp(from_rot, to_rot, elapsed_time / rot_time);
				yield return null;
			}

			rotationTransform.rotation = to_rot;
		}

		public void FollowTo(People _target)
		{
			var targetIndex = _target.currentRoadIndex;
			// Heads for the point the target is walking to, or the waypoint nearest the target if
			// the target has no valid road index.
			var targetPoint = (targetIndex >= 0 && targetIndex < _target.road.Count) ? 
								_target.road[targetIndex] : 
								CWaypoints.Instance.GetNearPoint(_target.transform.position);
			road = CWaypoints.Instance.GetPath(this.lastRoadPoint, targetPoint);
			StartCoroutineMove();

			// This is set after StartCoroutineMove because StartMoving clears peopleTarget, and
			// Move reads it only after its first yield.
			peopleTarget = _target;
		}

		private Vector3 NextTargetFollow()
		{
			int targetIndex = peopleTarget.currentRoadIndex;
			// Once this walker reaches the end of its own path and the target has a valid index,
			// it re-plans from its position to the target's current point. If it would land on the
			// point the target is heading to, it aims one point earlier instead. Resetting the
			// index to -1 makes NextTargetRoad start at entry 0.
			if (currentRoadIndex >= (road.Count - 1) && targetIndex >= 0 && targetIndex < peopleTarget.road.Count)
			{
				Point targetPoint;
				if (road[currentRoadIndex] == peopleTarget.road[targetIndex] && targetIndex != 0)
				{
					targetPoint = peopleTarget.road[targetIndex - 1];
				}
				else
				{
					targetPoint = peopleTarget.road[targetIndex];
				}

				road = CWaypoints.Instance.GetPath(this.transform.position, targetPoint);
				currentRoadIndex = -1;
			}
			return NextTargetRoad();
		}

		protected void RandomMove()
		{
			road.Clear();
			road.Add(lastRoadPoint);
			StartCoroutineMove();
			// This is set after StartCoroutineMove because StartMoving clears it.
			isRandomMove = true;
		}

		public virtual void SetVisible(bool b)
		{
			foreach (Renderer renderer in AllRenderer)
			{
				renderer.enabled = b;
			}

			// An optional child named fast_particle plays or stops together with visibility.
			Transform fParticle = this.transform.Find("fast_particle");
			if (fParticle)
			{
				ParticleSystem pSystem = fParticle.GetComponent<ParticleSystem>();
				if(b) pSystem.Play();
				else pSystem.Stop();
			}   
		}

		public bool IsVisible()
		{
			// Reads only the first collected renderer, so at least one renderer must exist.
			return AllRenderer[0].enabled;
		}

		public void SetEffectByName(string _name, bool active)
		{
			Transform effect = this.transform.Find(_name);
			if (!effect)
				return;

			effect.gameObject.SetActive(active);

			// On a hidden character, the effect's particle system is stopped right after
			// activation. This call expects the effect to have a ParticleSystem.
			if (!IsVisible())
			{
				effect.GetComponent<ParticleSystem>().Stop();
			}
		}

		public void PauseMove(bool b)
		{
			// Ignored once the walk has ended.
			if (isArrived)
				return;

			isMoving = !b;

			if (isMoving)
			{
				// A random walker, or one resumed before its first target, has no road index to
				// step back and turns to the point it is heading to.
				if (isRandomMove || currentRoadIndex < 0)
				{
					NextDirection(nextRoadPoint.position);
					return;
				}
				currentRoadIndex--;
				Vector3 target = NextTargetRoad();
				NextDirection(target);
			}
			else
			{
				// While paused, the character faces along negative y.
				NextDirection(transform.position - Vector3.up);
			}
		}

		public void GoHome()
		{
			if (IsInHome())
			{
				Arrived();
			}
			else
			{
				MoveTo(homePoint);
			}
		}

		public bool IsInHome()
		{
			Vector3 fromHome = transform.position - homePoint.position;
			fromHome.z = 0;
			// Only x and y count. Within about 0.32 units (0.1 squared) counts as home.
			return fromHome.sqrMagnitude < 0.1f;
		}

		protected virtual void Arrived()
		{

		}

		private void SearchColliders()
		{
			if (road.Count == 0 || currentRoadIndex < 0 || currentRoadIndex >= road.Count)
				return;

			// Scans from the current target up to the second-to-last point. The final point is not
			// checked here.
			for (int i = currentRoadIndex; i < road.Count-1; i++)
			{
				if (road[i].IsDangerous)
				{
					InteractableObject obj = CLevelController.Instance.GetObjectByPlacePos(road[i]);
					// ProblemOnRoad runs once for each new problem object.
					if (currentProblemObject != obj)
					{
						currentProblemObject = obj;
						ProblemOnRoad(obj);
					}
					return;
				}
			}

			// With no dangerous point ahead, the stored problem is cleared, so a later one is
			// reported again.
			currentProblemObject = null;
		}

		protected virtual void ProblemOnRoad(InteractableObject problem)
		{
			print("PEOPLE IN PROBLEM ZONE!!!!!!");
		}
		
		protected virtual void ProblemIsSolved()
		{
			print("PROBLEM IS SOLVED!!!!!!");
			currentProblemObject = null;

			// Resumes a walk that is currently paused.
			if (!isMoving)
			{
				PauseMove(false);
			}
		}

		public void ForceStop(bool isStop)
		{
			// While set, MoveDirectlyTo holds still each frame, regardless of the paused state.
			this.isForceStop = isStop;
		}
	}
}
