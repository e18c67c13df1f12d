/*
 * Carves holes into 64×64-pixel ground tiles. DigSphere receives a DigOptions, finds Ground-layer
 * colliders near the dig point and forwards the options as a Dig message to those whose tag the
 * ability may break. Dig then clears pixels in a copy of that tile's own texture, either in a
 * circle or, for Pick, in a strip with a rounded end. Finally it swaps in a new sprite built from
 * the edited copy.
 */
using UnityEngine;

public class DestroyBlock : MonoBehaviour
{
	private Vector2 radius = new Vector2(26, 23);
	// The sprite and texture the last dig made; the next dig releases them.
	private Sprite dugSprite;
	
	void DigSphere(System.Object value)
	{
        DigOptions o = (DigOptions)value;
		// radius.x is in pixels; dividing by 100 turns it into world units, matching the
		// 100-pixels-per-unit mapping that Dig uses.
		Collider2D [] cols = Physics2D.OverlapCircleAll(o.position, o.radius.x/100.0f, 1 << LayerMask.NameToLayer("Ground"));
	    // DigDown breaks only Ground, Pick also breaks Stone, and Bomb also breaks Metal.
	    if (o.typeOfAbility == AbilityType.DigDown)
	    {
	        for (int i = 0; i < cols.Length; i++)
	        {
	            if (cols[i].tag == "Ground")
	            {
	                cols[i].gameObject.SendMessage("Dig", o);
	            }
	        }
	    }
	    else
	        if (o.typeOfAbility == AbilityType.Pick)
	        {
	            for (int i = 0; i < cols.Length; i++)
	            {
	                if (cols[i].tag == "Ground" || cols[i].tag == "Stone")
	                {
	                    cols[i].gameObject.SendMessage("Dig", o);
	                }
	            }
	        }
	    if (o.typeOfAbility == AbilityType.Bomb)
	    {
	        for (int i = 0; i < cols.Length; i++)
	        {
	            if (cols[i].tag == "Ground" || cols[i].tag == "Stone" || cols[i].tag == "Metal")
	            {
	                cols[i].gameObject.SendMessage("Dig", o);
	            }
	        }
	    }
	}
	private void Dig(System.Object value)
	{
		DigOptions o = (DigOptions) value;
		radius = o.radius;
		float pow1 = radius.x*radius.x;
		float pow2 = radius.y * radius.y;		
		float d2 = radius.y;
        // Pixel coordinates of the dig centre from the tile's lower-left corner, which lies 0.32
        // units from its centre. For example, a tile at x 1.0 and a dig at x 1.1 give (1.1 - 0.68)
        // * 100 = 42.
        int Yc = (int)System.Math.Round((o.position.y - (transform.position.y - 0.32f)) * 100);
		int Xc = (int) System.Math.Round((o.position.x - (transform.position.x - 0.32f)) * 100);
		SpriteRenderer mySpr = gameObject.GetComponent<SpriteRenderer>();
		// A tile without a sprite is left untouched.
		if(mySpr.sprite == null) return;
		// GetPixels needs a readable texture, and the indexing below assumes 64×64 pixels ordered
		// row by row from the bottom.
		Color[] masCol = mySpr.sprite.texture.GetPixels();
        Texture2D myTex = new Texture2D(64, 64, TextureFormat.ARGB32, false);
        if (o.typeOfAbility == AbilityType.Pick)
        {
            int i;
            // Pixel column of the pick's other end; the strip reaches from here to Xc.
            int xc2 = (int) ((o.lPosX - (transform.position.x - 0.32f)) * 100);
            bool ccR = false;
            int dir = o.direction;
            
			// The rounded end uses a circle of radius.y + 7 centred 7 pixels behind Xc, so it
			// reaches radius.y pixels past Xc; with radius.y 23, the pixel 23 past Xc on the
			// centre row gives 30² ≤ 30² and is cleared.
			pow2 = (radius.y+7)*(radius.y+7);
            for (int y = 0; y < 64; y++)
            {
                i = y * 64;
                for (int x = 0; x < 64; x++)
                {
                    float fx2 = ((x - Xc) * -dir);
					float fx3 = ((x - xc2) * -dir);
					float fy =  y-Yc;
                    ccR = false;
                    // For direction 1 this keeps xc2 ≤ x ≤ Xc; direction -1 mirrors it to Xc ≤ x ≤
                    // xc2. In both cases rows are limited to radius.y from Yc.
                    if (fx2 >= 0 && fx3 <= 0 && System.Math.Abs(fy) <= d2 )
                    {
                        ccR = true;
                    }
					
					// Pixels beyond Xc in the dig direction get the rounded end instead of the
					// strip.
					if (fx2 < 0)
					{
						fx2 -= 7;
                        if (fx2 * fx2 + fy * fy <= pow2 && System.Math.Abs(fy) <= radius.y)
                        {
                            ccR = true;
                        }
                    }
					
                    if (ccR)
                    {
                        masCol[i + x] = new Color(0, 0, 0, 0);
                    }
                }
            }
        }
        else
        {
            // Every other ability clears a full circle of radius.x pixels around the centre.
            for (int y = 0; y < 64; y++)
            {
                for (int x = 0; x < 64; x++)
                {
                    float fy = y-Yc;
					float fx = x-Xc;
					if(fx*fx + fy*fy <= pow1)
					{
						masCol[(y * 64) + x] = new Color(0, 0, 0, 0);
					}
                }
            }
        }
        myTex.SetPixels(masCol);
        myTex.wrapMode = TextureWrapMode.Clamp;
        myTex.Apply();
        // A centre pivot keeps the new sprite aligned with the 0.32 offset used above.
        Sprite mySprite = Sprite.Create(myTex, new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));
        mySpr.sprite = mySprite;
        // On the first dig dugSprite is null, so the tile's original sprite and texture are kept.
        // Later digs destroy only the sprite and texture this script created.
        if (dugSprite != null)
        {
            Destroy(dugSprite.texture);
            Destroy(dugSprite);
        }
        dugSprite = mySprite;
        if (gameObject.GetComponent<Create2DCollider>() != null)
        {
            gameObject.GetComponent<Create2DCollider>().BAKE = true;
        }
    }
	
	private void CheckSmoleZone(Color[] masCol)
	{
		for(int i = 0; i < 64; i++) {
			if(masCol[i*64+0].a >= 0.95f)
				if(masCol[i*64+1].a >= 0.95f && masCol[i*64+2].a < 0.98f) {
					masCol[i*64+0] = new Color(0, 0, 0, 0);
					masCol[i*64+1] = new Color(0, 0, 0, 0);
				} else if(masCol[i*64+1].a < 0.98f) {
					masCol[i*64+0] = new Color(0, 0, 0, 0);
				}
		}
		for(int i = 0; i < 64; i++) {
			if(masCol[63*64 + i].a >= 0.95f)
				if(masCol[63*64 + i-64].a >= 0.95f && masCol[63*64+i-128].a < 0.98f) {
					masCol[63*64 +i] = new Color(0, 0, 0, 0);
					masCol[63*64 +i-64] = new Color(0, 0, 0, 0);
				} else if(masCol[63*64+i-64].a < 0.98f) {
					masCol[63*64 +i] = new Color(0, 0, 0, 0);
				}
		}
		for(int i = 0; i < 64; i++) {
			if(masCol[i*64 + 63].a >= 0.95f)
				if(masCol[i*64 + 62].a >= 0.95f && masCol[i*64+61].a < 0.98f) {
					masCol[i*64 +63] = new Color(0, 0, 0, 0);
					masCol[i*64 +62] = new Color(0, 0, 0, 0);
				} else if(masCol[i*64+62].a < 0.98f) {
					masCol[i*64 +63] = new Color(0, 0, 0, 0);
				}
		}
		for(int i = 0; i < 64; i++) {
			if(masCol[i + 0].a >= 0.95f)
				if(masCol[i + 64].a >= 0.95f && masCol[i+128].a < 0.98f) {
					masCol[i] = new Color(0, 0, 0, 0);
					masCol[i + 64] = new Color(0, 0, 0, 0);
				} else if(masCol[i + 64].a < 0.98f) {
					masCol[i] = new Color(0, 0, 0, 0);
				}
		}
	}
}
