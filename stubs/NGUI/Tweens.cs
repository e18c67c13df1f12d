// Stand-in for NGUI's tweens: UITweener and its position, scale and rotation tweens.
using UnityEngine;

public class UITweener : MonoBehaviour
{
	public float duration = 1f;
	float factor;
	int direction;

	public void PlayForward() { direction = 1; }
	public void PlayReverse() { direction = -1; }

	public void ResetToBeginning()
	{
		factor = 0f;
		Apply(0f);
	}

	void Update()
	{
		if (direction == 0) return;
		factor += duration > 0f ? direction * Time.deltaTime / duration : direction;
		if (direction > 0 ? factor >= 1f : factor <= 0f)
		{
			factor = direction > 0 ? 1f : 0f;
			direction = 0;
		}
		Apply(factor);
	}

	protected virtual void Apply(float factor) { }

	protected static Vector3 Lerp(Vector3 from, Vector3 to, float factor) { return from + (to - from) * factor; }
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void Apply(float factor) { transform.localPosition = Lerp(from, to, factor); }
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void Apply(float factor) { transform.localScale = Lerp(from, to, factor); }
}

/// <summary>
/// Has no from or to and never rotates, unlike NGUI's TweenRotation, which tweens the local
/// rotation.
/// </summary>
public class TweenRotation : UITweener { }
