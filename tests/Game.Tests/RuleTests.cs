// The rules that the game rests on, in the game's own missing classes: STATE order, Sound, TMXLoader
using System.Linq;
using UnityEngine;
using Xunit;

public class RuleTests
{
	[Fact]
	public void MenuAndEventStatesFreezeTheFieldWhileFieldMoves()
	{
		using (Game g = new Game())
		{
			g.ToField();
			// NORMAL and FIELD are the same state value.
			Assert.Equal(STATE.NORMAL, STATE.FIELD);
			g.Do("click sword_button", "wait 1");
			Assert.Equal(STATE.MENU_1, Data.is_state);
			g.Do("flick right", "wait 0.8");
			// With the sword menu open the state is MENU_1, and the flick leaves the player on
			// 46,2.
			Assert.Equal((46, 2), (Data.PosX, Data.PosY));

			g.Do("click sword_button", "wait 1");
			Assert.Equal(STATE.FIELD, Data.is_state);
			g.Do("flick right", "wait 0.8");
			// Closing the menu returns to FIELD, and the same flick now moves one cell.
			Assert.Equal((47, 2), (Data.PosX, Data.PosY));
		}
	}

	[Fact]
	public void BgmFadesOutThenPlaysTheNextKeyOrSilence()
	{
		using (Game g = new Game())
		{
			g.ToField();
			Sound.PlayBgm("field");
			Sound.StopBgm_Fade(1f, "battle01");
			g.Do("wait 0.5");
			// Half a second into a 1-second fade, NowBgm still names the old track; after 1.2 s it
			// names the next key.
			Assert.Equal("field", Sound.NowBgm);
			g.Do("wait 0.7");
			Assert.Equal("battle01", Sound.NowBgm);

			Sound.StopBgm_Fade(0.5f, "0");
			g.Do("wait 0.7");
			Assert.Equal("0", Sound.NowBgm);
			Sound.PlaySe("no");
		}
	}

	[Fact]
	public void MapIsReadFromTheTmxAndShownAroundTheCamera()
	{
		using (Game g = new Game())
		{
			TMXLoader map = Data.mapdata;
			Assert.Equal(19, map.layer.Get(46, 1));
			Assert.Equal(1, map.layer.Get(46, 2));
			Assert.Equal(449, map.layer2_old.Get(46, 4));   // the town stands on its zone's chip
			// Get outside the 64-cell width, at x -1 or 64, returns 0.
			Assert.Equal(0, map.layer.Get(-1, 2));
			Assert.Equal(0, map.layer.Get(64, 2));

			MapController[] tiles = Data.map.GetComponentsInChildren<MapController>();
			// Two tiles per view cell, one for each of layers 0 and 1.
			Assert.Equal(Data.MAP_NUM_X * Data.MAP_NUM_Y * 2, tiles.Length);
			Assert.Contains(tiles, t => t.x == 46 && t.y == 2 && t.layer == 0);
		}
	}

	[Fact]
	public void SteppedCellReturnsToItsPristineObject()
	{
		using (Game g = new Game())
		{
			g.ToField();
			Data.mapdata.layer2.Set(47, 2, 424);
			Data.mapdata.update_chip();
			MapController tile = Data.map.GetComponentsInChildren<MapController>().First(t => t.x == 47 && t.y == 2 && t.layer == 1);
			// A stored layer2 value of 424 shows as chip 423 on the layer-1 tile, one less.
			Assert.Equal(423, tile.mapchip);

			Data.mapdata.update_chip_this(47, 2);
			Assert.Equal(Data.mapdata.layer2_old.Get(47, 2), Data.mapdata.layer2.Get(47, 2));
			// update_chip_this copies layer2_old back into layer2, and the tile gets chip -1 with
			// its renderer turned off.
			Assert.Equal(-1, tile.mapchip);
			Assert.False(tile.mySpriteRenderer.enabled);
		}
	}
}
