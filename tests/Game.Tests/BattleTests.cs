// Jobs 13–20 of JOBS.md: battles on the field's battle cells
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class BattleTests
{
	// 46,2 から下へ3歩：ゾーン0の戦闘マス 46,5
	static Game Zone0(Game g)
	{
		g.ToField();
		g.Walk("down", "down", "down");
		g.Do("wait 2");
		Assert.Equal(STATE.BATTLE, Data.is_state);
		return g;
	}

	// 狙いの敵の方へフリックする
	static void Attack(Game g)
	{
		Vector3 d = (Data.PlayerTarget - Data.playercontroller.pos).normalized * 100;
		g.Do("flick " + (int)d.x + " " + (int)d.y, "wait 0.5");
	}

	static void Fight(Game g)
	{
		for (int i = 0; i < 40 && Data.nEnemyCount > 0; i++) Attack(g);
		Assert.Equal(0, Data.nEnemyCount);
	}

	// 結果のメッセージをタップで送ってフィールドに戻る
	static string Finish(Game g)
	{
		string seen = "";
		for (int i = 0; i < 10 && Data.is_state != STATE.FIELD; i++)
		{
			g.Do("wait 2.5");
			seen += g.Message + "\n";
			g.Do("tap");
		}
		g.Do("wait 2");
		Assert.Equal(STATE.FIELD, Data.is_state);
		return seen;
	}

	[Fact]
	public void Job13_BattleCellBuildsEnemiesOfItsZone()
	{
		using (Game g = Zone0(new Game()))
		{
			Assert.InRange(Data.nEnemyCount, 2, 4);
			for (int i = 0; i < Data.nEnemyCount; i++)
			{
				Assert.Contains(Data.Enemy[i].ID, new[] { 1, 2 });   // 草原の魔獣の一覧
				Assert.True(Data.Enemy[i].block_num > 0);
			}
			Assert.Equal("\nタップでスキル発動\nフリックで移動＆攻撃", g.Banner);
		}
	}

	[Fact]
	public void Job13_ChainCellFightsItsWholeListThenStrongCellAnnouncesItsEnemy()
	{
		using (Game g = new Game())
		{
			g.ToField();
			g.Walk("down", "left", "left", "left", "left", "left", "left", "down");
			g.Do("wait 2");
			Assert.EndsWith("連戦：1/2", g.Banner);
			Fight(g);
			g.Do("wait 5");
			Assert.Equal(STATE.BATTLE, Data.is_state);
			Assert.EndsWith("連戦：2/2", g.Banner);
			Fight(g);
			Assert.Contains("を入手した", Finish(g));   // 連戦の後は必ず素材
			g.Walk("up", "left", "left", "down");
			g.Do("wait 2");
			Assert.Equal(new[] { 38, 4 }, new[] { Data.PosX, Data.PosY });
			Assert.EndsWith("強敵出現！", g.Banner);
			Assert.Equal(7, Data.Enemy[0].ID);   // 強敵の行の敵
		}
	}

	[Fact]
	public void Job14_FlickBreaksBlocksAndCoinsAddToTheBattleGold()
	{
		using (Game g = Zone0(new Game()))
		{
			int blocks = Data.Enemy.Take(Data.nEnemyCount).Sum(e => e.block_num);
			Attack(g);
			Attack(g);
			g.Do("wait 1.5");
			Assert.Matches("\\d+ブロック　破壊した！", g.Banner);
			Assert.True(Data.Enemy.Take(Data.nEnemyCountMAX).Sum(e => e.block_num) < blocks);
			Assert.True(Data.getgold > 0);
			Assert.Equal(200u, Data.sd.gold);
		}
	}

	[Fact]
	public void Job15_EnemyAttacksHurt()
	{
		using (Game g = Zone0(new Game()))
		{
			for (int i = 0; i < 20 && Data.sd.hp == 50; i++) g.Do("wait 0.5");
			Assert.EndsWith("6のダメージを受けた！", g.Banner);
			Assert.Equal(44, Data.sd.hp);
		}
	}

	[Fact]
	public void Job16_TapUsesTheWeaponSkill()
	{
		using (Game g = Zone0(new Game()))
		{
			g.Do("tap");
			Assert.Contains("【薙ぎ払い(MP6)】を発動", g.Banner);
			Assert.Equal(44, Data.sd.mp);
			Assert.Equal(180, Data.sd.sp_skill);   // MP6 × 30
		}
	}

	[Fact]
	public void Job16_SkillWithoutEnoughMpIsRefused()
	{
		using (Game g = Zone0(new Game()))
		{
			Data.sd.mp = 5;
			g.Do("tap", "wait 0.3");
			Assert.EndsWith("【薙ぎ払い(MP6)】は使えない", g.Banner);
			Assert.Equal(5, Data.sd.mp);
		}
	}

	[Fact]
	public void Job17_FullSpOpensTheBurstButton()
	{
		using (Game g = new Game())
		{
			g.ToField();
			Data.sd.sp_skill = 10000;   // 満タンのまま戦闘に入るとバーストのボタンが出る
			Zone0(g).Do("click inn_button", "wait 0.5");
			Assert.Equal("バースト：4.0秒間　無敵になった", g.Message);
			Assert.Equal(0, Data.sd.sp_skill);
		}
	}

	[Fact]
	public void Job18_VictoryPaysGoldAndRaisesProficiency()
	{
		using (Game g = Zone0(new Game()))
		{
			int enemies = Data.nEnemyCount;
			Fight(g);
			Assert.EndsWith("敵を全て倒した！", g.Banner);
			g.Do("wait 5");
			Match m = Regex.Match(g.Message, "^(Miss★|Damage☆)     Time[★☆]     Skill[★☆]\n(\\d+) G 入手した");
			Assert.True(m.Success, g.Message);
			Assert.Equal(200 + uint.Parse(m.Groups[2].Value), Data.sd.gold);
			Assert.Equal((uint)enemies, Data.sd.break_num);
			Assert.Contains("ショートソード：旅人の服：旅人の帽子 の熟練度が上昇", Finish(g));
			Assert.Equal(new[] { 46, 5 }, new[] { Data.PosX, Data.PosY });
		}
	}

	[Fact]
	public void Job18_MasteryRaisesMaxHpAndMp()
	{
		using (Game g = new Game())
		{
			g.ToField();
			g.Do("click sub_menu_base", "wait 1", "click sub_menu_option", "wait 1", "click list 3", "wait 1", "click zoom_button", "wait 1");
			g.Walk("down", "down", "down");
			g.Do("wait 2");
			Fight(g);
			string seen = Finish(g);
			Assert.Contains("ショートソード を極めた！\n最大ＭＰが２上昇！", seen);
			Assert.Contains("旅人の服 を極めた！\n最大ＨＰが２上昇！", seen);
			Assert.Equal(54, Data.sd.maxhp);
			Assert.Equal(52, Data.sd.maxmp);
		}
	}

	[Fact]
	public void Job19_RetreatAndDefeatReturnToThePreviousCell()
	{
		using (Game g = Zone0(new Game()))
		{
			g.Do("click zoom_button", "wait 5");
			Assert.Equal(STATE.FIELD, Data.is_state);
			Assert.Equal(new[] { 46, 4 }, new[] { Data.PosX, Data.PosY });
			g.Walk("right", "down");   // ゾーン1 47,5：何もしなければ負ける
			for (int i = 0; i < 60 && Data.sd.hp > 0; i++) g.Do("wait 0.5");
			g.Do("wait 5");
			Assert.Equal(0, Data.sd.hp);
			Assert.Equal(STATE.FIELD, Data.is_state);
			Assert.Equal(new[] { 47, 4 }, new[] { Data.PosX, Data.PosY });
		}
	}

	[Fact]
	public void Job20_DeleteBreaksEveryEnemyAndLeftControlRunsTheEvents()
	{
		using (Game g = Zone0(new Game()))
		{
			g.Do("key Delete", "wait 0.5");
			Assert.Equal(0, Data.nEnemyCount);
			Assert.EndsWith("敵を全て倒した！", g.Banner);
			g.Do("hold LeftControl 3");
			Assert.Equal(STATE.FIELD, Data.is_state);
			Assert.Equal(new[] { 46, 5 }, new[] { Data.PosX, Data.PosY });
		}
	}
}
