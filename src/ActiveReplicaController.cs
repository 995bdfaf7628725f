/*
 * Routes dialogue lines to one of two replica panels, switching sides whenever the incoming
 * speaker does not match the active panel's mecanim. SetFirstSide must run before SetReplica so
 * that activeReplica is set.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ActiveReplicaController : MonoBehaviour
{
	public Replica LeftReplica;
	public Replica RightReplica;

	private Replica activeReplica;

	private Replica inactiveReplica =>
		(activeReplica == LeftReplica)
			? RightReplica
			: LeftReplica;

	private void Start ()
	{
		// Start replaces any inspector values with the children named LeftReplica and
		// RightReplica.
		LeftReplica = transform.Find("LeftReplica").gameObject.GetComponent<Replica>();
		RightReplica = transform.Find("RightReplica").gameObject.GetComponent<Replica>();
	}

	public void SetFirstSide(bool left)
	{
		LeftReplica.Deactivate();
		RightReplica.Deactivate();
		// The opposite side is stored, so the first speaker that does not match it flips the
		// dialogue onto the requested side.
		activeReplica = left ? RightReplica : LeftReplica;
	}

	public void SetReplica(string text, Speaker speaker)
	{
		if (!speaker.CompareWith(activeReplica.GetActiveMecanim()))
		{
			activeReplica.Deactivate();
			activeReplica = inactiveReplica;
		}

		activeReplica.SetReplica(text, speaker);
	}
}
