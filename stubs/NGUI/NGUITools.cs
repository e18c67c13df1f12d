// Stand-in for NGUI's NGUITools: the volume of the UI sounds.
public static class NGUITools
{
	public static float soundVolume { get; set; } = 1f;
}
