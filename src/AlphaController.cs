/*
 * Makes every TextMesh and SpriteRenderer under this object fully transparent at Start. Each frame
 * after that, it sets all of their alphas to the alpha of the first SpriteRenderer found under the
 * object, so that one renderer's fade drives the whole group.
 */
using UnityEngine;
using System.Collections.Generic;

public class AlphaController : MonoBehaviour 
{	
	List<TextMesh> _ListOfTextMeshes;
	List<SpriteRenderer> _ListOfSprites;
	
	// Use this for initialization
	void Start () 
	{
		_ListOfTextMeshes = new List<TextMesh>();
		_ListOfSprites = new List<SpriteRenderer>();
		
		if(gameObject.GetComponentInChildren<TextMesh>())
		{
			foreach(TextMesh textMesh in gameObject.GetComponentsInChildren<TextMesh>())
			{
				_ListOfTextMeshes.Add(textMesh);
				
				Color tempColor = textMesh.color;
				
				textMesh.color = new Color(tempColor.r, tempColor.g, tempColor.b, 0f);
			}
		}
				
		if(gameObject.GetComponentInChildren<SpriteRenderer>())
		{
			foreach(SpriteRenderer sprite in gameObject.GetComponentsInChildren<SpriteRenderer>())
			{
				_ListOfSprites.Add(sprite);
				
				Color tempColor = sprite.color;
				sprite.color = new Color(tempColor.r, tempColor.g, tempColor.b,0f);
			}
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(_ListOfTextMeshes.Count > 0)
		{
			foreach(TextMesh text in _ListOfTextMeshes)
			{
				Color tempColor = text.color;
				
				// The alpha comes from whichever SpriteRenderer GetComponentInChildren returns
				// first. That renderer is also in the list, so unless something else raises its
				// alpha, every element stays at zero.
				text.color = new Color(tempColor.r, tempColor.g,tempColor.b, 
										gameObject.GetComponentInChildren<SpriteRenderer>().color.a);
			}
		}
		
		if(_ListOfSprites.Count > 0)
		{
			foreach(SpriteRenderer sprite in _ListOfSprites)
			{
				Color tempColor = sprite.color;
				
				sprite.color = new Color(tempColor.r, tempColor.g,tempColor.b, 
										gameObject.GetComponentInChildren<SpriteRenderer>().color.a);
			}
		}
	}
	
	public void DestroySelf()
	{
		// Destroys the whole object along with all of its children.
		Destroy(gameObject);
	}
}
