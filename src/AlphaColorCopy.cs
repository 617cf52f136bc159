using UnityEngine;

public class AlphaColorCopy : MonoBehaviour 
{
	public SpriteRenderer ObjectToMimicAlpha;
	
	private Color _MyDefaultColor;

	// Use this for initialization
	void Start () 
	{
		_MyDefaultColor = gameObject.GetComponent<TextMesh>().color;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Keeps the text's own starting RGB and follows only the sprite's alpha, every frame.
		GetComponent<TextMesh>().color = new Color(_MyDefaultColor.r, _MyDefaultColor.g, _MyDefaultColor.b, ObjectToMimicAlpha.color.a);
	}
}
