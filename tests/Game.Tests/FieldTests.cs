// Start and save, and the field: one test for each thing the player does, then the rules they rest on
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class FieldTests
{
	// ボタンを押して 0.5 秒待つ
	static void Click(Game g, string name) => g.Do("click " + name, "wait 0.5");

	/// <summary>
	/// The player's cell as one (x, y) pair, so a test compares a position in a single assert.
	/// </summary>
	static (int, int) Cell => (Data.PosX, Data.PosY);

	// the terrain tile drawn at map cell x,y (null when it is outside the view)
	static string Tile(int x, int y) => Host.SceneObjects.Select(o => o.GetComponent<MapController>())
		.FirstOrDefault(m => m != null && m.gameObject.activeInHierarchy && m.layer == 0 && m.x == x && m.y == y)?.mySpriteRenderer.sprite.name;

	[Fact]
	public void NewGame_OpeningEndsOnFieldAndIsSaved()
	{
		using (Game g = new Game())
		{
			g.Do("wait 3");
			Assert.Equal("……目を覚ますと、見知らぬ草原にいた。", g.Message);
			g.Do("tap", "wait 1.5");
			Assert.Equal("失くした記憶――ココロを探す旅が始まる。", g.Message);
			g.Do("tap", "wait 1.5");
			Assert.Equal("フリックで移動できる。\n街では買物・会話・休憩ができる。", g.Message);
			// No save file exists while the opening messages show; it appears only once the last
			// tap reaches the field.
			Assert.False(File.Exists(g.Prefs));
			g.Do("tap", "wait 1.5");
			Assert.Equal(STATE.FIELD, Data.is_state);
			Assert.Equal((46, 2), Cell);
			// New-game values: HP and MP at 50 of 50, and 200 gold.
			Assert.Equal((50, 50, 50, 50, 200u), (Data.sd.hp, Data.sd.maxhp, Data.sd.mp, Data.sd.maxmp, Data.sd.gold));
			Assert.True(File.Exists(g.Prefs));
		}
	}

	[Fact]
	public void Continue_ResumesAtSavedCellWithGoldAndEquipment()
	{
		using (Game g = new Game())
		{
			g.ToField();
			g.Walk("down right*2 down*2");   // 48,5 のお金
			// Copied to an array before the restart, so the compare is against the values held
			// before it.
			byte[] equip = Data.sd.equip.ToArray();
			// The last step landed on 48,5 and picked up its 42 gold, so the save holds that cell
			// and 200 + 42 = 242 gold.
			Game g2 = g.Restart();
			g2.Do("wait 2");
			Assert.Equal("冒険を再開します。", g2.Message);
			// The 8-second wait lets the resumed game reach the field.
			g2.Do("wait 8");
			Assert.Equal(STATE.FIELD, Data.is_state);
			Assert.Equal((48, 5, 242u), (Data.PosX, Data.PosY, Data.sd.gold));
			Assert.Equal(equip, Data.sd.equip);
		}
	}

	[Fact]
	public void EndingSeen_EpiloguePlaysOnceAtStart()
	{
		using (Game g = new Game())
		{
			g.ToField();
			Data.SetFlag(8346);   // the story's last row; the next step saves it
			g.Walk("right");
			Game g2 = g.Restart();
			g2.Do("wait 5");
			Assert.Equal("おかえりなさい。ココロは、ちゃんと戻ってきたのね。", g2.Message);
			g2.Do("tap", "wait 2");
			Assert.Equal("――物語はひとまず幕を閉じた。冒険はまだ続けられる。", g2.Message);
			g2.Do("tap", "wait 2");
			Assert.Equal(STATE.FIELD, Data.is_state);
			// A third start from the same save shows the usual resume message, so the epilogue
			// played only once.
			Game g3 = g.Restart();
			g3.Do("wait 2");
			Assert.Equal("冒険を再開します。", g3.Message);
		}
	}

	[Fact]
	public void Flick_MovesOneCell_CliffRefuses_FirstVisitCounts()
	{
		using (Game g = new Game())
		{
			g.ToField();
			g.Walk("up");
			// Up from 46,2 is refused: the cell and the move counter stay unchanged.
			Assert.Equal((46, 2, 0), (Data.PosX, Data.PosY, Data.sd.move_num));
			g.Walk("right");
			// The first visit to 47,2 raises move_num to 1 and stores the cell as mapx, mapy.
			Assert.Equal((47, 2, 1), (Data.PosX, Data.PosY, Data.sd.move_num));
			Assert.Equal((47, 2), (Data.sd.mapx, Data.sd.mapy));
			g.Walk("left");
			// Stepping back onto the start cell does not count again.
			Assert.Equal((46, 2, 1), (Data.PosX, Data.PosY, Data.sd.move_num));
			Click(g, "sword_button");
			// The sword menu's status text shows the visit count.
			Assert.Contains("踏破数：1", g.Text("status_message"));
		}
	}

	// off the map the flag of 64,3 would land on cell 0,4
	[Fact]
	public void MapEdge_RefusesLikeACliff()
	{
		using (Game g = new Game())
		{
			g.ToField();
			g.Walk("down right*18");
			// One down and 18 right from 46,2 would end on 64,3, but the walk stops at 62,3.
			Assert.Equal((62, 3), Cell);
			// Flags are indexed x + 64 × y, so 64,3 gives 64 + 192 = 256, the same index as 0 + 4
			// × 64; that flag staying 0 shows no step landed past the edge.
			Assert.Equal(0, Data.GetFlag(0 + 4 * 64));
		}
	}

	[Fact]
	public void TooWeak_BattleCellRefused()
	{
		using (Game g = new Game())
		{
			g.ToField();
			Data.sd.hp = 7;   // under 15% of 50
			g.Walk("down*3");
			// The third step, onto the battle cell 46,5, is refused, leaving the player on 46,4.
			Assert.Equal((46, 4), Cell);
			Assert.Equal("体力が足りません", g.Message);
		}
	}

	[Fact]
	public void TooWeak_ChainAndStrongCellsRefusedToo_FifteenPercentFights()
	{
		using (Game g = new Game())
		{
			g.ToField();
			Data.sd.hp = 7;
			g.Walk("down right*4 down");
			Assert.Equal(("体力が足りません", (50, 3)), (g.Message, Cell));   // chain 386
			g.Walk("right*6 down");
			Assert.Equal(("体力が足りません", (56, 3)), (g.Message, Cell));   // strong 387
			// 15 percent of 50 is 7.5, so 7 HP is refused and 8 HP lets the step onto 56,4 start a
			// battle.
			Data.sd.hp = 8;
			g.Walk("down");
			Assert.Equal(((56, 4), STATE.BATTLE_START), (Cell, Data.is_state));
		}
	}

	// seed 10 draws the icons over the unvisited zone cells of SetMapChipSUB's pass; a stepped one shows its zone again
	[Fact]
	public void BonusCells_PayGoldHpMp()
	{
		using (Game g = new Game())
		{
			g.ToField();
			Data.sd.hp = Data.sd.mp = 20;
			// Before the step, layer2 shows icon chip 417 at 48,5 while layer2_old keeps the zone
			// chip 450.
			Assert.Equal((417, 450), (Data.mapdata.layer2.Get(48, 5), Data.mapdata.layer2_old.Get(48, 5)));
			g.Walk("down right*2 down*2");
			Assert.Equal(("お金を42入手した", 242u), (g.Message, Data.sd.gold));
			// Once stepped on, layer2 shows the zone chip again.
			Assert.Equal(450, Data.mapdata.layer2.Get(48, 5));
			g.Walk("up*2 left*6 down*2");
			// HP goes from 20 to 28 with the 8 recovered.
			Assert.Equal(("ＨＰが8回復した", 28), (g.Message, Data.sd.hp));
			g.Walk("up*2 left*4");
			g.Do("flick down");   // 宝石は左上の宝石の欄へ飛ぶ
			Assert.True(Data.Eff.Single(e => e != null && e.gameObject.activeSelf && e.movetype == EFF_MOVE.GEM_GET).transform.position.x < Camera.main.transform.position.x);
			// MP goes from 20 to 32 with the 12 recovered.
			Assert.Equal(("ＭＰが12回復した", 32), (g.Message, Data.sd.mp));
		}
	}

	[Fact]
	public void MapView_ShadesTiles_Recycles_FollowsPlayer_Regenerates()
	{
		using (Game g = new Game())
		{
			g.ToField();
			// From the start cell, 54,3 lies outside the drawn view.
			Assert.Null(Tile(54, 3));
			g.Walk("down right*3");
			Assert.Equal("worldmap_0", Tile(49, 3));     // visited
			Assert.Equal("worldmap_512", Tile(50, 3));   // unvisited
			Assert.Equal("worldmap_18", Tile(49, 1));    // cliff beside visited cells
			Assert.Equal("worldmap_530", Tile(53, 1));   // cliff far from them
			Assert.NotNull(Tile(54, 3));
			// The camera follows the player's column at 16 units a cell: 49 × 16 = 784, within 1.
			Assert.Equal(49 * 16, Camera.main.transform.position.x, 1f);
			Data.sd.hp = Data.sd.mp = 20;
			// Moving the stored time back one minute gives, at 30 s a point, 2 points each: HP and
			// MP go from 20 to 22.
			Data.sd.time -= TimeSpan.FromMinutes(1).Ticks;   // a minute of real time: 30 s a point
			g.Do("wait 0.1");
			Assert.Equal((22, 22), (Data.sd.hp, Data.sd.mp));
		}
	}

	[Fact]
	public void ReturnToBase_OnlyAwayFromTownWithBaseSet()
	{
		using (Game g = new Game())
		{
			g.ToField();
			Click(g, "zoom_button");
			// On the start cell, before any town has been reached, return is refused.
			Assert.Equal("今は利用できない", g.Message);
			g.Walk("down*2");
			Click(g, "zoom_button");
			// Inside the town at 46,4 it is refused too.
			Assert.Equal("今は利用できない", g.Message);
			g.Walk("right");
			Click(g, "zoom_button");
			g.Do("wait 4");
			// One step away from the town it brings the player back to 46,4.
			Assert.Equal((46, 4), Cell);
			Assert.Equal(STATE.FIELD, Data.is_state);
		}
	}

	[Fact]
	public void Warp_NeedsTwoVisitedPoints()
	{
		using (Game g = new Game())
		{
			g.ToField();
			g.Do("click sub_menu_base", "wait 1", "click sub_menu_soul", "wait 1", "click zoom_button", "wait 1");   // 閉じたソウル画面は L/R を取らない
			g.Walk("down right*3 down");
			// The walk ends on the warp cell 49,4.
			Assert.Equal("他の場所へワープできる", g.Message);
			Click(g, "Right_button");
			// With only one visited warp point, the Right button does nothing and the player
			// stays.
			Assert.Equal(("今は作動しない", (49, 4)), (g.Message, Cell));
			g.Walk("up right*4 down");
			Click(g, "Right_button");
			// After visiting a second warp cell at 53,4, the Right button moves the player to 49,4
			// and shows that point's name.
			Assert.Equal(("東の祠", (49, 4)), (g.Message, Cell));
		}
	}

	[Fact]
	public void Crystal_ZoneExplored_BreaksAndSetsBossMode()
	{
		using (Game g = new Game())
		{
			g.ToField();
			g.Walk("down right*5 down");
			// The crystal at 51,4 does nothing while a zone 3 cell is still unvisited.
			Assert.Equal("今は何も起きない", g.Message);
			g.Walk("up right down");   // ゾーン3の残りの一マス
			// The battle on that last cell is broken with Delete, and holding LeftControl runs its
			// results through.
			g.Do("wait 2", "key Delete", "hold LeftControl 4", "wait 3");
			// Left from 52,4 steps back onto the crystal at 51,4.
			g.Walk("left");
			Assert.Equal("マップ上のアイコンが更新", g.Message);
			Assert.Equal(1u, Data.sd.crystal_num);
			g.Do("wait 3");
			// Stepping off and back on the crystal cell starts a battle with is_Boss set to 2.
			g.Walk("up down");
			Assert.Equal(STATE.BATTLE_START, Data.is_state);
			Assert.Equal(2, Data.eventroot.is_Boss);
		}
	}

	[Fact]
	public void Story_NeedsKokoro()
	{
		using (Game g = new Game())
		{
			g.ToField();
			g.Walk("down left*4 up");
			// The step up to 42,2 is refused for lack of one kokoro, leaving the player on 42,3.
			Assert.Equal(("ココロが1足りない", (42, 3)), (g.Message, Cell));
			g.Walk("right*2 up");
			// The event at 44,2 is tapped through to gain the kokoro, raising event_num to 1.
			g.Do("wait 3", "tap", "wait 2", "tap", "wait 2");
			Assert.Equal("ココロを１つ手に入れた", g.Message);
			Assert.Equal(1, Data.sd.event_num);
			g.Walk("left*2");
			g.Do("wait 4");
			// With the kokoro, the step onto 42,2 now plays its story.
			Assert.Equal("……この景色、見覚えがある。", g.Message);
			g.Do("tap", "wait 5", "tap", "wait 5", "tap", "wait 5");
			Assert.Equal(STATE.FIELD, Data.is_state);
			Assert.Equal(1, Data.GetFlag(8346));
		}
	}

	[Fact]
	public void TreasureAndTalk_ItemsFacesAndPrompt()
	{
		using (Game g = new Game())
		{
			g.ToField();
			// The chest at 44,4 gives an armour piece, counted in item[126].
			g.Walk("down*2 left*2");
			Assert.StartsWith("【防具：鎖かたびら】 を入手した", g.Message);
			Assert.Equal(1, Data.sd.item[126]);
			g.Do("wait 1", "tap", "wait 1.5");
			g.Walk("up left*4 up");
			// The chest at 40,2 only shows its message.
			Assert.Equal("古びた宝箱がある。\n中は空っぽだ……", g.Message);
			g.Walk("down left*2 up");
			Assert.Equal("旅人が倒れている。\n「水を……水をくれ……」", g.Message);
			g.Do("wait 1", "tap", "wait 1.5");
			g.Walk("down right*4 down");
			// In the town at 42,4 the second talk entry offers item 168, given once YES is
			// clicked.
			Click(g, "talk_button");
			Click(g, "list 1");
			Assert.Equal("旅のお守りに、これをどうぞ。", g.Message);
			g.Do("wait 4", "tap", "wait 5");
			Assert.Equal("受け取りますか？", g.Message);
			g.Do("click YES_button", "wait 1.5");
			Assert.StartsWith("【防具：鉄兜】 を入手した", g.Message);
			Assert.Equal(1, Data.sd.item[168]);
		}
	}

	[Fact]
	public void TreasureOwned_GivesShard_PromptNo_GivesNothing()
	{
		using (Game g = new Game())
		{
			g.ToField();
			// Owning item 126 already makes the chest give one of four shards instead, and the
			// count stays at 1.
			Data.sd.item[126] = 1;
			g.Walk("down*2 left*2");
			Assert.Matches("^【素材：(命|魔力|力|守り)のかけら】 を入手した", g.Message);
			Assert.Equal(1, Data.sd.item[126]);
			g.Do("wait 1", "tap", "wait 1.5");
			g.Walk("up left*2 down");
			Click(g, "talk_button");
			Click(g, "list 1");
			// NO at the prompt leaves item 168 at 0 and returns to the field.
			g.Do("wait 4", "tap", "wait 5", "click NO_button", "wait 3");
			Assert.Equal((0, STATE.FIELD), (Data.sd.item[168], Data.is_state));
		}
	}
}
