/*
 * Plays each walker ability the way a player gives it and checks what it does to the scene: tile
 * alpha, the Ground physics layer, walker fields, animator flags, labels and played sounds. Each
 * test builds its own Session, starts a level, waits for a named walker and hands it a skill
 * through Give. Alpha samples a tile's texture at a world point and Ground probes the Ground layer
 * there, so a dig is checked both in the picture and in the collider. Collider and movement checks
 * come after wait commands, since they only show once simulated time has passed.
 */
using System.Linq;
using GameHost;
using UnityEngine;
using Xunit;

/// <summary>The walkers' abilities (J13-J21), each given as the player does: a walker, then a skill.</summary>
public class AbilityTests
{
	/// <summary>
	/// Sets the skill's Ability.Count before the tap and the click, so the skill is never at zero,
	/// where its button is disabled; count defaults to one use.
	/// </summary>
	static void Give(Session s, string walker, string skill, int count = 1)
	{
		s.Do("set " + skill + " Ability.Count " + count, "tap " + walker, "click " + skill);
	}

	/// <summary>
	/// Returns the alpha of the texture pixel under a world point, taking the sprite as 64 pixels
	/// wide at 100 pixels per unit with a centre pivot, so 0.32 is half a tile.
	/// </summary>
	static float Alpha(GameObject tile, float x, float y)
	{
		Texture2D tex = tile.GetComponent<SpriteRenderer>().sprite.texture;
		// Worked example: cell (6,4) sits at (3.84, -2.56), so the point (3.84, -2.3) gives px =
		// 0.32 * 100 = 32 and py = (0.26 + 0.32) * 100, near 58, truncated by the int cast.
		int px = (int)((x - tile.transform.position.x + 0.32f) * 100), py = (int)((y - tile.transform.position.y + 0.32f) * 100);
		// GetPixels lists the whole texture row by row from the bottom, so row py starts at index
		// py * 64.
		return tex.GetPixels()[py * 64 + px].a;
	}

	static bool Ground(float x, float y)
	{
		// The mask holds only the Ground layer, so other colliders at the point are ignored; null
		// means no ground there.
		return Physics2D.OverlapPoint(new Vector2(x, y), 1 << LayerMask.NameToLayer("Ground")) != null;
	}

	[Fact]
	public void DigSphereCutsADiscAndTheRebakedColliderHasTheHole()
	{
		Session s = new Session();
		s.StartLevel(1);
		// Cells are 0.64 apart with rows going down, so cell (6,4) is centred at (3.84, -2.56) and
		// its top edge is at -2.24.
		GameObject tile = LoadTilemaps.Instance.getLevelCell(6, 4);
		// SendMessage calls DigSphere by name on the tile's components; the dig is centred on the
		// tile's top edge, where walkers stand.
		tile.SendMessage("DigSphere", new DigOptions(3.84f, -2.24f, 26, 26, AbilityType.DigDown));
		// Two probes on the dig's vertical axis: 0.06 below its centre is cleared, 0.36 below is
		// still solid.
		Assert.Equal(0f, Alpha(tile, 3.84f, -2.3f));
		Assert.Equal(1f, Alpha(tile, 3.84f, -2.6f));
		// The Ground probes only see the hole after simulated time has passed, so the wait comes
		// first.
		s.Do("wait 0.05");
		Assert.False(Ground(3.84f, -2.35f));
		Assert.True(Ground(3.84f, -2.6f));
		// 0.44 to the side at the same height the floor still holds, so the cut stays local.
		Assert.True(Ground(3.4f, -2.3f));

		// A second dig keeps the first hole and releases the sprite and texture the first one made.
		Sprite dug = tile.GetComponent<SpriteRenderer>().sprite;
		// 0.24 to the left, overlapping the first hole.
		tile.SendMessage("DigSphere", new DigOptions(3.6f, -2.24f, 26, 26, AbilityType.DigDown));
		s.Do("wait 0.05");
		Assert.Equal(0f, Alpha(tile, 3.84f, -2.3f));
		Assert.True(dug == null && dug.texture == null);
	}

	[Fact]
	public void DigDownTakesTheWalkerThroughTheFloor()
	{
		Session s = new Session();
		s.StartLevel(1);
		LimpichController w = s.WaitFor("Limpich_0");
		// One second lets the walker drop from the spawner onto the floor at y -2.24 before it
		// gets the skill.
		s.Do("wait 1");
		Give(s, "Limpich_0", "skill_0");
		float x = w.transform.position.x;
		Assert.Equal(AbilityType.DigDown, w._whotToDo);
		// Below -3 the walker is under the floor tile, whose bottom edge is at -2.88.
		s.WaitUntil(() => w.transform.position.y < -3f, 10);
		// Both probes lie in the walker's column: one just under the floor's top, one inside the
		// tile.
		Assert.False(Ground(x, -2.2f));
		Assert.False(Ground(x, -2.8f));
		// _whotToDo going back to NULL marks the dig as done; the walker must survive the drop.
		s.WaitUntil(() => w._whotToDo == AbilityType.NULL, 3);
		Assert.False(w._isDead);
	}

	/// <summary>Level 1's first walker, given the tunnel in front of the wall.</summary>
	static LimpichController Tunneller(Session s)
	{
		s.StartLevel(1);
		LimpichController w = s.WaitFor("Limpich_0");
		// Cell (15,3) spans x 9.28 to 9.92, so x 8.6 puts the walker on the floor a little before
		// the wall.
		Session.Place(w, 8.6f, -2.24f);
		// Lets the placement settle before the skill is given.
		s.Do("wait 0.1");
		Give(s, "Limpich_0", "skill_3");
		return w;
	}

	[Fact]
	public void TunnelDigsForwardThroughAWall()
	{
		Session s = new Session();
		LimpichController w = Tunneller(s);
		GameObject wall = LoadTilemaps.Instance.getLevelCell(15, 3);
		// x above 9.5 puts the walker inside the wall cell.
		s.WaitUntil(() => w.transform.position.x > 9.5f, 15);
		// The wall cell is centred at y -1.92: 0.08 below that is cut away, 0.22 above is left.
		Assert.Equal(0f, Alpha(wall, 9.5f, -2.0f));
		Assert.Equal(1f, Alpha(wall, 9.5f, -1.7f));
	}

	[Fact]
	public void TunnelStopsWhenTheWalkerLosesTheGround()
	{
		Session s = new Session();
		LimpichController w = Tunneller(s);
		Animator anim = w.GetComponent<Animator>();
		// Pick turns on as the walker starts its swing.
		s.WaitUntil(() => anim.GetBool("Pick"), 3);
		// The floor under the walker gives way in the middle of its first swing: the tunnel stops
		// and the wall ahead is cut no further.
		float x = w.transform.position.x;
		// x and -2.56 are world coordinates; -2.56 is the centre of the floor row under the
		// walker, and the dig at -2.24 opens its top.
		LoadTilemaps.Instance.getLevelCell(x, -2.56f).SendMessage("DigSphere", new DigOptions(x, -2.24f, 26, 26, AbilityType.Bomb));
		s.WaitUntil(() => w._whotToDo == AbilityType.NULL, 1);
		SpriteRenderer wall = LoadTilemaps.Instance.getLevelCell(15, 3).GetComponent<SpriteRenderer>();
		// Every dig replaces the sprite, so holding this reference and checking it with
		// Assert.Same after three seconds shows the wall was not cut again.
		Sprite cut = wall.sprite;
		s.Do("wait 3");
		Assert.Same(cut, wall.sprite);
		Assert.False(anim.GetBool("Pick"));
		// Ending the tunnel also brings back the normal walking speed.
		Assert.Equal(LimpichController.DEFAULT_MOVE_SPEED, w.limpichMoveSpeed);
	}

	[Fact]
	public void BombCountsDownBlastsAndKillsItsWalker()
	{
		Session s = new Session();
		s.StartLevel(1);
		LimpichController w = s.WaitFor("Limpich_0");
		s.Do("wait 1");
		Give(s, "Limpich_0", "skill_5");
		s.Do("wait 0.1");
		TextMesh label = w.transform.Find("bombLabel").GetComponent<TextMesh>();
		// The countdown label appears right after the skill is given and starts at 5.
		Assert.Equal("5", label.text);
		s.Do("wait 2");
		// Two seconds later it reads 3, one step per second.
		Assert.Equal("3", label.text);
		// Unity's == null turns true once the blast destroys the walker object.
		s.WaitUntil(() => w == null, 5);
		Assert.Equal("1", Session.Text("Dead"));
		Assert.Contains("sfxBOMB_BOOM", EngineHost.SoundsPlayed);
		ParticleSystem blast = Object.FindObjectOfType<ParticleSystem>();
		Assert.True(blast.isPlaying);
		// Compared to one decimal place: the blast happens at the walker's floor height.
		Assert.Equal(-2.24f, blast.transform.position.y, 1);
		Assert.False(Ground(blast.transform.position.x, -2.3f));
		// The next walker walks into the crater, climbs out and reaches an exit beyond it.
		Transform exit = GameObject.FindGameObjectWithTag("EndPoint").transform;
		// Shifts the exit's parent so the exit lands 1.5 right of the blast and 1.28 higher;
		// moving the parent carries the exit with it.
		exit.parent.position += new Vector3(blast.transform.position.x + 1.5f - exit.position.x, 1.28f, 0);
		// The 3 matches level 1's three walkers.
		s.WaitUntil(() => Session.Text("Rescued") == "1/3", 15);
	}

	[Fact]
	public void ShowPrintsALockedLevelButtonAndTheBombCountdown()
	{
		Session s = new Session();
		// Goes from the settings screen to the level list; show with a name logs that object's
		// state as the last log line.
		s.Do("click Settings_back", "click Button_start", "show Level_Button_02");
		Assert.Contains("isEnabled = False", s.Log.Last());
		s.Do("click Level_Button_01");
		s.WaitFor("Limpich_0");
		s.Do("wait 1");
		Give(s, "Limpich_0", "skill_5");
		// A bare show also reaches the bomb label under the walker.
		s.Do("wait 0.1", "show");
		Assert.Contains("Label Limpich_0/bombLabel: 5", s.Log.Last());
	}

	[Fact]
	public void BuildLaysUpToEightStepsClimbsAndTurns()
	{
		Session s = new Session();
		s.StartLevel(1);
		LimpichController w = s.WaitFor("Limpich_0");
		s.Do("wait 1");
		float y = w.transform.position.y;
		Give(s, "Limpich_0", "skill_4");
		// Wait first for building to start, then for it to end.
		s.WaitUntil(() => w.isBuilding, 1);
		s.WaitUntil(() => !w.isBuilding, 12);
		GameObject[] steps = GameObject.FindGameObjectsWithTag("Step");
		// Each step is a separate object tagged Step.
		Assert.Equal(8, steps.Length);
		Assert.True(w.transform.position.y > y + 0.5f);
		// A negative x scale means the walker now faces left, having turned at the top.
		Assert.True(w.transform.localScale.x < 0);

		// Another walker climbs the finished stairs.
		LimpichController next = s.WaitFor("Limpich_1");
		// Puts the next walker 0.3 left of the lowest step at floor height, so it walks onto the
		// stairs.
		Session.Place(next, steps.Min(o => o.transform.position.x) - 0.3f, y);
		s.WaitUntil(() => next.transform.position.y > y + 0.5f, 3);
	}

	[Fact]
	public void BlockerTurnsOthersAndATapReleasesIt()
	{
		Session s = new Session();
		s.StartLevel(1);
		LimpichController blocker = s.WaitFor("Limpich_0");
		s.Do("wait 1");
		Give(s, "Limpich_0", "skill_1");
		s.Do("wait 0.2");
		// The blocker becomes an obstacle by taking the Wall tag.
		Assert.Equal("Wall", blocker.tag);
		float x = blocker.transform.position.x;
		LimpichController other = s.WaitFor("Limpich_1");
		s.WaitUntil(() => other.transform.localScale.x < 0, 6);
		// The other walker turned back short of it, while the blocker has not moved, to three
		// decimal places.
		Assert.True(other.transform.position.x < x - 0.2f);
		Assert.Equal(x, blocker.transform.position.x, 3);

		// After the tap the blocker's tag goes back to Limpich and it walks off.
		s.Do("wait 1", "tap Limpich_0", "wait 0.5");
		Assert.Equal("Limpich", blocker.tag);
		Assert.True(blocker.transform.position.x < x - 0.2f);
	}

	[Fact]
	public void FlyFallsSlowlyAndSafely()
	{
		Session s = new Session();
		// Level 3 is where a plain fall kills a walker, as WalkersDieFromAHighFallOrLeavingTheMap
		// shows.
		s.StartLevel(3);
		LimpichController w = s.WaitFor("Limpich_0");
		s.Do("wait 0.5");
		Give(s, "Limpich_0", "skill_2");
		// The flag is set at once, before the walker reaches any drop.
		Assert.True(w.hasFlyAbility);
		s.WaitUntil(() => w.transform.position.y < -3f, 6);
		// Mid-fall the vertical speed is held near -2, to one decimal place.
		Assert.Equal(-2f, w._rigidbody.velocity.y, 1);
		s.WaitUntil(() => w.transform.position.y < -4.75f, 3);
		s.Do("wait 1");
		Assert.False(w._isDead);
		Assert.Equal("0", Session.Text("Dead"));
	}

	[Fact]
	public void RunDoublesTheSpeedAndGlidesOverAGap()
	{
		Session s = new Session();
		s.StartLevel(3);
		LimpichController w = s.WaitFor("Limpich_0");
		s.Do("wait 0.6");
		Give(s, "Limpich_0", "skill_6");
		float x = w.transform.position.x;
		s.Do("wait 0.5");
		// Normal walking covers about 1.03 a second, so 1.0 in half a second is double speed.
		Assert.Equal(x + 1f, w.transform.position.x, 1);
		s.WaitUntil(() => w.transform.position.x > 3.4f, 2);
		float y = w.transform.position.y;
		Assert.True(y > -1.05f);
		s.WaitUntil(() => w.transform.position.x > 4.2f, 1);
		// Between x 3.4 and 4.2 the height stays the same to three decimals: the walker does not
		// drop into the gap.
		Assert.Equal(y, w.transform.position.y, 3);
	}

	[Fact]
	public void TakeCarriesTheSmallStoneAndADoubleTapDropsItOnAButton()
	{
		Session s = new Session();
		s.StartLevel(2);
		LimpichController w = s.WaitFor("Limpich_0");
		s.Do("wait 0.5");
		Give(s, "Limpich_0", "skill_7");
		// From x 4.6 on the floor the walker picks up the stone within two seconds.
		Session.Place(w, 4.6f, -2.24f);
		StoneItem stone = Object.FindObjectOfType<StoneItem>();
		s.WaitUntil(() => w.hasItem, 2);
		// While carried, the stone object is hidden and a marker shows on the walker.
		Assert.False(stone.gameObject.activeSelf);
		Assert.True(w.transform.Find("LimpMarkerSprite").gameObject.activeSelf);

		Door door = Object.FindObjectOfType<Door>();
		float doorY = door.transform.position.y;
		Session.Place(w, 6.4f, -2.24f);
		// Two taps in a row drop the stone at x 6.4.
		s.Do("wait 0.05", "tap Limpich_0", "tap Limpich_0");
		Assert.True(stone.gameObject.activeSelf);
		Assert.False(w.hasItem);
		// Moving the walker away leaves only the stone in play.
		Session.Place(w, 3f, -2.24f);
		s.Do("wait 2");
		Assert.True(Object.FindObjectOfType<ObjectButton>().isUnlock || Object.FindObjectOfType<ObjectButton>().CountLimpichInTrigger >= 999);
		// The open door has risen one tile, 0.64.
		Assert.Equal(doorY + 0.64f, door.transform.position.y, 2);
	}

	[Fact]
	public void PushedBigStoneJamsTheTrapAndBothGo()
	{
		Session s = new Session();
		s.StartLevel(2);
		LimpichController w = s.WaitFor("Limpich_0");
		// No more walkers, and no door between the stone and the trap.
		Object.Destroy(Spawner.Instance.gameObject);
		Object.Destroy(Object.FindObjectOfType<Door>().gameObject);
		s.Do("wait 0.5");
		Give(s, "Limpich_0", "skill_8");
		Trap trap = Object.FindObjectOfType<Trap>();
		StoneBig stone = Object.FindObjectOfType<StoneBig>();
		// Eight tiles from the trap, where the door stood: the push has to go on all the way.
		stone.transform.position = new Vector3(trap.transform.position.x - 5.12f, stone.transform.position.y, 0);
		Session.Place(w, stone.transform.position.x - 1f, -2.24f);
		// bigStoneColl points at the stone once the walker is pushing it.
		s.WaitUntil(() => w.bigStoneColl == stone, 4);
		// The trap and the stone are both destroyed, and the pusher lives.
		s.WaitUntil(() => trap == null, 20);
		Assert.True(stone == null);
		Assert.False(w._isDead);
	}

	[Fact]
	public void AStonePushedOffALedgeJamsATrapBelowWithoutItsPusher()
	{
		Session s = new Session();
		s.StartLevel(3);
		GameObject trap = Object.Instantiate(Resources.Load("Prefabs/Objects/Trap")) as GameObject;
		trap.transform.position = new Vector3(3.2f, -5.12f, 0);
		GameObject stone = Object.Instantiate(Resources.Load("Prefabs/Objects/BigStoneObject")) as GameObject;
		// The stone starts up at y -0.695; the trap lies far below at y -5.12, 1.0 further right.
		stone.transform.position = new Vector3(2.2f, -0.695f, 0);
		s.WaitFor("Limpich_0");
		// Only Limpich_0 takes part.
		Object.Destroy(Spawner.Instance.gameObject);
		Give(s, "Limpich_0", "skill_8");
		// The stone is gone within eight seconds and the trap object no longer has a Trap.
		s.WaitUntil(() => stone == null, 8);
		Assert.True(trap.GetComponent<Trap>() == null);
	}
}
