// ゲーム全体で使う状態・種類の定義と、CSVテーブルの行
using System;

// ゲームの状態（NORMAL と FIELD は同じフィールド状態。EVENT_1 以上ではプレイヤーは動かない）
public enum STATE
{
	NORMAL = 0,
	/// <summary>
	/// FIELD is a second name for 0, so STATE.FIELD == STATE.NORMAL is true, and a switch cannot
	/// have case labels for both; from BATTLE_START the values count on from 1, so TITLE is 6.
	/// </summary>
	FIELD = 0,
	BATTLE_START,
	BATTLE,
	BATTLE_END,
	EVENT_1,
	MENU_1,
	TITLE,
}

// エフェクトの動き（enemy_table の e_type はこの値）
public enum EFF_MOVE
{
	/// <summary>
	/// With NONE = -1, NORMAL1 is 0 and the rest follow in order (LASER1 is 9); inserting or
	/// reordering a name shifts every later value and so changes what each e_type in the table
	/// selects.
	/// </summary>
	NONE = -1,
	NORMAL1, NORMAL2, NORMAL3, NORMAL4,
	BRAKE1, BRAKE2,
	ACCEL1, ACCEL2, ACCEL3,
	LASER1, LASER2, LASER3, LASER4,
	CHASE1, CHASE2,
	BREATH1, BREATH2, BREATH3,
	POINT1, POINT2,
	AURA, RING2, RING1,
	SWORD_ATTACK, HEAVY_ATTACK, SPEAR_ATTACK,
	SWORD_THROW, HEAVY_THROW, SPEAR_THROW,
	BORNUS_GARD, BORNUS_POWER, BORNUS_SPEED, BORNUS_SKILL, BORNUS_HEART,
	PLAYER_MAG00, PLAYER_MAG01, PLAYER_MAG02, PLAYER_MAG03, PLAYER_MAG04,
	ENEMY_AURA, TYAKUTI, ATTACK, DASH_KEMURI, HIT_WALL, CHAGE, TAP,
	ARROW, ARROW2, GOLD_GET, GEM_GET, ENCOUNT, ENCOUNT_END,
	STONE, STONE_HARD, WOOD, KINOKO_FIT, KINOKO_JUMP, SABOTEN,
	MAHOUJIN, MAHOUJIN_DOWN, YAJIRUSI, YAJIRUSI_DOWN, POD_2, POD_1,
	BLOCK_BLEAK,
}

// エフェクトの処理フラグ
[Flags]
public enum EffFlag
{
	/// <summary>
	/// Each flag is a single bit, so flags combine with | and are tested with &amp;; NONE has no
	/// bit set.
	/// </summary>
	NONE = 0,
	USE_ADD_POS = 1 << 0,
	USE_ADD_ROT = 1 << 1,
	USE_ADD_SCL = 1 << 2,
	USE_MUL_SCL = 1 << 3,
	USE_ACCELE = 1 << 4,
	USE_HIT = 1 << 5,
	USE_HITEND = 1 << 6,
	USE_HANSHA = 1 << 7,
	USE_CHILD = 1 << 8,
	USE_TARGET = 1 << 9,
	USE_ATTACTH = 1 << 10,
	USE_PLAYER = 1 << 11,
	USE_OBJ = 1 << 12,
}

// 敵の攻撃挙動（enemy_table の type はこの値）
public enum EnemyMove
{
	/// <summary>
	/// Values count from 0 in order (STOP is 7), so the table's type numbers depend on this order.
	/// </summary>
	BOSS_JUMP1, BOSS_JUMP2, BOSS_JUMP3,
	BOSE_MOVE1, BOSE_MOVE2, BOSE_MOVE3,
	REVENGE, STOP, CHASE01, CHASE02, FREEMOVE, RANAWAY, RANAWAY2,
	JUMP, JUMP2, FLYING, FLYING2, WARP, MOGURI, MOGURI2, WARP2,
	BOUND, ROLLING, RIGHTREFT, UPDOWN, WALLWALK,
}

// 敵のアニメ（enemy_table の ANIME の一の位）
public enum EnemyAnime
{
	/// <summary>
	/// STOP is 0 and JUMP is 8, so an ones digit of 9 has no name.
	/// </summary>
	STOP, ROLLING, ROLLING_H, SIZE_XY, SIZE_X, SIZE_Y, MOVE_X, MOVE_Y, JUMP,
}

// event_table の一行
public struct CSV_EV
{
	public char TYPE;
	public int X_CHIP;
	/// <summary>
	/// byte fields hold 0..255 and sbyte fields hold -128..127, so a table value outside those
	/// ranges cannot be stored as it is.
	/// </summary>
	public byte Y_PER;
	public byte SET_FLAG;
	public byte GET_FLAG;
	public sbyte SUB;
	public sbyte ZOOM;
	public byte NO;
	public string mess;
	/// <summary>
	/// Copying this struct copies the array reference, so the copies share one OBJ array.
	/// </summary>
	public int[] OBJ;
}

// item_table の一行
public struct CSV_ITEM
{
	public short ICON;
	public byte RANK;
	public byte LV;
	public byte TYPE;
	public byte STR;
	public byte DEF;
	public byte SPD;
	public byte ETC;
	public byte SUB_TYPE;
	public byte SUB_NUM;
	public uint GOLD;
	public string NAME;
}

// 敵の攻撃パターン（enemy_table の12列ずつ）
public struct iEnemyMove
{
	public byte type;
	public byte speed;
	public byte maxtime;
	public byte waittime;
	public byte conditions;
	public byte e_type;
	public byte e_num;
	public byte e_rot;
	public byte e_int;
	public byte e_timing;
	public byte sub2;
	public byte sub3;
}

// enemy_table の一行
public struct CSV_EN
{
	public string NAME;
	public byte ID;
	public byte BMP;
	public byte ANIME;
	public byte sub1;
	public byte LV;
	public byte STR;
	public byte DEF;
	public byte SIZE;
	/// <summary>
	/// Copying a CSV_EN copies the MV reference, so the copies share the same move patterns.
	/// </summary>
	public iEnemyMove[] MV;
}
