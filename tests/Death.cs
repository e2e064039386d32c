/*
 * Drives runs through the host to their end and checks what follows a death: the slow-motion
 * second-chance menu and its countdown, revival by a rewarded video watched or closed early, and
 * the death menu with best score, coin bonus, doubling by video and a banner on the fifth death.
 * Each test starts from Play.Launch, so its preferences sit in a fresh file, and Play.Crash ends a
 * run by putting a torpedo on the ship.
 */
using admob;
using UnityEngine;
using Xunit;

public class DeathTests
{
	[Fact]
	public void TheSecondChanceRunsOutInSlowMotionIntoTheDeathMenu()
	{
		Host host = Play.Launch();
		host.Do("tap");
		// The score is set by hand so the bonus asserts below have a known input: 250 points give
		// "+2" coins and a stored tokenScore of 2.
		host.scene.game.finalScore = 250;
		Play.Crash(host);
		GUIManager gui = host.scene.gui;
		Assert.True(Play.Shown(gui.secondShanceMenu));
		// While the second-chance menu is up, the game runs at a quarter speed.
		Assert.Equal(0.25f, Time.timeScale);
		host.Do("wait 0.1");
		Assert.NotEqual(1f, gui.heartImage.rectTransform.localScale.x);
		// 0.05 from Crash plus 0.1 plus 2.4 puts the countdown at about 2.55 seconds, where the
		// fill is expected near half.
		host.Do("wait 2.4");
		Assert.InRange(gui.cooldownSecondChance.fillAmount, 0.45f, 0.55f);
		Assert.Equal("Pause", GUI.drawn[0]);
		// 5.25 seconds after the crash in all, the countdown has run out.
		host.Do("wait 2.7");
		Assert.False(Play.Shown(gui.secondShanceMenu));
		Assert.True(Play.Shown(gui.deathMenu));
		Assert.Equal(1f, Time.timeScale);
		// Reaching the death menu shows exactly one interstitial.
		Assert.Equal(1, Admob.Instance().interstitialsShown);
		int best = host.scene.game.finalScore;
		Assert.Equal(best, ZPlayerPrefs.GetInt("bestScore"));
		Assert.Equal("" + best, gui.bestScore.text);
		Assert.Equal("+2", gui.bonusCoinz.text);
		Assert.Equal(2, ZPlayerPrefs.GetInt("tokenScore"));
		Assert.True(Play.Shown(gui.AdX2BonusObj));

		// A lower score keeps the best, and under 100 points there is no bonus.
		host.Do("menu");
		host.Do("tap");
		Play.Crash(host);
		// 5.5 seconds outlasts the 5.25 that closed the second-chance menu in the first run.
		host.Do("wait 5.5");
		Assert.True(Play.Shown(gui.deathMenu));
		Assert.Equal(best, ZPlayerPrefs.GetInt("bestScore"));
		Assert.False(Play.Shown(gui.bonusCoinPanel) || Play.Shown(gui.AdX2BonusObj));
		// Still 2: the second run added no coins.
		Assert.Equal("2", gui.tokenScoreText.text);
	}

	[Fact]
	public void ARevivalWatchedToItsEndGoesOnInvincible()
	{
		Host host = Play.Launch();
		host.Do("tap");
		Play.Crash(host);
		host.Do("revive");
		Assert.False(Play.Shown(host.scene.gui.secondShanceMenu));
		// The game stays frozen while the rewarded video is open.
		Assert.Equal(0f, Time.timeScale);
		host.Do("watch");
		Assert.Equal(1f, Time.timeScale);
		Assert.True(host.scene.ship.activeSelf && host.scene.player.invincibleParticles.activeSelf);
		// Still invincible, so this hit leaves the ship active; after 3 more seconds the
		// invincibility ends.
		Play.Crash(host);
		Assert.True(host.scene.ship.activeSelf);
		host.Do("wait 3");
		Assert.False(host.scene.player.invincibleParticles.activeSelf);
		Assert.True(host.scene.gui.scoreText.text != "0");

		// The chance is used: the next death goes straight to the death menu.
		Play.Crash(host);
		Assert.True(Play.Shown(host.scene.gui.deathMenu));
	}

	[Fact]
	public void ARevivalClosedEarlyEndsInTheDeathMenu()
	{
		Host host = Play.Launch();
		host.Do("tap");
		Play.Crash(host);
		host.Do("revive");
		// Closing the video unwatched removes the ship at once; the death menu follows within 0.2
		// seconds.
		host.Do("skip");
		Assert.False(host.scene.ship.activeSelf);
		host.Do("wait 0.2");
		Assert.True(Play.Shown(host.scene.gui.deathMenu));
	}

	[Fact]
	public void VideosDoubleTheDeathBonusAndGiveStoreCoins()
	{
		Host host = Play.Launch();
		host.Do("tap");
		host.scene.game.finalScore = 250;
		Play.Crash(host);
		host.Do("wait 5.5");
		// Asking for the doubling hides its button; the watched video then turns the "+2" bonus
		// into "+4".
		host.Do("x2");
		Assert.False(Play.Shown(host.scene.gui.AdX2BonusObj));
		host.Do("watch");
		Assert.Equal("+4", host.scene.gui.bonusCoinz.text);
		Assert.Equal("4", host.scene.gui.tokenScoreText.text);

		host.Do("menu");
		host.Do("store");
		host.Do("coins");
		host.Do("watch");
		// 4 coins from the doubled bonus plus 20 from the store's video make 24.
		Assert.Equal(24, ZPlayerPrefs.GetInt("tokenScore"));
	}

	[Fact]
	public void TheFifthDeathShowsABanner()
	{
		Host host = Play.Launch();
		// The banner is checked before each death, so it must still be null after four deaths and
		// appear only after the fifth.
		for (int death = 1; death <= 5; death++)
		{
			Assert.Null(Admob.Instance().banner);
			host.Do("tap");
			Play.Crash(host);
			host.Do("wait 5.5");
			Assert.True(Play.Shown(host.scene.gui.deathMenu));
			host.Do("menu");
		}
		Assert.Equal("defaultBanner", Admob.Instance().banner);
	}
}
