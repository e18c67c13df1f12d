// Stand-in for NGUI's widgets and containers: labels, sprites, panels, the grid and the types the game only declares.
using UnityEngine;

public class UIRect : MonoBehaviour { }

public class UIWidget : UIRect
{
	public Color color { get; set; } = new Color(1, 1, 1, 1);
}

public class UILabel : UIWidget
{
	public string text { get; set; } = string.Empty;
}

public class UISprite : UIWidget
{
	public string spriteName { get; set; }
}

public class UIPanel : UIRect
{
	public float alpha { get; set; } = 1f;
}

public class UIGrid : MonoBehaviour
{
	public bool repositionNow;
}

public class UIRoot : MonoBehaviour { }

public class UIAnchor : MonoBehaviour { }

public class UIScrollView : MonoBehaviour { }

public class UISpriteAnimation : MonoBehaviour { }
