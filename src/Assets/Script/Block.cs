/*
 * Shared definitions for enemy blocks: the STEP states a block's Update runs through, the TYPE
 * kinds that decide how a block reacts to hits, and an integer grid position.
 */
using UnityEngine;


public class Block
{
    public enum STEP{
                        DELAY  =-2,
                        NOACTIVE = -1,
                        AWAKE,
                        WAIT,
                        DAMAGE,
                        MOVE,
                        ATTACK,
                        PLAYER,
                        PLAYER2,
                        DEAD,     // 消滅している状態  (攻撃時点)
                        DEADEND,
                        HIDE,     // 隠れる            HIDE
                        SHOW,     // 見える            SHOW
                        NUM
                    };

	/// <summary>
	/// HitBlock relies on this order: DAMAGE_04 through DAMAGE_01 are consecutive and followed by
	/// NORMAL, and every value from DAMAGE_04 up is handled by its armour branch.
	/// </summary>
	public enum TYPE {
						NONE = -1,
						FLAT,
						WAKEPOINT,
						NOBREAK,
						BOM,
						DAMAGE_04,
						DAMAGE_03,
						DAMAGE_02,
						DAMAGE_01,
						ATTACK,
						HARD,
						NORMAL,
						COIN,
						NUM,
						ROOT,
	};
	public struct iPosition
	{
		public int x;
		public int y;
	};
}
