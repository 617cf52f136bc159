/*
 * Shows the postcard texture held by BackEnd on this SpriteRenderer, scaled four times and centred
 * on the object.
 */
using UnityEngine;

public class PostcardLoader : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{
		Texture2D tex = BackEnd.instance.postcardTexture;
		if (tex)
		{
			SpriteRenderer spr = GetComponent<SpriteRenderer>();
			// Uses a bottom-left pivot and the default 100 pixels per unit, so a 200x100 texture
			// is 2x1 units.
			spr.sprite = Sprite.Create(tex, new Rect(0f, 0f, (float)tex.width, (float)tex.height), Vector2.zero);
			spr.transform.localScale = new Vector3(4f, 4f, 1f);
			// Shifting by half the scaled size centres the sprite: a 200x100 texture at scale 4
			// gets an offset of (-4, -2).
			spr.transform.localPosition = new Vector3(-4f * (float)tex.width / 2f, -4f * (float)tex.height / 2f, 0f) / 100f;
			spr.color = new Color(1f, 1f, 1f, 1f );
		}
	}
}
