/*
 * Fades its sprite toward alpha 0.2 while the mouse is over its 2D collider and back toward 1
 * otherwise, changing by 2 per second.
 */
using UnityEngine;

public class Sequoia : MonoBehaviour 
{
	Collider2D hitbox;
	SpriteRenderer render;
	Color color = Color.white;
	// Use this for initialization
	void Start () 
	{
		hitbox=GetComponent<Collider2D>();
		hitbox.enabled=false;
		render=GetComponent<SpriteRenderer>();
	}
	
	// Update is called once per frame
	void Update () 
	{
		Vector2 pos=Camera.main.ScreenToWorldPoint(Input.mousePosition);
		
		// The collider stays disabled everywhere except this point test.
		hitbox.enabled=true;
		color.a+=Time.deltaTime*2*(hitbox.OverlapPoint(pos)?-1:1);
		hitbox.enabled=false;
		
		
		color.a=Mathf.Min(Mathf.Max(color.a,0.2f),1 );
		
		render.color=color;
	}
}
