/// <summary>
/// The abilities a walker can be given; Pick and BacklineOrPick are other names of the forward dig.
/// Wall is 0, the ability of the skill_1 button.
/// </summary>
public enum AbilityType
{
	NULL = -1,
	Wall = 0,
	DigDown,
	Fly,
	DigForward,
	Build,
	Bomb,
	Run,
	Take,
	Push,
	Pick = DigForward,
	BacklineOrPick = DigForward
}
