/*
 * Checks the level hazards and their mechanisms by placing walkers at chosen points in levels 1 to
 * 3, or by spawning hazard prefabs, then waiting for deaths, death types, sounds and door heights.
 * The trap and squirrel tests send a second walker after the first dies, to show that the hazard
 * strikes once or must reload. The button test changes CountToUnlock on the fly and uses a blocker
 * to hold the button down.
 */
using GameHost;
using UnityEngine;
using Xunit;

/// <summary>Traps, squirrels, shooters, switches, buttons and doors (J22-J25).</summary>
public class HazardTests
{
	[Fact]
	public void TrapKillsTheFirstWalkerOnlyWithItsZonesDeath()
	{
		Session s = new Session();
		s.StartLevel(2);
		// Without the big stone the trap stays armed.
		Object.Destroy(Object.FindObjectOfType<StoneBig>().gameObject);
		LimpichController w = s.WaitFor("Limpich_0");
		Session.Place(w, 7f, -2.24f);
		s.WaitUntil(() => w._isDead, 2);
		Assert.True(w.transform.Find("LimpDeadAnimation").GetComponent<Animator>().GetBool("IsDrop"));
		Assert.Contains("sfxDIE", EngineHost.SoundsPlayed);
		s.WaitUntil(() => Session.Text("Dead") == "1", 2);

		LimpichController next = s.WaitFor("Limpich_1");
		Session.Place(next, 7.5f, -2.24f);
		s.Do("wait 1.5");
		Assert.False(next._isDead);
		// The second walker gets past the trap, beyond x 8.2.
		Assert.True(next.transform.position.x > 8.2f);
	}

	[Fact]
	public void SquirrelDropsAConeOnAWalkerInItsZoneThenReloads()
	{
		Session s = new Session();
		s.StartLevel(3);
		LimpichController w = s.WaitFor("Limpich_0");
		// On the floor under the squirrel, as wide as a walker goes while a cone falls 1.94.
		SquirrelTriggerZone zone = Object.FindObjectOfType<SquirrelTriggerZone>();
		Assert.Equal(-4.8f, zone.transform.position.y, 2);
		Assert.Equal(1.74f, zone.GetComponent<BoxCollider2D>().size.x, 2);
		Session.Place(w, 6.3f, -4.8f);
		// The walker may already be destroyed or only retagged Dead.
		s.WaitUntil(() => w == null || w.CompareTag("Dead"), 4);
		Assert.Equal("IsDeadBelka", w.deadType);
		Assert.Contains("sfxShishkaShoot", EngineHost.SoundsPlayed);

		LimpichController next = s.WaitFor("Limpich_1");
		Session.Place(next, 6.3f, -4.8f);
		s.Do("wait 2.5");
		// Placed at the same spot soon after, the second walker keeps its Limpich tag.
		Assert.Equal("Limpich", next.tag);
	}

	[Fact]
	public void IcicleBreaksWhereItFalls()
	{
		Session s = new Session();
		s.StartLevel(3);
		GameObject icicle = Object.Instantiate(Resources.Load("Prefabs/Objects/iceshishka")) as GameObject;
		// The type is set before the icicle lands.
		icicle.GetComponent<Shishka>().shishkaType = Squirrel.BelkaType.Icicle;
		icicle.transform.position = new Vector3(5f, -3.5f, 0);
		s.WaitUntil(() => icicle.GetComponent<Animator>().GetBool("IsBroken"), 2);
		// Once broken it has stopped falling.
		Assert.Equal(0f, icicle.GetComponent<Rigidbody2D>().velocity.y);
		s.Do("wait 0.6");
		Assert.True(icicle == null);
	}

	[Fact]
	public void ShooterHitsAWalkerInFrontAndItsShotsVanishFarAway()
	{
		Session s = new Session();
		s.StartLevel(3);
		LimpichController w = s.WaitFor("Limpich_0");
		Session.Place(w, 12.4f, -4.8f);
		s.WaitUntil(() => w._isDead, 3);
		Assert.Equal("IsDeadPrisoska", w.deadType);
		Assert.Contains("sfxIndeecShoot", EngineHost.SoundsPlayed);

		GameObject shot = Object.Instantiate(Resources.Load("Prefabs/Objects/Prisoska")) as GameObject;
		shot.transform.position = new Vector3(10f, -3.5f, 0);
		shot.GetComponent<Rigidbody2D>().velocity = new Vector2(-4, 0);
		// At -4 a second the shot goes from x 10 to 7.6 after 0.6 s, still there, and to 6.8 after
		// 0.8 s, by which time it is gone.
		s.Do("wait 0.6");
		Assert.NotNull(shot);
		s.Do("wait 0.2");
		Assert.True(shot == null);
	}

	[Fact]
	public void SwitchOpensItsDoor()
	{
		Session s = new Session();
		s.StartLevel(1);
		Door door = Object.FindObjectOfType<Door>();
		float y = door.transform.position.y;
		LimpichController w = s.WaitFor("Limpich_0");
		Session.Place(w, 1.6f, -3.52f);
		s.WaitUntil(() => Object.FindObjectOfType<Swith>().SwitchState, 2);
		s.Do("wait 1.1");
		// Within 1.1 s the door has risen one tile, 0.64.
		Assert.Equal(y + 0.64f, door.transform.position.y, 2);
		Assert.Contains("sfxDOOR", EngineHost.SoundsPlayed);
	}

	[Fact]
	public void ButtonOpensItsDoorWhilePressedByEnoughWalkers()
	{
		Session s = new Session();
		s.StartLevel(2);
		Door door = Object.FindObjectOfType<Door>();
		ObjectButton button = Object.FindObjectOfType<ObjectButton>();
		float y = door.transform.position.y;
		// Needs two walkers, so the one walker on the button must not open the door.
		button.CountToUnlock = 2;
		LimpichController w = s.WaitFor("Limpich_0");
		// Only Limpich_0 stays in the level.
		Object.Destroy(Spawner.Instance.gameObject);
		s.WaitUntil(() => button.CountLimpichInTrigger == 1, 2);
		s.Do("wait 0.3");
		Assert.Equal(y, door.transform.position.y, 2);

		button.CountToUnlock = 1;
		s.WaitUntil(() => button.CountLimpichInTrigger == 0, 2);
		// Wait for it to walk back over the button, then make it a blocker there.
		s.WaitUntil(() => Mathf.Abs(w.transform.position.x - button.transform.position.x) < 0.1f, 3);
		s.Do("set skill_1 Ability.Count 1", "tap Limpich_0", "click skill_1", "wait 1.1");
		Assert.Equal(1, button.CountLimpichInTrigger);
		Assert.Equal(y + 0.64f, door.transform.position.y, 2);
		// Releasing the blocker lets it walk off, and the door drops back.
		s.Do("tap Limpich_0", "wait 1.1");
		Assert.Equal(0, button.CountLimpichInTrigger);
		Assert.Equal(y, door.transform.position.y, 2);
	}
}
