// The host's part: only buttons on screen can be pressed, and `map` marks the player's cell
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class HostTests
{
	[Fact]
	public void OffScreenButtonIsRefused()
	{
		using (Game g = new Game())
		{
			g.ToField();
			g.Walk("down", "down", "down");   // 46,4 の街から 46,5 の戦闘へ：街メニューは画面の外に出たまま
			Assert.Equal("error: inn_button is off screen\n", g.Session.Do("click inn_button"));
		}
	}

	[Fact]
	public void MapMarksThePlayersCell()
	{
		using (Game g = new Game())
		{
			g.ToField();
			g.Walk("right");
			string[] rows = g.Do("map").Split('\n');
			int x0 = int.Parse(Regex.Match(rows[0], @"^map x (-?\d+)\.\.").Groups[1].Value);
			string row = rows.Single(r => r.Contains('@') && !r.StartsWith("."));
			Assert.Equal($"{Data.PosY,3}", row[..3]);
			Assert.Equal(3 + (Data.PosX - x0) * 6 + 5, row.IndexOf('@'));
			Assert.Equal('.', row[row.IndexOf('@') - 4]);   // 踏んだマス
		}
	}
}
