// Towns (arrival, shop, talk, inn, training office) and the menus
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class TownTests
{
	// ボタンを押して表示が落ち着くのを待ち、メッセージを返す
	static string Click(Game g, string name, float wait = 1)
	{
		// InvariantCulture keeps the decimal point a dot, so 0.5 becomes "wait 0.5" on any
		// machine.
		g.Do("click " + name, "wait " + wait.ToString(System.Globalization.CultureInfo.InvariantCulture));
		return g.Message;
	}

	/// <summary>
	/// Counts active scene objects that pass the given test.
	/// </summary>
	static int Active(Func<GameObject, bool> which) => Host.SceneObjects.Count(o => o != null && o.activeInHierarchy && which(o));
	/// <summary>
	/// The entries are the active children of the list menu.
	/// </summary>
	static int ListEntries() => Active(o => o.transform.parent == Scene.ListMenu.transform);
	static int Slots() => Scene.Slots.Count(s => s.activeInHierarchy);
	/// <summary>
	/// Volume of the AudioSource on the object named "Sound".
	/// </summary>
	static float Volume() => Host.SceneObjects.First(o => o.name == "Sound").GetComponent<AudioSource>().volume;

	[Fact]
	public void ArrivingInTownOpensItsMenuAndSetsTheBase()
	{
		using (Game g = new Game())
		{
			g.ToField();
			g.Walk("down", "down");
			Assert.Equal("買物・会話・休憩ができます", g.Message);
			Assert.Equal(1, Active(o => o.name == "town_base"));
			// Arriving stores the town cell 46,4 as the base in mapx_cp, mapy_cp.
			Assert.Equal((46, 4), (Data.sd.mapx_cp, Data.sd.mapy_cp));
		}
	}

	[Fact]
	public void ShopSellsOnceAndRefusesWhenShort()
	{
		using (Game g = new Game())
		{
			g.ToField();
			g.Walk("down", "down");
			Click(g, "shop_button");
			// This town's shop lists six entries.
			Assert.Equal(6, ListEntries());
			Assert.Equal("買いました", Click(g, "list 0", 0.5f));
			// The first entry costs 13: 200 - 13 = 187, and item 22 is owned once.
			Assert.Equal(187u, Data.sd.gold);
			Assert.Equal(1, Data.sd.item[22]);
			// A second purchase of the same entry is refused as sold out.
			Assert.Equal("売り切れです", Click(g, "list 0", 0.5f));
			Assert.Equal("お金が足りません", Click(g, "list 5", 0.5f));
			// Entry 5 costs more than 187, and the refusal leaves gold unchanged.
			Assert.Equal(187u, Data.sd.gold);
			// 旗で開く店がまだない街 42,4：店ボタンは何もせず、他のメニューは開ける
			Click(g, "shop_button");
			// The shop event for column 42 gets GET_FLAG 1 before walking there.
			Data.csv_ev[Array.FindIndex(Data.csv_ev, e => e.TYPE == 'S' && e.X_CHIP == 42)].GET_FLAG = 1;
			// Up, four left and down reach the town at 42,4.
			g.Walk("up left*4 down");
			Click(g, "shop_button");
			// The shop button there opens nothing, yet the weapon menu still opens.
			Assert.Equal("武器を変更します", Click(g, "sword_button"));
			g.Restart();
			// The asserts after Restart read the values the new session loads from the same save.
			Assert.Equal(187u, Data.sd.gold);
			Assert.Equal(1, Data.sd.item[22]);
		}
	}

	[Fact]
	public void TalkListsQuestGoalsOrTheTownsConversations()
	{
		using (Game g = new Game())
		{
			g.ToField();
			g.Walk("down", "down");
			// Five defeats are set before the goals are listed.
			Data.sd.break_num = 5;
			Click(g, "talk_button");
			Assert.Equal(5, ListEntries());
			Assert.Equal("足りない", Click(g, "list 0", 0.5f));
			// The first goal is short, the fourth is met, and its reward takes gold from 200 to
			// 660.
			Assert.Equal("達成した！！", Click(g, "list 3", 0.5f));
			Assert.Equal(660u, Data.sd.gold);
			Click(g, "talk_button");
			g.Walk("up", "left", "left", "left", "left", "down");
			Click(g, "shop_button");
			// Back at 42,4, the flagged shop now lists five entries.
			Assert.Equal(5, ListEntries());
			Click(g, "shop_button");
			Click(g, "talk_button");
			// Talk here lists the town's two conversations.
			Assert.Equal(2, ListEntries());
			Assert.Equal("よく来たな、旅の者よ。", Click(g, "list 0"));
		}
	}

	[Fact]
	public void InnRestsForItsPriceOnlyWhenAccepted()
	{
		using (Game g = new Game())
		{
			g.ToField();
			g.Walk("down", "down");
			Data.sd.hp = 10;
			Data.sd.mp = 5;
			Assert.StartsWith("60Gで休憩しますか？", Click(g, "inn_button"));
			Click(g, "NO_button", 2);
			// NO leaves gold, HP and MP as they were.
			Assert.Equal((200u, 10, 5), (Data.sd.gold, Data.sd.hp, Data.sd.mp));
			Click(g, "inn_button");
			// All 4096 layer2 chips of the 64 × 64 map, row by row: i % 64 is x and i / 64 is y.
			short[] Icons() => Enumerable.Range(0, 4096).Select(i => Data.mapdata.layer2.Get(i % 64, i / 64)).ToArray();
			short[] icons = Icons();
			Assert.Equal("マップアイコンが更新", Click(g, "YES_button", 0.5f));
			// Resting costs 60, so 200 - 60 = 140, and HP and MP return to their maximum of 50.
			Assert.Equal((140u, 50, 50), (Data.sd.gold, Data.sd.hp, Data.sd.mp));
			// The rest also changes some map icons.
			Assert.NotEqual(icons, Icons());
			g.Do("wait 3");
			Data.sd.gold = 59;
			// With 59 gold, one short of the 60 price, the inn only names the price and gold stays
			// at 59.
			Assert.Equal("休憩には60G必要です", Click(g, "inn_button"));
			Assert.Equal(59u, Data.sd.gold);
		}
	}

	// 支援機: 体力不足で拒まれた一歩 (3)、踏破30以上でボーナスマス (2)、長い時間の後 (1) に宿ボタンで受け取る
	[Fact]
	public void SupportBonusesArriveByTheirTriggersAndPayAtTheInn()
	{
		using (Game g = new Game())
		{
			g.ToField();
			// Each bonus time is set back from this one reading of the clock.
			long now = DateTime.Now.Ticks;
			Data.sd.move_num = 30;
			Data.sd.hp = 5;
			Data.sd.inn_time = now - TimeSpan.TicksPerHour;
			g.Walk("down", "down", "down");
			// HP 5 is under 15 percent of 50, so the third step is refused and the player stays in
			// town.
			Assert.Equal((46, 4), (Data.PosX, Data.PosY));
			Assert.Equal("HP/MP/バーストが回復した", Click(g, "inn_button"));
			// The support rest restores HP to 50 without taking gold.
			Assert.Equal((200u, 50), (Data.sd.gold, Data.sd.hp));

			Data.sd.sub_time = now - TimeSpan.TicksPerMinute * 5;
			// Two right and one down reach the bonus cell 48,5, the trigger that applies once
			// move_num is 30 or more.
			g.Walk("right", "right", "down");   // 48,5 のお金
			uint gold = Data.sd.gold;
			Assert.Equal("お金を60G 入手した", Click(g, "inn_button"));
			Assert.Equal(gold + 60, Data.sd.gold);

			Data.sd.neko_time = now - TimeSpan.TicksPerHour * 2;
			// One step up to 48,4, with neko_time two hours back.
			g.Walk("up");
			gold = Data.sd.gold;
			Assert.Equal("お金を151G 拾ってきた！", Click(g, "inn_button"));
			Assert.Equal(gold + 151, Data.sd.gold);
		}
	}

	[Fact]
	public void TrainingOfficeTrainsForItsPriceOrTellsIt()
	{
		using (Game g = new Game())
		{
			g.ToField();
			g.Walk("right", "right", "right", "right", "right", "right");
			Data.sd.gold = 500;
			g.Walk("right");
			// The seventh step right from 46,2 reaches the training office at 53,2.
			Assert.Equal((53, 2), (Data.PosX, Data.PosY));
			Assert.StartsWith("380Gで訓練しますか？", g.Message);
			Assert.Equal("装備品の熟練度が上昇", Click(g, "YES_button", 0.5f));
			// Training costs 380: 500 - 380 = 120.
			Assert.Equal(120u, Data.sd.gold);
			// Training raises item[21] from 2 by 13.
			Assert.Equal(2 + 13, Data.sd.item[21]);
			g.Do("wait 5");
			g.Walk("left", "right");
			// Stepping off and back with 120 gold, under 380, only names the price.
			Assert.Equal("訓練するには380G必要", g.Message);
		}
	}

	[Fact]
	public void EquipmentMenusListSlotsAndEquipOnlyOwnedItems()
	{
		using (Game g = new Game())
		{
			g.ToField();
			Assert.Equal("武器を変更します", Click(g, "sword_button"));
			// The weapon menu shows 64 slots.
			Assert.Equal(64, Slots());
			Assert.Contains("HP :50/50\nMP :50/50\nSTR:10", g.Text("status_message"));
			Assert.Contains("踏破数：0", g.Text("status_message"));
			// Slot 4 can't be clicked while its item isn't owned.
			Assert.Contains("item 4 is not interactable", g.Session.Do("click item 4"));
			Data.sd.item[22] = 1;
			Click(g, "sword_button");
			Click(g, "sword_button");
			// After item 22 is owned and the menu reopened, slot 4 equips it into equip[0].
			Assert.Equal("ロングソード", Click(g, "item 4", 0.5f));
			Assert.Equal(22, Data.sd.equip[0]);
			Assert.Equal("鎧を変更します", Click(g, "armor_button"));
			// The armour and helm menus each show 32 slots.
			Assert.Equal(32, Slots());
			Assert.Equal("兜を変更します", Click(g, "helm_button"));
			Assert.Equal(32, Slots());
			g.Restart();
			// The equipped weapon read back after restart comes from the save.
			Assert.Equal(22, Data.sd.equip[0]);
		}
	}

	[Fact]
	public void SubMenuShowsItemsAndPagesSouls()
	{
		using (Game g = new Game())
		{
			g.ToField();
			Click(g, "sub_menu_base");
			Click(g, "sub_menu_option");
			Click(g, "list 2", 0.5f);   // デバッグ：全入手
			Click(g, "sub_menu_base");
			Assert.Equal("アイテムを確認します", Click(g, "sub_menu_item"));
			// With everything owned, the item menu shows 48 slots holding items 189 to 236.
			Assert.Equal(48, Slots());
			Assert.Equal(Enumerable.Range(189, 48), Scene.Slots.Take(48).Select(s => s.GetComponent<ItemController>().item_no).OrderBy(i => i));
			Click(g, "sub_menu_base");
			Click(g, "sub_menu_soul");
			Assert.Equal("ソウルを確認します　page:1", Click(g, "Right_button", 0.5f));
			Click(g, "item 8", 0.5f);   // 261：何もない場所
			// The click on an empty soul slot leaves all four equipment bytes unchanged.
			Assert.Equal(new byte[] { 21, 105, 147, 0 }, Data.sd.equip);
			Assert.Equal("素材を確認します", Click(g, "Left_button", 0.5f));
			// Left from the soul menu goes to materials, and Left again goes to soul page 4.
			Assert.Equal("ソウルを確認します　page:4", Click(g, "Left_button", 0.5f));
		}
	}

	[Fact]
	public void SystemMenuRunsItsOptions()
	{
		using (Game g = new Game())
		{
			g.ToField();
			g.Walk("right");
			Click(g, "sub_menu_base");
			Assert.Equal("システムメニューを表示します", Click(g, "sub_menu_option"));
			// The system menu lists ten entries.
			Assert.Equal(10, ListEntries());
			Click(g, "list 1", 0.5f);
			// Entry 1 mutes the sound and entry 0 restores it.
			Assert.Equal(0f, Volume());
			Click(g, "list 0", 0.5f);
			Assert.Equal(1f, Volume());
			Click(g, "list 2", 0.5f);
			// Entry 2 gives every item, so item[42] becomes 1.
			Assert.Equal(1, Data.sd.item[42]);
			Click(g, "list 3", 0.5f);
			Assert.Equal(1, Data.is_bonus);
			Data.sd.gold = 999;
			// Entry 4 is clicked after setting gold to 999, and the restart below reads 999 back.
			Click(g, "list 4", 0.5f);
			Click(g, "list 6", 0.5f);
			// Entry 6 hands its text to SocialConnector, ending with the visit and defeat counts.
			Assert.EndsWith("踏破 1：討伐 0\n【心鎧リコレクト】", SocialConnector.LastText);
			Click(g, "list 7", 0.5f);
			Assert.Equal("https://play.google.com/store/apps/details?id=com.rentatia.soularmorrecollect", Application.LastOpenedURL);
			Assert.Equal("高速モードをONにしました", Click(g, "list 8", 0.5f));
			Assert.Equal(1, Data.GetFlag(8394));
			Assert.Equal("高速モードをOFFにしました", Click(g, "list 8", 0.5f));
			// Entry 8 toggles flag 8394 on and then off.
			Assert.Equal(0, Data.GetFlag(8394));
			g.Restart();
			Assert.Equal(999u, Data.sd.gold);
		}
	}

	// はじめから: 全て消える / 強くてニューゲーム: 持ち物を残して周回数が増える
	[Fact]
	public void ResetAndNewGamePlusStartOverFromTheOpening()
	{
		using (Game g = new Game())
		{
			g.ToField();
			g.Walk("right");
			Data.sd.item[22] = 1;
			Click(g, "sub_menu_base");
			Click(g, "sub_menu_option");
			Click(g, "list 9", 2);
			Assert.Equal("……目を覚ますと、見知らぬ草原にいた。", g.Message);
			g.ToField();
			// After entry 9 the player starts again at 46,2 with 200 gold, while item 22 is kept
			// and etc[0] reads 1.
			Assert.Equal((46, 2, 200u, 1, 1), (Data.PosX, Data.PosY, Data.sd.gold, (int)Data.sd.item[22], (int)Data.sd.etc[0]));
			g.Walk("right");
			Click(g, "sub_menu_base");
			Click(g, "sub_menu_option");
			Click(g, "list 5", 2);
			Assert.Equal("……目を覚ますと、見知らぬ草原にいた。", g.Message);
			g.ToField();
			// After entry 5 the visit count, item 22 and etc[0] all read 0.
			Assert.Equal((46, 2, 0, 0, 0), (Data.PosX, Data.PosY, Data.sd.move_num, (int)Data.sd.item[22], (int)Data.sd.etc[0]));
		}
	}

	[Fact]
	public void VolumeAndZoomButtonsToggle()
	{
		using (Game g = new Game())
		{
			g.ToField();
			Assert.Equal("無音にしました", Click(g, "volume", 0.5f));
			// The volume button mutes and sets flag 8392, and a second press undoes both.
			Assert.Equal((0f, 1), (Volume(), (int)Data.GetFlag(8392)));
			Assert.Equal("音を元に戻しました", Click(g, "volume", 0.5f));
			Assert.Equal((1f, 0), (Volume(), (int)Data.GetFlag(8392)));
			Click(g, "zoom", 3);
			Assert.Equal(Data.DEF_CAM_MAX, Data.DEF_CAM_Z);
			// The first zoom sets DEF_CAM_Z to DEF_CAM_MAX and moves the camera's z there, within
			// 1.
			Assert.Equal(Data.DEF_CAM_MAX, Camera.main.transform.position.z, 1);
			Click(g, "zoom", 3);
			// The second zoom leaves the camera's z at DEF_CAM_MAX + 20.
			Assert.Equal(Data.DEF_CAM_MAX + 20, Camera.main.transform.position.z, 1);
		}
	}
}
