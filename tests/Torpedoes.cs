/*
 * Checks how torpedoes behave in play: waves draw from the pools, a hit destroys the ship, two
 * torpedoes that collide score and drop a coin, close passes build frenzy, and coins and shields
 * act as pickups. Each test launches a host and moves time forward with waits or single frames.
 * Torpedoes are placed by hand, so their position and heading decide what they hit.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TorpedoTests
{
	[Fact]
	public void WavesLaunchTorpedoesFromThePoolsAndCountThem()
	{
		Host host = Play.Launch();
		host.Do("tap");
		int enemies = 0, shields = 0, fromPool5 = 0;
		// The ship is made invincible before each 2-second wait, so the run lasts all 12 samples.
		for (int i = 0; i < 12; i++)
		{
			host.scene.player.MakeInvincible();
			host.Do("wait 2");
			// The hazard counter must match the active torpedoes at every sample.
			Assert.Equal(Play.Active(host.scene.torpedoes), host.scene.game.activeHazards);
			enemies += Play.Active(host.scene.enemyShips);
			shields += Play.Active(host.scene.shields);
			// Pool 5 is counted on its own, so the test proves waves draw from that pool too.
			fromPool5 += Play.Active(host.scene.torpedoes[5]);
		}
		Assert.True(enemies > 0 && shields > 0 && fromPool5 > 0);
	}

	[Fact]
	public void ATorpedoThatReachesTheShipExplodesIt()
	{
		Host host = Play.Launch();
		host.Do("tap");
		Play.Crash(host);
		Assert.False(host.scene.ship.activeSelf);
		// The two explosions are checked as one count, not per object.
		Assert.Equal(2, Play.Active(host.scene.explosions));
		Assert.Equal(0, host.scene.game.activeHazards);
		Assert.True(Play.Shown(host.scene.gui.secondShanceMenu));
	}

	[Fact]
	public void TwoTorpedoesThatCollideGiveOneHitScoreAndOneCoin()
	{
		Host host = Play.Launch();
		host.Do("tap");
		// Two torpedoes 2 units apart, facing opposite ways, meet within the 0.5-second wait.
		Play.Torpedo(host, new Vector3(20f, 0f, 0f), 0f);
		Play.Torpedo(host, new Vector3(22f, 0f, 0f), 180f);
		host.Do("wait 0.5");
		// One collision scores 20, and the score popup shows the same amount.
		Assert.Equal(20, host.scene.game.finalScore);
		Assert.Equal(0, host.scene.game.activeHazards);
		Assert.Equal(0, Play.Active(host.scene.torpedoes));
		Assert.Equal(2, Play.Active(host.scene.explosions));
		Assert.Equal(1, Play.Active(host.scene.coins));
		Assert.Equal("+20", host.scene.gui.scoreAnimText[0].text);
		Assert.True(host.scene.gui.scoreAnimText[0].IsActive());
		host.Do("wait 1");
		Assert.False(host.scene.gui.scoreAnimText[0].IsActive());
		Assert.Equal("" + host.scene.game.finalScore, host.scene.gui.scoreText.text);
	}

	[Fact]
	public void FlyingNearATorpedoFillsTheMeterUntilFrenzyWhichEndsWhenItRunsOut()
	{
		Host host = Play.Launch();
		Vector3 rest = host.scene.camera.transform.localPosition;
		// Placed 2 units beside the ship, the torpedo passes close enough to fill the meter
		// without hitting it.
		GameObject torpedo = Play.Torpedo(host, host.scene.ship.transform.position + new Vector3(2f, 0f, 0f), 90f);
		torpedo.GetComponent<TorpedoBehaviour>().speed = 7.5f;
		host.Do("wait 1");
		// After 1 second the meter is partly full, but frenzy has not started, so the speed is
		// still 7.5.
		Assert.InRange(host.scene.gui.bonusFill.fillAmount, 0.5f, 0.9f);
		Assert.Equal(7.5f, host.scene.player.moveSpeed);
		host.Do("wait 0.6");
		// Frenzy raises the speed from 7.5 to 10.5, tints the trail and shakes the camera.
		Assert.Equal(10.5f, host.scene.player.moveSpeed);
		Assert.True(host.scene.player.trailParticles.colorOverLifetime.enabled);
		Assert.NotEqual(rest, host.scene.camera.transform.localPosition);
		Assert.True(host.scene.game.scoreMult > 0);
		// 7 seconds lets the meter drain, so the speed, trail, meter and camera all return to
		// their rest values.
		host.Do("wait 7");
		Assert.Equal(7.5f, host.scene.player.moveSpeed);
		Assert.False(host.scene.player.trailParticles.colorOverLifetime.enabled);
		Assert.Equal(0f, host.scene.gui.bonusFill.fillAmount);
		Assert.Equal(rest, host.scene.camera.transform.localPosition);
		Assert.False(torpedo.activeSelf);
	}

	[Fact]
	public void HitScoreIsCountedOnceAPairWithTheMultiplier()
	{
		Host host = Play.Launch();
		host.Do("tap");
		host.scene.game.scoreMult = 2;
		// The two calls together give 36, not twice one call's score; with scoreMult 2 this
		// differs from the 20 of a single collision above.
		host.scene.game.AddScoreHazardOnHit(10);
		host.scene.game.AddScoreHazardOnHit(10);
		Assert.Equal(36, host.scene.game.finalScore);
		host.scene.game.SpawnToken(new Vector3(20f, 0f, 0f));
		// The second spawn at the same point adds no coin.
		host.scene.game.SpawnToken(new Vector3(20f, 0f, 0f));
		Assert.Equal(1, Play.Active(host.scene.coins));
	}

	[Fact]
	public void ACoinFlownThroughAddsOneAndTorpedoesPassPickups()
	{
		Host host = Play.Launch();
		GameObject coin = host.scene.coins.GetFree();
		coin.transform.position = host.scene.ship.transform.position + new Vector3(0f, 3f, 0f);
		coin.SetActive(true);
		// The torpedo starts 0.5 units from the coin, so it crosses the coin's path.
		GameObject torpedo = Play.Torpedo(host, coin.transform.position + new Vector3(0.5f, 0f, 0f), 0f);
		// Frames run one at a time until the coin is counted, so the count's pop-up scale can be
		// seen before it settles.
		while (host.scene.gui.tokenScoreText.text == "0")
			Engine.Frame();
		Engine.Frame();
		Assert.True(host.scene.gui.tokenScoreText.rectTransform.localScale.x > 1f);
		Assert.Equal("1", host.scene.gui.tokenScoreText.text);
		Assert.False(coin.activeSelf);
		Assert.Equal(1, Play.Active(host.scene.game.coinEffect));
		// The torpedo is still active and nothing exploded, so torpedoes pass through pickups.
		Assert.True(torpedo.activeSelf);
		Assert.Equal(0, Play.Active(host.scene.explosions));
		host.Do("wait 0.3");
		// After 0.3 seconds the scale is back to 1 within 3 decimal places.
		Assert.Equal(1f, host.scene.gui.tokenScoreText.rectTransform.localScale.x, 3);
	}

	[Fact]
	public void AShieldPickedUpTakesTheNextHit()
	{
		Host host = Play.Launch();
		host.Do("tap");
		GameObject shield = host.scene.shields.GetFree();
		// The shield is placed 2 units above the ship and picked up within 0.4 seconds.
		shield.transform.position = host.scene.ship.transform.position + new Vector3(0f, 2f, 0f);
		shield.SetActive(true);
		host.Do("wait 0.4");
		Assert.True(host.scene.player.isShieldActive);
		Assert.False(shield.activeSelf);
		Play.Crash(host);
		// The first crash uses up the shield and its particles, and the ship survives; the second
		// crash destroys it.
		Assert.True(host.scene.ship.activeSelf);
		Assert.False(host.scene.player.isShieldActive || host.scene.player.shieldParticles.activeSelf);
		Play.Crash(host);
		Assert.False(host.scene.ship.activeSelf);
	}
}
