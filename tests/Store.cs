/*
 * Drives the game through a test host to check the store: buying a ship deducts its price from the
 * coin count, unlocks and selects it, and that survives a restart. The second test checks when the
 * store's coins button is shown. Every step goes through host commands, so each assertion reads
 * state after the command has run.
 */
using UnityEngine;
using Xunit;

public class StoreTests
{
	[Fact]
	public void BuyingAShipSpendsItsPriceAndTheShipIsKept()
	{
		Host host = Play.Launch();
		// 120 coins cover ship 1's price of 50 and leave 70, which must be too few for ship 2.
		host.scene.game.AddTokenScore(120);
		host.Do("store");
		Shippy[] ships = host.scene.store.shipz;
		Assert.True(Play.Shown(host.scene.gui.AdPlusBonusObj));
		// A locked ship is drawn at half alpha with its price shown.
		Assert.Equal((false, 0.5f, "50"), (ships[1].unlocked, ships[1].artImg.color.a, ships[1].priceTxt.text));
		Assert.True(ships[0].selectedImg.gameObject.activeSelf);

		host.Do("buy 1");
		// 120 - 50 = 70 coins remain.
		Assert.Equal("70", host.scene.gui.tokenScoreText.text);
		Assert.Equal((true, 1f, false), (ships[1].unlocked, ships[1].artImg.color.a, ships[1].priceTxt.gameObject.activeSelf));
		Assert.True(ships[1].obj.activeSelf && !ships[0].obj.activeSelf && ships[1].selectedImg.gameObject.activeSelf);

		// Too few coins change nothing.
		host.Do("buy 2");
		Assert.Equal("70", host.scene.gui.tokenScoreText.text);
		Assert.False(ships[2].unlocked || ships[2].obj.activeSelf);
		Assert.True(ships[1].obj.activeSelf);

		// An owned ship is selected.
		host.Do("buy 0");
		Assert.True(ships[0].obj.activeSelf && !ships[1].obj.activeSelf);
		host.Do("key escape");
		Assert.False(Play.Shown(host.scene.store.RootUI));

		// The restart must keep the coin count, the unlocked ships and the selected ship.
		host = Play.Restart(host);
		ships = host.scene.store.shipz;
		Assert.Equal("70", host.scene.gui.tokenScoreText.text);
		Assert.True(ships[0].obj.activeSelf);
		host.Do("store");
		Assert.True(ships[1].unlocked && !ships[2].unlocked);
		Assert.True(ships[0].selectedImg.gameObject.activeSelf && !ships[1].selectedImg.gameObject.activeSelf);
		host.Do("close");
		Assert.False(Play.Shown(host.scene.store.RootUI));
	}

	[Fact]
	public void TheCoinsButtonShowsOnlyWithAVideoReady()
	{
		Host host = Play.Launch();
		host.Do("store");
		host.Do("coins");
		// Pressing coins hides the button, and it stays hidden until skip is sent.
		Assert.False(Play.Shown(host.scene.gui.AdPlusBonusObj));
		host.Do("close");
		host.Do("store");
		Assert.False(Play.Shown(host.scene.gui.AdPlusBonusObj));
		host.Do("skip");
		host.Do("close");
		host.Do("store");
		Assert.True(Play.Shown(host.scene.gui.AdPlusBonusObj));
		// No coins are granted along the way.
		Assert.Equal("0", host.scene.gui.tokenScoreText.text);
	}
}
