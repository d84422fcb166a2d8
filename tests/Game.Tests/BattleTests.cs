// Battles on the field's battle cells
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class BattleTests
{
	// 46,2 から下へ3歩：ゾーン1の戦闘マス 46,5
	static Game Zone1(Game g)
	{
		// ToField taps through the opening until the state reads FIELD, so the three steps down
		// always start from the first field cell, 46,2.
		g.ToField();
		g.Walk("down", "down", "down");
		g.Do("wait 2");
		// Fails the test at once if the third step did not start a battle, so every test built on
		// Zone1 begins with enemies on screen.
		Assert.Equal(STATE.BATTLE, Data.is_state);
		return g;
	}

	// 狙いの敵の方へフリックする
	static void Attack(Game g)
	{
		// The flick points from the player toward the current target, scaled to length 100 and cut
		// to whole numbers: a target up and to the right at 45 degrees gives 70.7 each way, sent
		// as "flick 70 70".
		Vector3 d = (Data.PlayerTarget - Data.playercontroller.pos).normalized * 100;
		// The half-second wait lets the move and hit resolve before the next call reads the target
		// again.
		g.Do("flick " + (int)d.x + " " + (int)d.y, "wait 0.5");
	}

	static void Fight(Game g)
	{
		// At most 40 attacks, stopping early as soon as no enemy is counted; the assert then fails
		// the test if any enemy outlived those 40 flicks.
		for (int i = 0; i < 40 && Data.nEnemyCount > 0; i++) Attack(g);
		Assert.Equal(0, Data.nEnemyCount);
	}

	// 結果のメッセージをタップで送ってフィールドに戻る
	static string Finish(Game g)
	{
		string seen = "";
		// At most 10 rounds while the state is not FIELD; each waits 2.5 s, records the shown
		// message and taps it away, so the returned text holds the result messages in order, one
		// per line.
		for (int i = 0; i < 10 && Data.is_state != STATE.FIELD; i++)
		{
			g.Do("wait 2.5");
			// When no message object is active, Message is null and the concatenation adds only
			// the newline.
			seen += g.Message + "\n";
			g.Do("tap");
		}
		// The extra wait after the loop lets the return to the field settle before the state is
		// checked.
		g.Do("wait 2");
		Assert.Equal(STATE.FIELD, Data.is_state);
		return seen;
	}

	[Fact]
	public void BattleCellBuildsEnemiesOfItsZone()
	{
		using (Game g = Zone1(new Game()))
		{
			// Zone 1's battle cell builds between two and four enemies, each with at least one
			// block.
			Assert.InRange(Data.nEnemyCount, 2, 4);
			for (int i = 0; i < Data.nEnemyCount; i++)
			{
				Assert.Contains(Data.Enemy[i].ID, new[] { 1, 2, 5, 6 });   // ゾーン1の二行の敵
				Assert.True(Data.Enemy[i].block_num > 0);
			}
			// The banner starts with a newline before the two control hints.
			Assert.Equal("\nタップでスキル発動\nフリックで移動＆攻撃", g.Banner);
		}
	}

	[Fact]
	public void ChainCellFightsItsWholeListThenStrongCellAnnouncesItsEnemy()
	{
		using (Game g = new Game())
		{
			g.ToField();
			g.Walk("down right*4 down");   // 50,4：ゾーン2の連戦
			g.Do("wait 2");
			Assert.EndsWith("連戦：1/2", g.Banner);
			// Delete ends the first battle of the chain; the 5-second wait lets the second start,
			// which the banner's 2/2 counter confirms.
			g.Do("key Delete", "wait 5");
			Assert.Equal(STATE.BATTLE, Data.is_state);
			Assert.EndsWith("連戦：2/2", g.Banner);
			g.Do("key Delete");
			Assert.Contains("を入手した", Finish(g));   // 連戦の後は必ず素材
			g.Walk("up right*6 down");   // 56,4：ゾーン2の強敵はゾーン4の敵
			g.Do("wait 2");
			// Checking the cell first shows the step onto 56,4 was taken, not refused, before the
			// banner and enemy ID are read.
			Assert.Equal(new[] { 56, 4 }, new[] { Data.PosX, Data.PosY });
			Assert.EndsWith("強敵出現！", g.Banner);
			Assert.Equal(7, Data.Enemy[0].ID);
		}
	}

	// 敵が一体倒れるたびに、表示したブロック数と持ち越した数を記録する
	class FallWatch : MonoBehaviour
	{
		/// <summary>
		/// Each entry pairs the block count parsed from the banner with Data.AttackNum at the frame
		/// an enemy fell.
		/// </summary>
		public readonly System.Collections.Generic.List<(int shown, int kept)> Falls = new();
		/// <summary>
		/// Starts at -1 so the first frame never counts as a fall; afterwards it holds the previous
		/// frame's enemy count.
		/// </summary>
		int count = -1;
		void Update()
		{
			// Looks the banner up by name each frame; the pattern matches only a banner ending in
			// the break line and the defeat line, capturing the block count.
			Match m = Regex.Match(GameObject.Find("banner_message").GetComponent<UnityEngine.UI.Text>().text, "(\\d+)ブロック　破壊した！\n敵を倒した！$");
			// A fall is recorded only when the count dropped since the last frame, some enemy
			// remains and the banner matches, so the last enemy's fall, which brings the count to
			// 0, is not recorded.
			if (Data.nEnemyCount < count && Data.nEnemyCount > 0 && m.Success) Falls.Add((int.Parse(m.Groups[1].Value), Data.AttackNum));
			count = Data.nEnemyCount;
		}
	}

	[Fact]
	public void FlickBreaksBlocksAndCoinsAddToTheBattleGold()
	{
		using (Game g = Zone1(new Game()))
		{
			// Blocks are summed over the enemies counted live before the attacks; the check after
			// them sums over nEnemyCountMAX entries instead.
			int blocks = Data.Enemy.Take(Data.nEnemyCount).Sum(e => e.block_num);
			// The watcher is attached before the first attack so every fall in the test is seen.
			FallWatch w = new GameObject("watch").AddComponent<FallWatch>();
			Attack(g);
			Attack(g);
			g.Do("wait 1.5");
			Assert.Matches("\\d+ブロック　破壊した！", g.Banner);
			Assert.True(Data.Enemy.Take(Data.nEnemyCountMAX).Sum(e => e.block_num) < blocks);
			Assert.True(Data.getgold > 0);
			// The coins go to the battle's getgold; the saved gold stays at the starting 200
			// during the fight.
			Assert.Equal(200u, Data.sd.gold);
			Fight(g);
			Assert.NotEmpty(w.Falls);
			Assert.All(w.Falls, f => Assert.True(f.kept < f.shown));   // 次の敵の数に持ち越さない
		}
	}

	[Fact]
	public void EnemyAttacksHurt()
	{
		using (Game g = Zone1(new Game()))
		{
			// Waits in half-second steps, at most 20 (10 seconds), until HP leaves its full 50.
			for (int i = 0; i < 20 && Data.sd.hp == 50; i++) g.Do("wait 0.5");
			Assert.EndsWith("6のダメージを受けた！", g.Banner);
			// 50 minus the 6 damage in the banner leaves 44.
			Assert.Equal(44, Data.sd.hp);
			// 動きが三つ：二つ目（条件 30 以上）が見送られたら三つ目へ
			BlockRoot e = Data.Enemy[0];
			// All three start from the enemy's first move; pass gets condition 30 and next the
			// FREEMOVE type, and together they become its move list.
			iEnemyMove m = Data.en[e.ID].MV[0], pass = m, next = m;
			pass.conditions = 30;
			next.type = (byte)EnemyMove.FREEMOVE;
			Data.en[e.ID].MV = new[] { m, pass, next };
			// Waits up to 10 seconds for the enemy to leave move 0.
			for (int i = 0; i < 20 && e.MVNO == 0; i++) g.Do("wait 0.5");
			Assert.Equal((2, EnemyMove.FREEMOVE), (e.MVNO, e.enemy_move));
		}
	}

	[Fact]
	public void TapUsesTheWeaponSkill()
	{
		using (Game g = Zone1(new Game()))
		{
			g.Do("tap");
			Assert.Contains("【薙ぎ払い(MP6)】を発動", g.Banner);
			// The skill's cost of 6 takes MP from the starting 50 to 44.
			Assert.Equal(44, Data.sd.mp);
			Assert.Equal(180, Data.sd.sp_skill);   // MP6 × 30
		}
	}

	[Fact]
	public void SkillWithoutEnoughMpIsRefused()
	{
		using (Game g = Zone1(new Game()))
		{
			// One short of the cost 6; the refusal must leave MP at 5.
			Data.sd.mp = 5;
			g.Do("tap", "wait 0.3");
			Assert.EndsWith("【薙ぎ払い(MP6)】は使えない", g.Banner);
			Assert.Equal(5, Data.sd.mp);
		}
	}

	[Fact]
	public void FullSpOpensTheBurstButton()
	{
		using (Game g = Zone1(new Game()))
		{
			Assert.Equal("error: inn_button is off screen\n", g.Session.Do("click inn_button"));   // 街メニューは画面の外
			// With SP at 9900, the 180 that one skill adds fills the gauge; clicking inn_button
			// then uses the burst and SP drops back to 0.
			Data.sd.sp_skill = 9900;
			g.Do("tap", "wait 0.5", "click inn_button", "wait 0.5");   // スキルで満タンになるとバーストのボタンが出る
			Assert.Equal("バースト：4.0秒間　無敵になった", g.Message);
			Assert.Equal(0, Data.sd.sp_skill);
		}
	}

	[Fact]
	public void VictoryPaysGoldAndRaisesProficiency()
	{
		using (Game g = Zone1(new Game()))
		{
			// Kept before the fight, because break_num must rise by exactly this many enemies.
			int enemies = Data.nEnemyCount;
			Fight(g);
			Assert.EndsWith("敵を全て倒した！", g.Banner);
			g.Do("wait 5");
			// Three rating marks, then the gold earned, captured as group 2.
			Match m = Regex.Match(g.Message, "^(Miss★|Damage☆)     Time[★☆]     Skill[★☆]\n(\\d+) G 入手した");
			Assert.True(m.Success, g.Message);
			// Gold ends as the starting 200 plus the amount in the message.
			Assert.Equal(200 + uint.Parse(m.Groups[2].Value), Data.sd.gold);
			Assert.Equal((uint)enemies, Data.sd.break_num);
			Assert.Contains("ショートソード：旅人の服：旅人の帽子 の熟練度が上昇", Finish(g));
			// After a win the player stays on the battle cell 46,5.
			Assert.Equal(new[] { 46, 5 }, new[] { Data.PosX, Data.PosY });
		}
	}

	[Fact]
	public void MasteryRaisesMaxHpAndMp()
	{
		using (Game g = new Game())
		{
			g.ToField();
			// Picks the system menu's fourth entry (list 3) and closes the menu with zoom_button
			// before walking into Zone 1's battle.
			g.Do("click sub_menu_base", "wait 1", "click sub_menu_option", "wait 1", "click list 3", "wait 1", "click zoom_button", "wait 1");
			g.Walk("down", "down", "down");
			g.Do("wait 2");
			Fight(g);
			string seen = Finish(g);
			Assert.Contains("ショートソード を極めた！\n最大ＭＰが２上昇！", seen);
			Assert.Contains("旅人の服 を極めた！\n最大ＨＰが２上昇！", seen);
			// Two masteries of +2 each are announced; max HP ends 4 above the starting 50 and max
			// MP 2 above it.
			Assert.Equal(54, Data.sd.maxhp);
			Assert.Equal(52, Data.sd.maxmp);
		}
	}

	[Fact]
	public void RetreatAndDefeatReturnToThePreviousCell()
	{
		using (Game g = Zone1(new Game()))
		{
			// zoom_button in battle retreats; the player goes back to 46,4, the cell stepped from.
			g.Do("click zoom_button", "wait 5");
			Assert.Equal(STATE.FIELD, Data.is_state);
			Assert.Equal(new[] { 46, 4 }, new[] { Data.PosX, Data.PosY });
			g.Walk("right", "down");   // ゾーン2 47,5：何もしなければ負ける
			// Up to 30 seconds for HP to reach 0, then 5 more for the return to the field.
			for (int i = 0; i < 60 && Data.sd.hp > 0; i++) g.Do("wait 0.5");
			g.Do("wait 5");
			Assert.Equal(0, Data.sd.hp);
			Assert.Equal(STATE.FIELD, Data.is_state);
			// Defeat also returns the player to the cell stepped from, 47,4.
			Assert.Equal(new[] { 47, 4 }, new[] { Data.PosX, Data.PosY });
		}
	}

	[Fact]
	public void DeleteBreaksEveryEnemyAndLeftControlRunsTheEvents()
	{
		using (Game g = Zone1(new Game()))
		{
			// Delete breaks all enemies at once; holding LeftControl for 3 seconds then runs the
			// result events through to the field.
			g.Do("key Delete", "wait 0.5");
			Assert.Equal(0, Data.nEnemyCount);
			Assert.EndsWith("敵を全て倒した！", g.Banner);
			g.Do("hold LeftControl 3");
			Assert.Equal(STATE.FIELD, Data.is_state);
			Assert.Equal(new[] { 46, 5 }, new[] { Data.PosX, Data.PosY });
		}
	}
}
