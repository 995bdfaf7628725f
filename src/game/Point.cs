/*
 * A waypoint node: world position, neighbour list, the interactable objects standing on it, and
 * the scratch fields weight and search_parent that the path searches in CWaypoints write. Danger
 * sums the objects' DangerWeight, and IsDangerous is true when any object has a positive one. Each
 * point owns a step marker that starts hidden at its position and is revealed by ShowStep.
 */
using System.Collections.Generic;
using System.Linq;
using Interactable;
using UnityEngine;

namespace game
{
public class Point
{
	public List<Interactable.InteractableObject> objects { get; private set; }
	public List<Point> neighbours;
	public Vector3 position;
	public int point_number;
	public int weight;
	public Point search_parent;
	public string property;
	private readonly GameObject step;

	public bool IsDangerous {
		get { return objects.Find(uObj => uObj.DangerWeight > 0) != null; }
	}

	public int Danger {
		get { return objects.Sum(obj => obj.DangerWeight); }
	}

	public Point( Vector3 pos, int number, string prop, GameObject _step )
	{
		position = pos;
		point_number = number;
		weight = 0;
		search_parent = null;
		neighbours = new List<Point>();
		property = prop;
		objects = new List <Interactable.InteractableObject>();

		step = _step;
		step.transform.position = pos;
		step.SetActive(false);
	}


	public bool IsLeafNode(  )
	{
		return ( neighbours.Count <= 1 );
	}

        public override string ToString()
        {
                return point_number.ToString () + " w: " + weight.ToString();
        }

	/// <summary>
	/// Returns this point so calls can be chained.
	/// </summary>
	public Point AddObject(Interactable.InteractableObject obj)
	{
		objects.Add(obj);
		return this;
	}

	public Point RemoveObject(Interactable.InteractableObject obj)
	{
		objects.Remove(obj);
		return this;
	}

	public void ShowStep(Vector2 to, int i)
	{
		step.SetActive(false);

		step.SetActive(true);
		
		// Even indices flip the sprite, so consecutive steps alternate.
		step.GetComponentInChildren<SpriteRenderer>().flipX = (i % 2 == 0);
		step.transform.LookAt(to, new Vector3(0,0,-1));
	}

	/// <summary>
	/// Requires exact equality, whereas CWaypoints tests the property with Contains when it builds
	/// the ladders.
	/// </summary>
	public bool IsLadderUpPoint()
	{
		return property == "isLadderUp";
	}
}
}
