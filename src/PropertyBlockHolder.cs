/*
 * Applies a texture and tint colour to the Renderers in its object's hierarchy through
 * MaterialPropertyBlocks. On Awake and on editor validation it gathers renderers from its own node
 * downward. It stops at any descendant that has its own PropertyBlockHolder and records that
 * holder as a child instead. Setting TintColor writes to this holder's renderers and then forwards
 * the colour to each child holder, which repeats this down its own subtree. Setting MainTex
 * updates only this holder's own renderers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class PropertyBlockHolder : MonoBehaviour
{
	[SerializeField]
	private Texture _MainTex;
	[SerializeField]
	private Color _TintColor = Color.gray;

	protected List<Renderer> Renderers = new List<Renderer>();

	private List<PropertyBlockHolder> ChildHolders = new List<PropertyBlockHolder>();


	/// <summary>
	/// The property ids are looked up once for the type and reused by every block write.
	/// </summary>
	private static readonly int TintColorId;
	private static readonly int MainTexId;

	static PropertyBlockHolder()
	{
		TintColorId = Shader.PropertyToID("_TintColor");
		MainTexId = Shader.PropertyToID("_MainTex");
	}


	public Color TintColor
	{
		set
		{
			_TintColor = value;
			OverridePropertyToAllRenderers();

			foreach (PropertyBlockHolder holder in ChildHolders)
				holder.TintColor = value;
		}
		get
		{
			return _TintColor;
		}
	}
	public Texture MainTex
	{
		set
		{
			_MainTex = value;
			OverridePropertyToAllRenderers();
		}
		get
		{
			return _MainTex;
		}
	}

	public void AddChild(PropertyBlockHolder item)
	{
		if (item != null)
			ChildHolders.Add(item);
	}
	public void RemoveChild(PropertyBlockHolder item)
	{
		ChildHolders.Remove(item);
	}

	protected IEnumerable<PropertyBlockHolder> GetAllChildHolders()
	{
		return ChildHolders;
	}

	private void OnValidate()
	{
		UpdateRenderers();
		OverridePropertyToAllRenderers();
	}
	protected void Awake()
	{
		OnValidate();
	}

	protected virtual void UpdateRenderers()
	{
		Renderers.Clear();
		// Children added through AddChild are discarded here, because the child list is rebuilt
		// from the hierarchy.
		ChildHolders.Clear();

		UpdateRenderers(transform);

		Renderers.RemoveAll(r => r == null);
	}
	private void UpdateRenderers(Transform node)
	{
		// The root node is never treated as a child holder, so the walk always collects its
		// renderers. Nodes without a Renderer add null, which UpdateRenderers removes afterward.
		PropertyBlockHolder holder = node == transform ? null: node.GetComponent<PropertyBlockHolder>();

		if (holder)
		{
			ChildHolders.Add(holder);
		}
		else
		{
			Renderers.Add(node.GetComponent<Renderer>());

			// Children are visited in reverse order, which affects only the order of the lists.
			for (int i = node.childCount - 1; i >= 0; i--)
				UpdateRenderers(node.GetChild(i));
		}
	}
	private void OverridePropertyToAllRenderers()
	{
		MaterialPropertyBlock MPB = new MaterialPropertyBlock();

		foreach (Renderer rendr in Renderers)
		{
			// The current block is read first so that other properties already on the renderer are
			// kept; the texture is written only when one is assigned.
			rendr.GetPropertyBlock(MPB);
			if (_MainTex != null)
				MPB.SetTexture(MainTexId, _MainTex);
			MPB.SetColor(TintColorId, _TintColor);
			rendr.SetPropertyBlock(MPB);
		}
	}
}
