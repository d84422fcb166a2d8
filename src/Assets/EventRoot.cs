/*
 * Runs the game's scripted events, encounters and post-battle sequence from the event table
 * `Data.csv_ev`, driven by a per-frame state machine. `CheckEvent` reads the map chip under the
 * player and calls `GoEvent` for the matching table row. `GoEvent` either shows a message, grants
 * an item, spawns enemies or sets a timed step that `Update` advances using `wait`, `wait_max` and
 * `step2`. When a message or timed step ends, `NextEvent` moves to the next row if that row chains
 * on, returns to the field, or hands off to `CheckVictory`. `CheckVictory` starts the reward
 * sequence of steps 1 to 8, and step 6 leads back to the field. State is shared through the static
 * `Data` class: position, flags, save data, map layers and UI.
 */
using UnityEngine;
using System.Collections.Generic;						//ListやArrayを使うときに必要

using System.IO;										//ファイル操作系
using System.Text;										//文字コード系
using System.Xml;					//リソース吐き出し型

/// <summary>
/// One instance is reached both directly and as `Data.eventroot`. Its fields hold where the current
/// event script stands, so all these methods assume they share a single instance.
/// </summary>
public class EventRoot : MonoBehaviour {
	
	/// <summary>
	/// Battle backdrop object. `Awake` fades it to clear at once, `GoEvent` loads a sprite into it
	/// and fades it in, and step 6 fades it out again.
	/// </summary>
	public GameObject Battle_BackBmp;					//戦闘背景
	/// <summary>
	/// Cached in `Awake` so `GoEvent` can swap the backdrop sprite without looking up the component
	/// on every battle.
	/// </summary>
	public SpriteRenderer mySpriteRenderer;

	/// <summary>
	/// Index into `Data.csv_ev` of the row being run. `NextEvent` looks at `evno + 1` to decide
	/// whether the script continues, so a value of 0 clears any chain.
	/// </summary>
	int evno = 0;												//イベント場所
	/// <summary>
	/// Seconds spent in the current step. `Update` adds `Time.deltaTime` at the end of every frame
	/// in which `step` is non-zero, and most steps reset it to 0 when they change state.
	/// </summary>
	float wait = 0;
	/// <summary>
	/// Length of a timed step, in seconds. For a 'd' row it is `ZOOM` × 0.1, so `ZOOM` 15 gives 1.5
	/// s. Steps 20 and above finish once `wait` reaches it.
	/// </summary>
	float wait_max = 0;											//イベント演出用
	/// <summary>
	/// Rate per second for the light-intensity fades in steps 20 to 23, taken from a 'd' row's `NO`
	/// × 0.1.
	/// </summary>
	float direct_speed = 0;
	/// <summary>
	/// Main state of `Update`; 0 means idle. Values 1 to 8 are the post-battle sequence, 10 is
	/// battle start and 11 is training. Values 20 to 34 are scripted effects and jumps, 40 and 41
	/// work the quick menu, and 50 to 59 are one-frame commands.
	/// </summary>
	public int step  = 0;
	/// <summary>
	/// Sub-phase inside a step. 0 is the first action and 1 waits for the player. 100 tells
	/// `NextEvent` that a timed step ended, so the visible message is left in place.
	/// </summary>
	int step2 = 0;

	/// <summary>
	/// Battles fought so far in the current encounter. `GoEvent` adds one per battle and step 6
	/// resets it.
	/// </summary>
	public int battle_num = 0;									//戦闘回数
	/// <summary>
	/// Encounter kind. 0 is a single normal battle and 1 is a special or boss battle. Above 1 it is
	/// the length of a consecutive chain counted in `CheckEvent`, and -1 marks paid training.
	/// </summary>
	public int battle_num_max = 0;
	/// <summary>
	/// Set true whenever a message or reward is shown that the player can advance past. `GoEvent`
	/// clears it on entry.
	/// </summary>
	public bool next_ok = false;

	/// <summary>
	/// Story mode: 1 is set by the first text row with a `SUB` value, and 2 is set for story-tile
	/// events. `NextEvent` saves when returning to the field in either mode and shows the gain
	/// message for 1.
	/// </summary>
	public byte is_story = 0;								//0＝通常 1＝物語イベント 2＝物語バトル
	public byte is_Boss = 0;								//0＝通常 1＝通常ボス 2＝デフォルト追加ボス
	public byte world_lv = 0;								//0＝通常 1＝周回ボス

	/// <summary>
	/// Hides the backdrop with a zero-length colour tween so the first battle can fade it in from
	/// transparent.
	/// </summary>
	void Awake () {
		mySpriteRenderer = Battle_BackBmp.GetComponent<SpriteRenderer>();
		battle_num_max = 0;
		iTween.ColorTo ( Battle_BackBmp, Color.clear, 0.0f );
	}
	


	/// <summary>
	/// Does nothing while `step` is 0. `GoEvent`, `NextEvent`, `CheckVictory` and `YESEvent` set
	/// `step`, and the branches below advance it on their timers.
	/// </summary>
	void Update () {

		if ( step != 0 ) {
			int i = 0;

			switch ( step ) {
			case 1:																								//戦闘終了、お金回収
				//お金とか獲得
				if ( wait > 2.0f && step2 == 0 ) {
					// More battles remain in a chain. `CheckEvent` is re-run on the same tile to
					// start the next one, and the early return skips the frame's `wait` increment.
					if ( battle_num_max > battle_num ) {
						CheckEvent ();
						Data.sol.intensity = -0.5f;
						return;
					}
					wait = 0;
					step2 = 1;
					Sound.PlayBgm ( "field" );
					Data.Banner = 1;
					//UI系終了
					Data.ui.SetUnderMessage_off ();
					Sound.PlaySe ( "clier",-1 );
					Data.effectroot.PlayEff_Clear ();


				}
				// Second phase, 1.5 s after the clear effect. Stars are shown for no damage, a
				// time under 25 + 25 × `battle_num_max` seconds, and skill use; the gold bonus
				// uses a stricter 20 + 20 × `battle_num_max` time limit.
				if ( wait > 1.5f && step2 == 1 ) {
					if ( Data.sd.item[Data.i_MOVE_HP] > 0 ) {
						Data.AddHp ( Data.sd.item[Data.i_MOVE_HP] * 1 );
					}
					if ( Data.sd.item[Data.i_MOVE_MP] > 0 ) {
						Data.AddMp ( Data.sd.item[Data.i_MOVE_MP] * 1 );
					}
					string mess = string.Empty;
					if( Data.Bonus_DamageCount == 0 ){
						mess += "Miss★     ";
					}
					else{
						mess += "Damage☆     ";
					}
					// With `battle_num_max` 0, the time star needs under 25 s. A chain of 3 allows
					// under 100 s.
					if( Data.Bonus_BattleTime < 25.0f+25.0f*battle_num_max ){
						mess += "Time★     ";
					}
					else{
						mess += "Time☆     ";
					}
					if( Data.Bonus_UseSkill != 0 ){
						mess += "Skill★\n";
					}
					else{
						mess += "Skill☆\n";
					}
					// `bonus_s` starts at 1, doubles for each condition met, then halves. One
					// condition gives 1, two give 2 and three give 4, so gold is scaled by 1.1,
					// 1.2 or 1.4. For example, 100 G with all three becomes 140 G, shown as
					// "(×1.4)".
					if( Data.Bonus_DamageCount == 0 || Data.Bonus_UseSkill != 0 || Data.Bonus_BattleTime < 20.0f+20.0f*battle_num_max ){
						int bonus_s = 1;	//☆の場合
						if( Data.Bonus_DamageCount == 0 ){
							bonus_s*=2;
						}
						if( Data.Bonus_BattleTime < 20.0f+20.0f*battle_num_max ){
							bonus_s*=2;
						}
						if( Data.Bonus_UseSkill != 0 ){
							bonus_s*=2;
						}
						bonus_s/=2;
						Data.getgold = Data.getgold*(10+bonus_s)/10;
						mess += Data.getgold+" G 入手した";
						mess += " (×1."+bonus_s+") ";
					}
					else{
						mess += Data.getgold+" G 入手した";
					}
					// Gold is added only here, after any bonus has already rewritten
					// `Data.getgold`.
					Data.sd.gold += (uint)Data.getgold;
					Data.ui.SetCoin ();
					next_ok = true;
					Data.playercontroller.time = 0.5f;
					Data.ui.SetMessage ( mess, 143 );

					// Enters the message state and clears `evno`, so `NextEvent` sees row 1's
					// `X_CHIP`, not the battle row's successor.
					Data.is_state = STATE.EVENT_1;
					evno = 0;
					step2 = 2;
				}
				break;
			case 2:																						//熟練度獲得とレベルアップしていたらメッセージ
				// Proficiency phase. The equipment slots whose `Data.e0` gauge is 100 or less are
				// named; when all three exceed 100, a "cannot rise further" message is shown
				// instead.
				if ( wait > 0.5f && step2 == 0 ) {
					Data.ui.UpdateEquip ( (byte)(4+battle_num_max*2));
					wait = 0;
					next_ok = true;
					Data.playercontroller.time = 0.5f;
					
					string mess = string.Empty;
					// Names are joined with a separator only between neighbouring slots that both
					// qualify. Slots 0 and 2 alone are written with no separator between them.
					if ( Data.e0 [0] <= 100 || Data.e0 [1] <= 100 || Data.e0 [2] <= 100 ) {				//熟練度の限界まで行っていても、変に表示しないように。
						if ( Data.e0 [0] <= 100 ) {
							mess += Data.csv_item [Data.sd.equip [0]].NAME;
						}
						if ( Data.e0 [0] <= 100 && Data.e0 [1] <= 100 ) {
							mess += "：";
						}
						if ( Data.e0 [1] <= 100 ) {
							mess += Data.csv_item [Data.sd.equip [1]].NAME;
						}
						if ( Data.e0 [1] <= 100 && Data.e0 [2] <= 100 ) {
							mess += "：";
						}
						if ( Data.e0 [2] <= 100 ) {
							mess += Data.csv_item [Data.sd.equip [2]].NAME;
						}
						mess += " の熟練度が上昇";
						Sound.PlaySe ( "item_get",-1 );
					} else {
						mess = "これ以上、熟練度は上がらない";
					}
					
					Data.ui.SetMessage ( mess, 999 );
					
					Data.is_state = STATE.EVENT_1;
					evno = 0;
					step2 = 1;

					// Only a default boss battle (`is_Boss` 1) counts towards `dungeon_num`.
					if( is_Boss == 1 ){
						Data.sd.dungeon_num ++;
					}

				}
				break;
			case 3:
			case 4:
			case 5:
				// Steps 3, 4 and 5 check equipment slots 0, 1 and 2. Slot 0 proceeds after 0.5 s.
				// Later slots proceed at once if no message is open, or after 1 s if one is still
				// showing.
				if ( ( Data.ui.GetMessActhive () && wait > 1.0f ) || ( (!Data.ui.GetMessActhive ()) && step != 3 ) || ( step == 3 && wait > 0.5f )) {
					if ( step2 == 0 ) {
						// A gauge of exactly 100 is a level-up. The message suffix depends on
						// which `EQ_EXP2` threshold the owned count of that item now equals, and a
						// type below 10 raises MP instead of HP.
						if ( Data.e0 [(step - 3)] == 100 ) {
							byte id = Data.sd.equip [step - 3];
							Data.sd.lvup_num++;
							Data.ui.SetEquip ();
							string mess = Data.csv_item [id].NAME;

							if ( Data.EQ_EXP2 [0] == Data.sd.item [id] ) {
								mess += " を極めた！";
							}
							if ( Data.EQ_EXP2 [1] == Data.sd.item [id] ) {
								mess += " をさらに極めた！";
							}
							if ( Data.EQ_EXP2 [2] == Data.sd.item [id] ) {
								mess += " を限界まで極めた！";
							}
							if ( Data.EQ_EXP2 [3] == Data.sd.item [id] ) {
								mess += " を極限まで極めた！";
							}
							if ( Data.csv_item [id].TYPE < 10 ) {
								mess += "\n最大ＭＰが２上昇！";
							} else {
								mess += "\n最大ＨＰが２上昇！";
							}		
							next_ok = true;
							Data.playercontroller.time = 0.5f;
							Data.ui.SetMessage ( mess, id );
							Data.is_state = STATE.EVENT_1;
							evno = 0;
							
							Data.playercontroller.LvUp ( id );
							
							// Holds here until the player advances; `NextEvent` then zeroes the
							// slot's bar and moves to the next step.
							step2 = 1;
						} else {
							step2 = 0;
							wait = 0;
							step++;
							// On reaching slot 2 outside training, the sequence can branch to the
							// chip-drop step 8. This happens always for chains and special
							// battles, always for enemies 20 and 40, and for other non-boss
							// battles with chance (250 + 40 × `UP_SOUL` items) / 1000, which is
							// 33% with 2 items.
							if ( step == 5 && battle_num_max != -1 ) {
								if ( battle_num_max != 0 ) {
									step = 8;
									Data.mapdata.update_chip_this ( Data.PosX, Data.PosY );

								} else {
									//アイコンキャラとか例外設定
									if( Data.nEnemyLast == 20 || Data.nEnemyLast == 40 ){
										step = 8;
									}
									else if( is_Boss != 1 && UnityEngine.Random.Range(0,1000) < 250 + Data.sd.item[Data.i_UP_SOUL] * 40 ){
										// Going to step 8 here skips the slot 2 check.
										step = 8;	//宝箱獲得
									}
								}
							}
						}
					}
				}
				break;
			case 6:																						//プレイヤーを移動、集中線演出
				// Return to the field. The player flies back to the tile with a spin of 720° added
				// to its saved rotation, while the camera and map return and the backdrop fades
				// out.
				if ( wait > 1.0f ) {
					wait = 0;
					step = 7;
					step2 = 0;
					Data.player.transform.eulerAngles = new Vector3 ( 20, 0, 0 );
					
					iTween.MoveTo ( Data.player, iTween.Hash ( "x", Data.PosX * Data.CHIP_SIZE, "y", -Data.PosY * Data.CHIP_SIZE, "z", 0, "time", 1.5f, "easetype", iTween.EaseType.easeOutQuart ) );
					iTween.ScaleTo ( Data.player, iTween.Hash ( "x", 6f, "y", 6f, "z", 6f, "time", 1.5f, "easetype", iTween.EaseType.easeOutQuart ) );
					iTween.RotateTo ( Data.player, iTween.Hash ( "z", Data.sd.player_rot + 720, "time", 1 ) );
					
					Data.DelAllEffect ();
					// Zeroing the enemy count here lets the next `GoEvent` fill `Data.Enemy` from
					// index 0 again.
					Data.nEnemyCountMAX = 0;
					battle_num = 0;
					Data.playercontroller.time = 1.6f;
					
					Vector3 pos = new Vector3 ( Data.PosX * Data.CHIP_SIZE, -Data.PosY * Data.CHIP_SIZE, 0 );
					iTween.MoveTo ( Camera.main.gameObject, iTween.Hash ( "x", pos.x, "y", pos.y + Data.DEF_CAM_Y, "z", Data.DEF_CAM_Z, "time", 1.5f, "easetype", iTween.EaseType.easeOutQuart ) );
					
					Data.map.SetActive ( true );
					iTween.ColorTo ( Battle_BackBmp, Color.clear, 1.5f );
					
					Data.PlayEffectRnd ( EFF_MOVE.ENCOUNT_END, 0, Vector3.zero, 0f, 50f, Vector3.zero );
					Data.PlayEffectRnd ( EFF_MOVE.ENCOUNT_END, 0, Vector3.zero, 0f, 40f, Vector3.zero );
					
					Data.ui.SetArrowImage ( 3 ); //3=field
					CheckTown ();
					//現在の場所ではない場合　かつ　踏破したブロックではない  lay2無事に戻すためにも必須。
					if ( Data.GetFlag ( Data.PosX + Data.PosY * Data.MAP_X ) == 0 ) {
						// Flag index x + y × `MAP_X` marks a tile as visited; `move_num` counts
						// each tile only once. The second flag at + `MAP_SIZE` is always set, and
						// `SetMapChipSUB` spawns icons only where that flag is 0.
						Data.sd.move_num++;
						Data.SetFlag ( Data.PosX + Data.PosY * Data.MAP_X );
					}
					Data.SetFlag ( Data.PosX + Data.PosY * Data.MAP_X + Data.MAP_SIZE );
					if ( battle_num_max != 0 && battle_num_max != -1 ) {
						Data.mapdata.update_chip_this ( Data.PosX, Data.PosY );
					}
					battle_num_max = 0;
					Data.nEnemyLast = 0;
					Data.AttackTime = 0;
					Data.AttackNum = 0;
					
					Data.Banner = 1;
					Data.ui.SetUnderMessage_off ();
					// A support bonus becomes available after 30 visited tiles, when no type 1
					// bonus is active, interstitials are not -1, and more than 240 seconds have
					// passed since `sub_time`. Ticks are 100 ns, so the difference is divided by
					// `TicksPerSecond`.
					if( Data.sd.move_num >= 30 && Data.is_bonus != 1 && Data.Interstitial != -1 ){
						System.DateTime time0 =new System.DateTime(Data.sd.sub_time);
						System.DateTime time1 = System.DateTime.Now;
						if(((time1.Ticks-time0.Ticks)/System.TimeSpan.TicksPerSecond)>240){
							Data.is_bonus = 2;
							CheckTown ();
						}
					}
					// The state is set to `BATTLE_START`, which blocks input during the tween.
					// Step 7 then restores `FIELD` after 1.6 s, matching the 1.5 s movement
					// tweens.
					Data.sd.time = System.DateTime.Now.Ticks;
					Data.update ++;
					Data.is_state = STATE.BATTLE_START;
					Data.save ();
					
				}
				break;
			case 7:																						//プレイヤー移動
				if ( wait > 1.6f ) {
					wait = 0;
					step = 0;
					step2 = 0;
					Data.is_state = STATE.FIELD;
					Battle_BackBmp.SetActive ( false );
				}
				break;
			case 8:																						//特殊チップ獲得
				// Chip drop. The item number is derived from the last enemy: id + 252, or 373 +
				// (id − 140) from id 140 upward. Id 5 gives 257 and id 150 gives 383.
				if ( wait > 0.5f && step2 == 0 ) {
					step2 = 1;
					int get_no = Data.nEnemyLast+252;	//称号＋魔獣ソウル
					if( Data.nEnemyLast >= 140 ){
						get_no = 373+(Data.nEnemyLast-140);
					}
					if( battle_num_max != 0 || Data.nEnemyLast == 20 || Data.nEnemyLast == 40 ){
						//連戦情報
						int rnd = UnityEngine.Random.Range(0,4);
						// Chains and enemies 20 and 40 instead give one of four stat items, with
						// equal chance.
						if( rnd == 0 ){
							get_no = Data.i_HP2;
						}
						else if( rnd == 1 ){
							get_no = Data.i_MP2;
						}
						else if( rnd == 2 ){
							get_no = Data.i_STR2;
						}
						else if( rnd == 3 ){
							get_no = Data.i_DEF2;
						}
					}
					else if(Data.en[Data.nEnemyLast].BMP !=  0	&&	  Data.sd.item[Data.en[Data.nEnemyLast].BMP] == 0	){		//ボス(？)
						// Otherwise an enemy whose `BMP` names an item not yet owned gives that
						// item.
						get_no = Data.en[Data.nEnemyLast].BMP;
					}
					// Numbers below 253 are always given. Soul items stop after three copies, and
					// then control returns to step 3.
					if( get_no < 253 || Data.sd.item[get_no] < 3 ){		//3未満なら獲得
						Data.GetItem( get_no );
						
						if( get_no < 253 ){
							Data.ui.SetMessage ( Data.ItemGetMess(get_no), get_no );
						}
						else{
							// The soul message is picked from the owned count after `GetItem`;
							// each count describes a further effect against that enemy.
							if( Data.sd.item[get_no] == 1 ){
								Data.ui.SetMessage ( "【魔獣のソウル】を入手した\n（この敵からのダメージが低下）", get_no );
							}
							else if( Data.sd.item[get_no] == 2 ){
								Data.ui.SetMessage ( "【魔獣のソウル】を入手した\n（この敵へのダメージが上昇）", get_no );
							}
							else if( Data.sd.item[get_no] == 3 ){
								Data.ui.SetMessage ( "【魔獣のソウル】を入手した\n（この敵の弱点が出現）", get_no );
							}
							else{
								Data.ui.SetMessage ( "【魔獣のソウル】を入手した\n（この敵の攻撃力が半減）", get_no );
							}
						}
						Data.is_state = STATE.EVENT_1;
						Data.mapdata.update_chip_this ( Data.PosX, Data.PosY );
						next_ok = true;
						Data.playercontroller.time = 0.5f;
						evno = 0;
					}
					else{
						// No drop is possible, so the slot checks are re-entered at slot 0 with a
						// fresh timer.
						step = 3;
						step2 = 0;
						wait = 0;
					}

				}
				break;
				
			case 10:																								//戦闘開始
				// After 1.3 s of intro tweens the battle starts. The under-message tells a normal,
				// a special or a chain battle apart, and shows "battle/total" for a chain.
				if ( wait > 1.3f ) {
					wait = 0;
					step = 0;
					Data.map.SetActive ( false );
					Data.ui.SetArrowImage ( 7 );
					Data.is_state = STATE.BATTLE;
					if ( battle_num_max == 0 ) {//通常戦闘
						// The control hints appear only in the first three normal battles, counted
						// by `nGideNum`.
						if (Data.nGideNum < 3) {
							Data.ui.SetUnderMessage ("タップでスキル発動");
							Data.ui.SetUnderMessage ("フリックで移動＆攻撃");
							Data.nGideNum++;
						}
					} else if ( battle_num_max == 1 ) {	//特殊敵
						Data.ui.SetUnderMessage ("強敵出現！");
					} else if ( battle_num_max > 1 ) {				//連戦
						Data.ui.SetUnderMessage ( "連戦："+battle_num+"/" + battle_num_max );
					}
					if( Data.sd.sp_skill >= 10000 ){
						Data.ui.TownOpen();
					}
					// In high-speed mode (flag 8394, toggled by step 58), or when the time scale
					// is at least 10, each living enemy is tinted and given `RandamBreak(1500)`.
					if( Data.GetFlag(8394) == 1 || Time.timeScale >= 10.0f ){
						for (i=0 ; i<Data.nEnemyCountMAX ; i++) {
							if( Data.Enemy[i] != null ){
								Data.Enemy [i].mySpriteRenderer.material.color = new Color ( 10, 10, 10, 0.75f );
								Data.Enemy [i].RandamBreak(1500);
							}
						}
					}
				
				}
				break;
			case 11:																						//熟練度訓練
				// Paid training. `CheckEvent` checks the gold before reaching here.
				// `battle_num_max` -1 makes step 5 go straight to step 6 with no drop, and the
				// slot checks start from step 3.
				Data.sd.gold -= (uint)(GoldRate_EQ () * 10);
				Data.ui.SetCoin ();
				battle_num_max = -1;
				Data.ui.SetMessage ("装備品の熟練度が上昇", -1);
				Data.ui.UpdateEquip ( 12 );
				step = 3;
				step2 = 0;
				wait = 0;
				break;


			case 20:																						//明転 暗→明
				// Steps 20 to 23 fade `Data.sol.intensity` towards a target at `direct_speed` per
				// second. Reaching the target sets `wait` to `wait_max` so the step ends. The step
				// also ends if `wait_max` runs out first: a fade from 0 to -2 at 0.5/s needs 4 s,
				// so `ZOOM` 10 cuts it at 1 s.
				if ( Data.sol.intensity > -2.0f ) {
					Data.sol.intensity -= Time.deltaTime * direct_speed;
				} else {
					wait = wait_max;
					Data.sol.intensity = -2.0f;
				}
				break;
			case 21:																						//暗転 明→暗
				if ( Data.sol.intensity < 0.0f ) {
					Data.sol.intensity += Time.deltaTime * direct_speed;
				} else {
					wait = wait_max;
					Data.sol.intensity = 0.0f;
				}
				break;
			case 22:																						//強調暗転 明→強調
				// `SUB` 1 on the current row limits the emphasis fade to 1.0; any other value goes
				// to 2.0.
				if ( Data.csv_ev [evno].SUB == 1 ) {
					if ( Data.sol.intensity < 1.0f ) {
						Data.sol.intensity += Time.deltaTime * direct_speed;
					} else {
						wait = wait_max;
						Data.sol.intensity = 1.0f;
					}
				} else {
					if ( Data.sol.intensity < 2.0f ) {
						Data.sol.intensity += Time.deltaTime * direct_speed;
					} else {
						wait = wait_max;
						Data.sol.intensity = 2.0f;
					}
				}
				break;
			case 23:																						//明転 強調→明
				if ( Data.sol.intensity > 0.0f ) {
					Data.sol.intensity -= Time.deltaTime * direct_speed;
				} else {
					wait = wait_max;
					Data.sol.intensity = 0.0f;
				}
				break;
			case 24:																						//指定秒数 ロード待ちプラス
				// While the block load is under 165 or the row has `ZOOM` 99, the decrement
				// cancels the frame's increment and the timer stands still.
				if ( Data.blockLoad < 165 || Data.csv_ev [evno].ZOOM == 99 ) {
					wait -= Time.deltaTime;
				}
				break;
			case 25:																						//SE
				if ( step2 == 0 ) {
					step2 ++;
					// The sound name is the row's message minus its last character; steps 26 and
					// 28 trim names the same way.
					Sound.PlaySe ( Data.csv_ev [evno].mess.Substring ( 0, ( Data.csv_ev [evno].mess.Length - 1 ) ) ,-1 );
				}
				break;
			case 26:																						//BGM OFF
				if ( step2 == 0 ) {
					step2 ++;
					// `NO` 100 fades the music out to silence over 2 s; any other value fades over
					// 1 s into the named track.
					if ( Data.csv_ev [evno].NO == 100 ) {
						Sound.StopBgm_Fade ( 2.0f, "0" );
					} else {
						Sound.StopBgm_Fade ( 1.0f, Data.csv_ev [evno].mess.Substring ( 0, ( Data.csv_ev [evno].mess.Length - 1 ) ) );
					}
					
				}
				break;
			case 27:																						//SHAKE
				// `wait` is 0 only on the first frame after `GoEvent`, so a single short shake is
				// started.
				if ( wait == 0 ) {
					iTween.ShakePosition ( Camera.main.gameObject, iTween.Hash ( "y", 0.5f, "time", 0.05f ) );
				}
				break;
			case 28:																						//イベント絵表示
				if ( step2 == 0 ) {
					step2 ++;
					Data.ui.SetEventGraphic ( Data.csv_ev [evno].mess.Substring ( 0, ( Data.csv_ev [evno].mess.Length - 1 ) ) );
				}
				break;
				
				
			case 30:																					//戦闘終了　同じ場所で敗北
				// Defeat. The player goes back to the previous tile, and each enemy's block data
				// is cleared and its body and shadow faded and destroyed after 1 s. The sequence
				// then continues as a return to the field through step 6.
				Data.PosX = Data.PosX_old;
				Data.PosY = Data.PosY_old;
				Data.is_state = STATE.EVENT_1;
				for( i=0 ; i<Data.nEnemyCountMAX ; i++ ){
					if( Data.Enemy[i] != null ){
						Data.Enemy[i].DaedBlock();	//ブロック情報削除
						iTween.ColorTo(Data.Enemy[i].gameObject, Color.clear, 1);
						iTween.ColorTo(Data.Enemy[i].myShadow,Color.clear,1);
						Destroy(Data.Enemy[i].gameObject,1);
						Destroy(Data.Enemy[i].myShadow, 1);
						
					}
				}
				Data.nEnemyCountMAX = 0;
				battle_num_max = 0;
				wait = 0;
				step = 6;
				break;
			case 31:																					//休憩
				// The inn charges `GoldRate` × 10, refills everything, and picks a new random
				// seed. The seed is stored in the save so that `SetMapChipSUB` rebuilds the icons
				// in a new layout that stays stable until the next reseed.
				Data.sd.gold -= (uint)GoldRate()*10;
				Data.AddHp ( 9999 );
				Data.AddMp ( 9999 );
				Data.AddSp ( 99999 );
				Data.ui.SetCoin ();
				Data.ui.SetHpBar(0);
				Data.ui.SetGem();
				Data.ui.SetMessage("マップアイコンが更新", -1);
				Random.seed = Data.sd.randam_seed = System.Environment.TickCount;
				SetMapChipSUB ();
				break;
			case 32:																					//色塗替え
				int mapchip = 0;
				
				// The colour index is the original chip under the player minus 448. On each
				// visited tile of that colour, except hole chips (389), the second flag is
				// cleared, so `SetMapChipSUB` can spawn icons there again.
				short color =Data.mapdata.layer2_old.Get ( Data.PosX, Data.PosY );
				color -= 448;
				for (i=0; i<Data.MAP_SIZE ; i++) {
					mapchip = Data.mapdata.layer2_old.Get ( i%Data.MAP_X, i/Data.MAP_X );
					mapchip -= 448;
					if( mapchip == color ){
						if( Data.GetFlag ( i ) == 1 && Data.mapdata.layer2.Get ( i%Data.MAP_X, i/Data.MAP_X ) != 389 ){
							Data.ResetFlag ( Data.MAP_SIZE + i );
						}
					}
				}
				// Flag 8192 + 100 + colour marks this colour as done. `GoEvent` reads the same
				// flag to make its battles `is_Boss` 2, and `SetMapChipSUB` reads it to stop
				// placing the 354 chip.
				Data.SetFlag( 8192 + 100 + color );
				Data.sd.crystal_num ++;
				Sound.PlaySe("clier",-1);
				Random.seed = Data.sd.randam_seed = System.Environment.TickCount;
				SetMapChipSUB ();
				Data.ui.SetMessage("マップ上のアイコンが更新", -1);
				break;
			case 33:
				Data.is_state = STATE.EVENT_1;
				// Warps to the checkpoint that `CheckTown` last stored at a shop or quest tile,
				// then reuses step 6 for the return animation and flags.
				Data.PosX = Data.sd.mapx_cp;
				Data.PosY = Data.sd.mapy_cp;
				Data.player.transform.position = new Vector3 ( Data.PosX * Data.CHIP_SIZE, -Data.PosY * Data.CHIP_SIZE, 0 );
				Data.player.transform.localScale = new Vector3 ( 3, 3, 3 );
				Camera.main.gameObject.transform.position = new Vector3 ( Data.PosX * Data.CHIP_SIZE, -Data.PosY * Data.CHIP_SIZE + Data.DEF_CAM_Y, Data.DEF_CAM_Z );
				Data.map.SetActive ( true );
				Data.nEnemyCountMAX = 0;
				wait = 0;
				step = 6;
				break;
				
			case 34://指定イベントへ
				// After `wait_max`, the script jumps to the event numbered by this row's `NO`
				// through `DirectEvent`.
				if( wait >= wait_max ){
					wait = 0;
					step = 0;
					step2 = 0;
					DirectEvent (Data.csv_ev [evno].NO);
				}
				break;
				
			case 40://クイックメニュー OPEN
				Data.ui.UpDownMenu ();
				wait = wait_max;
				break;
			case 41://クイックメニュー CLOSE
				Data.ui.UpDownMenu_out ();
				wait = wait_max;
				break;
				
			case 50:
				Sound.VolumeUp();
				break;
			case 51:
				Sound.VolumeDown();
				break;
			case 52:	/// デバッグGET ★重要場所(A2) ほぼ全ソウル　おとがない
				//前衛ソウル
				Data.AddHp ( 9999 );
				Data.AddMp ( 9999 );
				for(i = 0 ; i<512 ; i++){
					Data.sd.item[i] = 1;
				}
				break;
			case 53:	/// デバッグGET 前衛系強化
				Data.is_bonus = 1;
				for(i = 21 ; i<185 ; i++){
					Data.sd.item[i] = (byte)(Data.EQ_EXP2[0]-1);
				}
				break;
			case 54:										//セーブ
				Data.save ();
				break;
			case 55:
			case 59:
				// Step 59 restarts with mode 1. Step 55 wipes preferences and reloads, falling
				// back to mode 0 when no save is loaded. Both then run story event 6 and place the
				// player and camera at the saved map position.
				if( step == 59 ){
					Data.ReStart(1);
				}
				else{
					PlayerPrefs.DeleteAll ();
					Data.sd = Data.load (); 
					if( Data.sd == null ){
						Data.ReStart(0);
					}
				}
				Data.SetFlag ( 8402 );
				Data.eventroot.is_story = 2;
				Data.eventroot.DirectEvent (6);
				Data.ui.UpDownMenu_out ();
				Data.PosX_old = Data.PosX = Data.sd.mapx;
				Data.PosY_old = Data.PosY = Data.sd.mapy;
				Data.player.transform.position = new Vector3 ( Data.PosX * 16, -Data.PosY * 16, 0 );		//移動
				Camera.main.gameObject.transform.position = new Vector3 ( Data.PosX * Data.CHIP_SIZE, -Data.PosY * Data.CHIP_SIZE+Data.DEF_CAM_Y, -5 );
				Data.eventroot.SetMapChipSUB ();
				Data.ui.SetEquip ();
				Data.ui.SetEquip ();
				Data.ui.SetCoin ();
				Data.ui.SetGem();
				Data.ui.SetSpBar();
				Data.ui.SetHpBar(0);
				Data.playercontroller.Equip(-1);
				break;
			case 56:
				string url = "https://twitter.com/RentaTia";
				// Builds share text from the event message saved in `etc_int[0]`, which `GoEvent`
				// sets one time in ten for text rows with `ZOOM` 0 or 2. It replaces "nn" with a
				// space and appends the player's stats.
				string text = "『"+Data.csv_ev[Data.sd.etc_int[0]].mess+"』\n";
				text = text.Replace("nn"," ");	//nnを空白に
				text +=	"HP "+Data.sd.maxhp+"："+
						"MP "+Data.sd.maxmp+"：";
				text +=	"STR "+Data.sd.str+"：";
				text +=	"DEF "+Data.sd.def+"：";
				text +=	"踏破 "+Data.sd.move_num+"：";
				text +=	"討伐 "+Data.sd.break_num+"\n";
				text +=	"【心鎧リコレクト】";
				SocialConnector.Share(text,url,null);
				break;
			case 57:
				Application.OpenURL("https://play.google.com/store/apps/details?id=com.rentatia.soularmorrecollect");
				break;
			case 58:
				// Toggles flag 8394, which the messages name as high-speed mode.
				if(Data.GetFlag(8394) == 0){
					Data.ui.SetMessage("高速モードをONにしました",-3);
					Data.SetFlag(8394);
				}
				else{
					Data.ui.SetMessage("高速モードをOFFにしました",-3);
					Data.ResetFlag(8394);
				}
				break;
			}

			// Steps 50 to 59 act on one frame only and then return to idle.
			if( step >= 50 && step <= 59 ){
				step = 0;
				wait = 0;
			}
			
			// Any step from 20 up whose timer has run out is closed here. `step2` is set to 100 so
			// `NextEvent` keeps the current message, then the next row runs. Steps 30 to 34 also
			// reach this check.
			if (step >= 20 && wait >= wait_max) {
				step = 0;
				wait = 0;
				step2 = 100;
				NextEvent (-1);
			}

			// Skipped only by the early return in step 1.
			wait += Time.deltaTime;
		}
	}


	/// <summary>
	/// Returns false for battle chips (448 and up, 386, 387), which are the same chips `CheckEvent`
	/// turns into battles.
	/// </summary>
	public bool CheckEvent_WalkOk(int x,int y){
		short mapnum = Data.mapdata.layer2.Get ( x,y );
		if( mapnum >= 448 || mapnum == 386 || mapnum == 387) {								//戦闘可
			return false;
		}
		return true;
	}
	//進入時
	public bool CheckEvent(){
		// `c` is the roll for the weighted battle pick below, in the range 0 to 99. Resetting
		// `nEnemyCount` lets `GoEvent` fill `Data.Enemy` from slot 0.
		int c = UnityEngine.Random.Range(0, 100 );
		int c2 = 0;
		Data.nEnemyCount = 0;


		// Dispatches on the current map chip. The return value is false when a battle starts, a
		// story tile is locked, or a plain tile other than 385 or 334 is entered, and true
		// otherwise.
		short mapnum = Data.mapdata.layer2.Get ( Data.PosX, Data.PosY );
		// A hole chip runs the first 'K' or 'H' row placed at this tile.
		if (mapnum == 389) {												//背景、穴 Ｈ
			for (int n = 0; n < Data.csv_ev.Length; n++) {
				if ( Data.csv_ev [n].TYPE == 'K' || Data.csv_ev[n].TYPE == 'H' ) {
					if ( Data.csv_ev [n].X_CHIP == Data.PosX && Data.csv_ev [n].Y_PER == Data.PosY ) {
						GoEvent ( n );
						break;
					}
				}
			}
		} else if (mapnum == 388 || mapnum == 389) {					//背景、宝箱
			for (int n = 0; n < Data.csv_ev.Length; n++) {
				if ( Data.csv_ev [n].TYPE == 'K' || Data.csv_ev[n].TYPE == 'H' ) {
					if ( Data.csv_ev [n].X_CHIP == Data.PosX && Data.csv_ev [n].Y_PER == Data.PosY ) {
						GoEvent ( n );
						break;
					}
				}
			}
			// On a first visit, a short input pause is set after the treasure event.
			if ( Data.GetFlag ( Data.PosX + Data.PosY * Data.MAP_X ) == 0 ) {
				Data.playercontroller.time = 0.8f;
			}
		} else if (mapnum == 391) {										//背景、物語
			for (int n = 0; n < Data.csv_ev.Length; n++) {
				if ( Data.csv_ev [n].TYPE == 'X' ) {
					if ( Data.csv_ev [n].X_CHIP == Data.PosX && Data.csv_ev [n].Y_PER == Data.PosY && !CheckFlag ( n ) ) {
						// A story tile needs `event_num` to reach the row's `ZOOM`. With `ZOOM` 5
						// and 3 collected, the message reports 2 missing and no event starts.
						if ( Data.csv_ev [n].ZOOM > Data.sd.event_num ) {
							float need = (Data.csv_ev [n].ZOOM-Data.sd.event_num);
							Data.ui.SetMessage ( "ココロが"+need+"足りない", -1 );
							return false;
						}
						Sound.StopBgm_Fade ( 1.0f, "bgm_kioku" );
						is_story = 2;
						Data.Banner = 2;
						SetEventFlag ( n );
						Data.mapdata.update_chip_this( Data.PosX,Data.PosY );
						DirectEvent ( Data.csv_ev [n].NO );
						break;
					}
				}
			}
		}
		else if (mapnum == 419) {										//背景、物語 風化版
			for (int n = 0; n < Data.csv_ev.Length; n++) {
				// The first 'B' row at this tile runs with no flag check; `SetMapChipSUB` stops
				// showing the chip once the tile is visited.
				if ( Data.csv_ev [n].TYPE == 'B' && Data.csv_ev [n].X_CHIP == Data.PosX && Data.csv_ev [n].Y_PER == Data.PosY ) {
					GoEvent ( n );
					break;
				}
			}
		} else if (mapnum == 385 || (mapnum >= 325 && mapnum <= 336)) {	//背景、単純
			// Runs the first enabled text row here, marking it done beforehand so `CheckFlag`
			// hides it later.
			for (int n = 0; n < Data.csv_ev.Length; n++) {
				if ( Data.csv_ev [n].TYPE == 't' ) {
					if ( Data.csv_ev [n].X_CHIP == Data.PosX && Data.csv_ev [n].Y_PER == Data.PosY&& !CheckFlag ( n ) ) {
						//イベント起動
						SetEventFlag ( n );
						GoEvent ( n );
						break;
					}
				}
			}
			// Except for chips 385 and 334, the music fades out and false is returned.
			if ( mapnum != 385 && mapnum != 334 ) {	//宝箱、記憶の結晶
				Sound.StopBgm_Fade ( 1.0f, "0" );
				return false;
			}
		} else if (mapnum == 322 || mapnum == 353 || mapnum == 354 ||  mapnum == 417 ||  mapnum == 418|| mapnum == 420|| mapnum == 421|| mapnum == 422|| mapnum == 423|| mapnum == 424) {	//背景、店
			// `color` first holds the tile's colour index, the original chip minus 448, and is
			// reused below for costs and amounts.
			int color = Data.mapdata.layer2_old.Get ( Data.PosX, Data.PosY );
			color -= 448;
			// The pickup chips revert to the original map chip once stepped on; the office (322),
			// warp (353) and 354 stay in place.
			if (mapnum != 322 && mapnum != 353 && mapnum != 354) {	//店以外で踏んだら踏んだものになる
				Data.mapdata.update_chip_this ( Data.PosX, Data.PosY );
			}
			if( mapnum == 417 || mapnum == 418 || mapnum == 423 || mapnum == 424 ) { //特殊通貨 or 支援
				if( Data.sd.move_num >= 30 && Data.is_bonus != 1 && Data.Interstitial != -1 ){
					System.DateTime time0 =new System.DateTime(Data.sd.sub_time);
					System.DateTime time1 = System.DateTime.Now;
					if(((time1.Ticks-time0.Ticks)/System.TimeSpan.TicksPerSecond)>240){
						Data.is_bonus = 2;
						CheckTown ();
					}
				}
			}
			// The office offers training only when the player can afford `GoldRate_EQ` × 10. With
			// `lvup_num` 0 that is 380 G.
			if (mapnum == 322) {													//事務所
				color = GoldRate_EQ () * 10;
				if ( Data.sd.gold >= color ) {
					Data.eventroot.DirectEvent ( 12 );
				} else {
					Data.ui.SetMessage ( "訓練するには" + color + "G必要", -1 );
				}
			}
			else if (mapnum == 353) {											//ワープ
				Data.ui.SetLR ( true );
				Data.ui.SetMessage ( "他の場所へワープできる", -1 );
			}
			else if (mapnum == 354) {
				
				//踏んでいない、かつベースキャンプ設定もされていない、かつお宝の場所ではない
				bool noFirst = true;
				// Event 9 fires only if no tile of this colour is both unvisited and without its
				// second flag.
				int mapchip = 0;
				for (int i=0; i<Data.MAP_SIZE ; i++) {										
					mapchip = Data.mapdata.layer2_old.Get ( i%Data.MAP_X, i/Data.MAP_X );
					mapchip -= 448;
					if( mapchip == color ){			
						if( Data.GetFlag( i ) == 0 && Data.GetFlag( i+Data.MAP_SIZE ) == 0){
							noFirst = false;
							break;
						}
					}
				}
				if( noFirst ){
					Data.eventroot.DirectEvent ( 9 );
				}
				else{
					Data.ui.SetMessage ( "今は何も起きない", -1 );
				}
			} else if (mapnum == 417 || mapnum == 418) {						//踏むとお金が獲得できる
				Vector3 pos2 = new Vector3 ( Data.PosX * Data.CHIP_SIZE, -Data.PosY * Data.CHIP_SIZE, 0 );
				if( mapnum == 418 ){
					// Chip 418 gives `GoldRate` × 14 and chip 417 gives × 7, each raised by 5% per
					// bonus item. With `GoldRate` 100 and 2 items, chip 418 gives 100 × 14 × 110 /
					// 100 = 1540.
					color = GoldRate ()*14*(100+Data.sd.item[Data.i_MAP_BOX]*5)/100;													//お金を拾ってくる
				}
				else{
					color = GoldRate ()*7*(100+Data.sd.item[Data.i_MAP_GOLD]*5)/100;													//お金を拾ってくる
				}
				Data.sd.gold += (uint)color;
				Data.ui.SetCoin ();
				Sound.PlaySe ( "money",-1 );
				StartCoroutine ( Data.EffectSetRnd ( EFF_MOVE.GOLD_GET, 0,pos2, 0.0f, 3.0f, Vector3.one * 10 , 360) );
				Data.playercontroller.time = 0.75f;
				Data.ui.SetMessage("お金を"+color.ToString()+"入手した" , -1);

			} else if (mapnum == 424) {											//踏むとＨＰが回復する
				Vector3 pos2 = new Vector3 ( Data.PosX * Data.CHIP_SIZE, -Data.PosY * Data.CHIP_SIZE, 0 );
				Data.effectroot.PlayEff_Bounsu ( pos2, mapnum );
				// HP heal is a sixth of max HP plus 5 per item. With 600 max HP and 2 items it
				// heals 110.
				color = Data.sd.maxhp / 6;
				if ( Data.sd.item [Data.i_MAP_HP] != 0 ) {
					color += Data.sd.item [Data.i_MAP_HP] * 5;
				}													//ＨＰを回復する
				Data.AddHp ( color );
				Data.ui.SetMessage("ＨＰが"+color.ToString()+"回復した" , -1);		
				Data.playercontroller.time = 0.75f;
				Sound.PlaySe ( "heal",-1 );
			} else if (mapnum == 423) {											//踏むとＭＰ回復する
				Vector3 pos2 = new Vector3 ( Data.PosX * Data.CHIP_SIZE, -Data.PosY * Data.CHIP_SIZE, 0 );
				Data.effectroot.PlayEff_Bounsu ( pos2, mapnum );
				// MP heal is a quarter of max MP plus 5 per item.
				color = Data.sd.maxmp / 4;
				if ( Data.sd.item [Data.i_MAP_MP] != 0 ) {
					color += Data.sd.item [Data.i_MAP_MP] * 5;
				}													//ＭＰを回復する
				Data.AddMp ( color );
				Data.ui.SetMessage("ＭＰが"+color.ToString()+"回復した" , -1);		
				Data.playercontroller.time = 0.75f;
				Sound.PlaySe ( "heal",-1 );
			}
			
		} else if (mapnum >= 448 || mapnum == 386 || mapnum == 387) {						//戦闘へ
			//お金、討伐リセット
			if ( battle_num_max == 0 ) {
				// Only the first battle of an encounter resets the gold and bonus counters, so a
				// chain accumulates them across its battles.
				Data.getgold = 0;
				Data.Bonus_BattleTime = 0;
				Data.Bonus_DamageCount = 0;
				Data.Bonus_UseSkill = 0;
			}
			// Chip 386 becomes a chain over the tile's original colour. Its length is the number
			// of enabled 'e' rows for that colour.
			if (mapnum == 386) {									//ロケーション連戦
				mapnum = Data.mapdata.layer2_old.Get ( Data.PosX, Data.PosY );
				battle_num_max = 0;
				for (int n = 0; n < Data.csv_ev.Length; n++) {
					if ( CheckFlag ( n ) ) {
						continue;
					}
					if ( Data.csv_ev [n].TYPE == 'e') {
						if (mapnum - 448 == Data.csv_ev [n].X_CHIP) {
							battle_num_max++;
						}
						//現状連戦なので必ず通常戦闘
					}
				}
			}
			
			world_lv = 0;
			// Chip 387 is a single special battle against the colour two steps higher. At index 22
			// (990/45) or above it wraps and sets `world_lv`: index 21 becomes 23, then 448 + 23 %
			// 22 + 1 = 450, with `world_lv` 1.
			if (mapnum == 387) {									//周回ボス
				battle_num_max = 1;
				mapnum = Data.mapdata.layer2_old.Get ( Data.PosX, Data.PosY );
				mapnum+=2;
				if(mapnum-448 >= 990/45){
					mapnum = (short)(448+(mapnum-448)%(990/45)+1);
					world_lv ++;
				}
			}
			// For a single battle, the `Y_PER` weights of the matching rows are added in order,
			// and the first total to reach `c` is picked. With weights 60 and 40 and `c` 70, the
			// second row is picked. If no total reaches `c`, no battle starts.
			for (int n = 0; n < Data.csv_ev.Length; n++) {
				if ( CheckFlag ( n ) ) {
					continue;
				}
				if ( Data.csv_ev [n].TYPE == 'e') {
					if (mapnum - 448 == Data.csv_ev [n].X_CHIP) {
						if (battle_num_max <= 1) {
							c2 += Data.csv_ev [n].Y_PER;
							if (c2 >= c) {
								GoEvent ( n );
								break;
							}
						} else {							// 連戦　指定場所移動
							// In a chain the rows are taken in order; the row at position
							// `battle_num` is the next fight.
							if (c2 == battle_num) {
								GoEvent ( n );
								break;
							}
							c2++;
						}
					}
				}
			}
			// A battle tile always returns false, even when no row matched.
			return false;
		}


		return true;
	}
	//動作イベントに進む
	public void GoEvent(int no) {
		// `evno` is set first because the branches below and later `NextEvent` calls read the row
		// through it.
		evno = no;
		Vector3 pos = new Vector3 ( Data.PosX * Data.CHIP_SIZE, -Data.PosY * Data.CHIP_SIZE, 0 );
		next_ok = false;
		//戦闘
		if ( Data.csv_ev [no].TYPE == 'e' ) {
			// The row's `ZOOM` is the base camera distance, adjusted below by enemy count.
			float range = Data.csv_ev [no].ZOOM;
			Data.Banner = 2;
			
			// `ZOOM` 60 marks the default boss. A colour whose completion flag (8192 + 100 +
			// colour, set in step 32) is on gets the extra-boss value 2.
			if ( Data.csv_ev [no].ZOOM == 60 ) {						//1面デフォルトボス
				is_Boss = 1;
			} else if ( Data.GetFlag ( 8192+Data.csv_ev [no].X_CHIP+100 ) == 1 ) {	//デフォルト追加ボス
				is_Boss = 2;
			} else{																	//通常戦闘
				is_Boss = 0;
			}
			//BGM
			
			if ( Data.csv_ev [no].OBJ [0] == 180 || Data.csv_ev [no].OBJ [0] == 204 || Data.csv_ev [no].OBJ [0] == 181 ) {
				// Music is picked in priority order: three specific enemy ids first, then chains,
				// then bosses, then enemies from 140 up, then the normal track.
				Sound.StopBgm_Fade ( 1.0f, "battle05" );
			} else if ( battle_num_max == 1 ) {				//特殊連戦
				Sound.StopBgm_Fade ( 1.0f, "battle03" );
			} else if ( battle_num_max != 0 ) {				//連戦
				Sound.StopBgm_Fade ( 1.0f, "battle03" );
			} else if( is_Boss == 2 ){						//追加ボス
				Sound.StopBgm_Fade ( 1.0f, "battle04" );
			} else if( is_Boss == 1 ){						//ボス
				Sound.StopBgm_Fade ( 1.0f, "battle04" );
			} else if( Data.csv_ev[no].OBJ[0] >= 140 ){
				Sound.StopBgm_Fade ( 1.0f, "battle02" );	//敵ボス
			}else{												//通常戦闘
				Sound.StopBgm_Fade ( 1.0f, "battle01" );
			}
			
			//生成
			if (Data.csv_ev [no].OBJ.Length >= 1) {
				// When the first id is 140 or more, one enemy is spawned per listed id, in order.
				if (Data.csv_ev [no].OBJ [0] >= 140 ) {
					for (int i = 0; i < Data.csv_ev [no].OBJ.Length; i++) {
						GameObject enemy_obj;
						enemy_obj = Instantiate ( Resources.Load ( "Enemys/mon0" ), pos + new Vector3 ( 0, 0.5f, 0 ) , Quaternion.identity ) as GameObject;
						Data.Enemy [Data.nEnemyCount] = enemy_obj.GetComponent<BlockRoot> ();
						Data.Enemy [Data.nEnemyCount].StartID ( Data.csv_ev [no].OBJ [i], Data.nEnemyCount );
						Data.nEnemyCount++;
					}
				} else if (Data.csv_ev [no].OBJ [0] % 40 >= 20) {		//確定2体
					// When the first id modulo 40 is 20 or more, three enemies are spawned: the id
					// itself, then twice the id minus 20. For example, 25 gives 25, 5 and 5.
					int rnd = 2;
					int rndno = 0;
					for (int i = 0; i <= rnd; i++) {
						rndno = Data.csv_ev [no].OBJ [0];		
						if (i != 0 && rnd > 1) {
							rndno -= 20;
						}
						GameObject enemy_obj;
						enemy_obj = Instantiate ( Resources.Load ( "Enemys/mon0" ), pos + new Vector3 ( 0, 0.5f, 0 ), Quaternion.identity ) as GameObject;
						Data.Enemy [Data.nEnemyCount] = enemy_obj.GetComponent<BlockRoot> ();
						Data.Enemy [Data.nEnemyCount].StartID ( rndno, Data.nEnemyCount );
						Data.nEnemyCount++;
					}
				} else {										//ランダム2体
					// Otherwise two enemies are spawned, or three, with a 10% chance of four.
					// Slots 0 and 3 use one random entry and slots 1 and 2 another.
					int rnd = UnityEngine.Random.Range ( 1, 3 );
					int rnd1 = UnityEngine.Random.Range ( 0, Data.csv_ev [no].OBJ.Length );
					int rnd2 = UnityEngine.Random.Range ( 0, Data.csv_ev [no].OBJ.Length );
					int rnd3 = 0;
					if (UnityEngine.Random.Range ( 0, 100 ) < 10) {
						rnd = 3;
					}
					for (int i = 0; i <= rnd; i++) {
						if (i == 0 || i == 3) {
							rnd3 = Data.csv_ev [no].OBJ [rnd1];
						} else {
							rnd3 = Data.csv_ev [no].OBJ [rnd2];
						}
						GameObject enemy_obj;
						enemy_obj = Instantiate ( Resources.Load ( "Enemys/mon0" ), pos + new Vector3 ( 0, 0.5f, 0 ), Quaternion.identity ) as GameObject;
						Data.Enemy [Data.nEnemyCount] = enemy_obj.GetComponent<BlockRoot> ();
						Data.Enemy [Data.nEnemyCount].StartID ( rnd3, Data.nEnemyCount );
						Data.nEnemyCount++;
					}
				}
			}
			//奥行微調整
			if( Data.nEnemyCount == 1 && range > 45 ){
				// Camera distance is clamped per count: one enemy is capped at 50, two get at
				// least 35, three are fixed at 40 and four at 50. A random 0 to 5 is then added.
				range = 50;		//一体の時は余り引かない
			}
			if( Data.nEnemyCount == 2 && range < 40 ){
				range = 35;		//二体の時は引かないと地面に刺さってしまう
			}
			else if( Data.nEnemyCount == 3 ){
				range = 40;
			}
			else if( Data.nEnemyCount == 4 ){
				range = 50;
			}
			range += UnityEngine.Random.Range ( 0f, 5f );
			// Scale for the formation offsets. A range of 37 gives about 1.23, so the enemies
			// spread further when the camera sits further back.
			float a = range/30;
			//表示位置調整
			if(Data.nEnemyCount == 1){
				Data.Enemy[0].transform.position += new Vector3(0,-0.2f,0)*a;
			}
			else if(Data.nEnemyCount == 2){
				// Two enemies stand one behind the other with a 1-in-3 chance; otherwise they
				// stand side by side.
				if(UnityEngine.Random.Range ( 0, 3 ) == 0){		//縦連戦
					Data.Enemy[0].transform.position += new Vector3(0,0.18f,0)*a;
					Data.Enemy[1].transform.position += new Vector3(0,-1,0)*a;
				}
				else{											//横連戦
					Data.Enemy[0].transform.position += new Vector3(-0.8f*1,0.18f,0)*a;
					Data.Enemy[1].transform.position += new Vector3(0.8f*1,0.18f,0)*a;
				}
			}
			else if(Data.nEnemyCount == 3){
				float first_y = 0.18f;	//一番目との高低差
				float side_y = -1;	//二、三番目の高低差
				if(UnityEngine.Random.Range ( 0, 2 ) == 0){		//上一中二三
					first_y = -1.0f;
					side_y = 0.18f;
				}
				Data.Enemy[0].transform.position += new Vector3(0	,first_y,0)*a;
				Data.Enemy[1].transform.position += new Vector3(-1.10f,side_y,0)*a;
				Data.Enemy[2].transform.position += new Vector3(1.10f,side_y,0)*a;
				
			}
			else if( Data.nEnemyCount == 4 ){
				Data.Enemy[1].transform.position += new Vector3(-1.0f,0.18f,0) *a;
				Data.Enemy[2].transform.position += new Vector3(1.0f,0.18f,0)  *a;
				Data.Enemy[0].transform.position += new Vector3(-1.0f,-1,0) *a;
				Data.Enemy[3].transform.position += new Vector3(1.0f,-1,0) *a;
			}
			
			
			
			// The total is copied because `nEnemyCount` counts down as enemies die in
			// `CheckVictory`.
			Data.nEnemyCountMAX = Data.nEnemyCount;
			
			// The camera pulls back to z = -range × 0.1, so a range of 37 puts it at -3.7. The
			// backdrop moves to +range × 0.1, and the player shrinks and drops by 2 × `a`.
			iTween.MoveTo ( Camera.main.gameObject, iTween.Hash ( "x", pos.x, "y", pos.y-0.75f, "z", range * -0.1f, "time", 1.5f, "easetype", iTween.EaseType.easeOutQuart ) );
			Data.playercontroller.force_vec = Data.playercontroller.move_vec = Vector3.zero;
			Data.playercontroller.time = 1.5f;
			
			iTween.RotateTo ( Data.player, iTween.Hash ( "z", 0, "time", 1.0f, "delay", 0.55f ) );
			iTween.MoveTo ( Data.player, iTween.Hash ( "x", pos.x, "y", pos.y - 2 * a, "z", 0, "time", 1.0f, "easetype", iTween.EaseType.easeOutQuart ) );
			iTween.ScaleTo ( Data.player, iTween.Hash ( "x", 0.4f, "y", 0.4f, "z", 0.4f, "time", 1.5f, "easetype", iTween.EaseType.easeOutQuart ) );
			wait = 0;
			step = 10;
			battle_num++;
			Data.is_state = STATE.BATTLE_START;
			
			
			// The backdrop number comes from the terrain layer as (1 + chip % 32) / 2. Chains,
			// colour 15 and tower chips 324 to 333 (after the minus one) override it with fixed
			// numbers.
			int r = ( (1+Data.mapdata.layer.Get ( Data.PosX, Data.PosY ) % 32) / 2);
			short Maptype = Data.mapdata.layer2.Get ( Data.PosX, Data.PosY );
			Maptype--;
			if ( battle_num_max > 0 ) {
				r = 11;
			} else if ( Data.csv_ev[no].X_CHIP == 15 ) {
				r = 13;
			} else if ( Maptype >= 324 && Maptype <= 333 ) {		//塔
				if ( Maptype == 332 ) {						//立体
					r = 10;
				} else if ( Maptype == 324 || Maptype == 325 || Maptype == 326 ) {
					r = 15;		//ゲイズレー
				} else if ( Maptype == 327 ) {
					r = 14;		//格納庫
				} else {
					r = 9;		//飽和物質
				}
			}

			// The number is padded to two digits, so 9 loads "BG_Battle/BG_09".
			string str = r.ToString();
			str = "BG_Battle/BG_" + str.PadLeft (2, '0');
			mySpriteRenderer.sprite = Resources.Load<Sprite>(str);

			iTween.MoveTo ( Battle_BackBmp, iTween.Hash ( "x", 0, "y", 0, "z", range * 0.1f, "isLocal", true, "time", 1.5f, "easetype", iTween.EaseType.easeOutQuart ) );
			Battle_BackBmp.SetActive ( true );
			iTween.ColorTo ( Battle_BackBmp, Color.white, 1.5f );
			
			Data.PlayEffectRnd ( EFF_MOVE.ENCOUNT, 0, Vector3.zero, 0f, -1, Vector3.zero );
			Data.PlayEffectRnd ( EFF_MOVE.ENCOUNT, 0, Vector3.zero, 0f, 4f, Vector3.zero );
			Data.PlayEffectRnd ( EFF_MOVE.ENCOUNT_END, 0, Vector3.zero, 0f, 50f, Vector3.zero );
			
			Data.ui.SetMessage ( null, 0 );		//メッセージウィンドウ無し
			Data.ui.CloseEtcMove();
			Data.ui.TownClose();

			//宝箱
		} else if ( Data.csv_ev [no].TYPE == 'i'  || Data.csv_ev [no].TYPE == 'B') {
			int itemno = Data.csv_ev [no].NO;
			next_ok = true;
			Data.playercontroller.time = 1.5f;
			// A chest item of type below 30 that is already owned is replaced by a random one of
			// the four stat items.
			if ( Data.csv_item [itemno].TYPE < 30 && (Data.sd.item[itemno] != 0)) {	//２個以上
				int rnd = UnityEngine.Random.Range ( 0, 4 );
				if ( rnd == 0 ) {
					itemno = Data.i_HP2;
				} else if ( rnd == 1 ) {
					itemno = Data.i_MP2;
					
				} else if ( rnd == 2 ) {
					itemno = Data.i_STR2;
					
				} else if ( rnd == 3 ) {
					itemno = Data.i_DEF2;
					
				}
			}

			Data.GetItem ( itemno );
			Data.ui.SetMessage ( Data.ItemGetMess(itemno), itemno );
			// A 'B' chest clears `evno` so that no script chain follows it.
			if( Data.csv_ev[no].TYPE == 'B' ){
				evno = 0;
			}
			Data.is_state = STATE.EVENT_1;

			Data.mapdata.update_chip_this( Data.PosX,Data.PosY);
		}
		//文章
		else if (Data.csv_ev [no].TYPE == 't') {
			// Text rows write line breaks as "nn". A message starting "s0" or "s1" is replaced by
			// the inn or training price prompt.
			string mess = Data.csv_ev [no].mess;					//メッセージ
			mess = mess.Replace ( "nn", "\n" );						//改行置き換え
			if ( Data.csv_ev [no].X_CHIP != -1 ) {  //背景設定		踏んだブロックになる
				Data.mapdata.update_chip_this ( Data.PosX, Data.PosY );
			}
			
			int gold0 = 0;
			
			if( mess[0] == 's' ){
				switch( mess[1] ){
				case '0':
					gold0 = GoldRate ()*10;											//宿屋
					mess = gold0 + "Gで休憩しますか？\n(マップアイコンも更新)";
					break;
				case '1':
					gold0 = GoldRate_EQ () * 10;									//訓練
					mess = gold0 + "Gで訓練しますか？\n(装備品の熟練度が上昇)";
					break;
				}
			}
			// A message starting with 'g' is shown from the raw row with its last character
			// trimmed, then held 2 s on step 24.
			if ( mess [0] == 'g' ) {		//文字送りが遅い
				//メッセージ調整
				next_ok = false;
				Data.ui.nestFace = Data.csv_ev [evno].NO;

				Data.ui.SetMessage ( Data.csv_ev [evno].mess.Substring ( 0, ( Data.csv_ev [evno].mess.Length - 1 ) ), 0 );
				//動作設定
				step = 24;
				wait = 0;
				step2 = 0;
				wait_max = 2;
			} else if ( mess [0] == 'c' ) {	//停止
				// A message starting with 'c' closes the window and moves straight to the next
				// row.
				Data.ui.SetMessage ( null, 0 );
				NextEvent ( -1 );
			} else {					//i normal
				Data.ui.MessageSlow = false;
				//ゲイズレーコアの声
				if( Data.csv_ev[no].ZOOM == 2 || Data.csv_ev[no].ZOOM == 0 ){
					// One time in ten, a row with `ZOOM` 0 or 2 is remembered in `etc_int[0]`; the
					// share command of step 56 uses it.
					if(UnityEngine.Random.Range ( 0, 10 ) == 0){
						Data.sd.etc_int[0] = no;		//ゲイズレーコアの声
					}
				}
				if ( Data.csv_ev [no].ZOOM == 3 ) {			//テキストそのまま
					Data.ui.nestFace = Data.csv_ev [evno].NO;
					Data.ui.SetMessage ( mess, 0 );
				} else if ( Data.csv_ev [no].ZOOM == 2 ) {	//テキスト遅くなる
					Data.ui.MessageSlow = true;
					Data.ui.nestFace = Data.csv_ev [evno].NO;
					Data.ui.SetMessage ( mess, 0 );
				} else if ( Data.csv_ev [no].ZOOM == 1 ) {	//テキストのみ最前に表示
					Data.ui.SetMessage ( mess, -2 );

				} else if ( Data.csv_ev [no].ZOOM != 0 ) {
					// Any other non-zero `ZOOM` is a timed line lasting `ZOOM` × 0.1 s, which the
					// player cannot skip. `ZOOM` 99 also marks the tile visited, saves, and clears
					// flag 8345.
					Data.ui.nestFace = 0;
					Data.ui.SetMessage ( mess, 0 );
					Data.ui.MessageSlow = true;
					step = 24;
					wait = 0;
					step2 = 0;
					wait_max = Data.csv_ev [no].ZOOM*0.1f;
					next_ok = false;
					if (Data.csv_ev [no].ZOOM == 99) 		//オープニング演出
					{
						Data.SetFlag ( Data.PosX + Data.PosY * Data.MAP_X );
						Data.SetFlag ( Data.PosX + Data.PosY * Data.MAP_X + Data.MAP_SIZE );
						Data.save();
						Data.ResetFlag ( 8345 );//エンディングリセット
					}
				} else {
					Data.ui.nestFace = Data.csv_ev [evno].NO;
					Data.ui.SetMessage ( mess, 0 );
				}
			}

			//SUB
			if (Data.csv_ev [no].SUB != 0) {
				// A non-zero `SUB` selects the music: 1 to 9 choose a track and 10 fades to
				// silence. The first such row of an event sets `is_story` 1 and increments
				// `event_num`.
				Data.ui.CloseEtcMove();
				if (Data.csv_ev [no].SUB == 1) {
					Sound.StopBgm_Fade ( 1.0f, "bgm_hutuu" );
				} else if (Data.csv_ev [no].SUB == 2) {
					Sound.StopBgm_Fade ( 1.0f, "bgm_kioku" );
				} else if (Data.csv_ev [no].SUB == 3) {
					Sound.StopBgm_Fade ( 1.0f, "bgm_kowai" );
				} else if (Data.csv_ev [no].SUB == 4) {
					Sound.StopBgm_Fade ( 1.0f, "battle01" );
				} else if (Data.csv_ev [no].SUB == 5) {
					Sound.StopBgm_Fade ( 1.0f, "battle05" );
				} else if (Data.csv_ev [no].SUB == 6) {
					Sound.StopBgm_Fade ( 1.0f, "battle03" );
				} else if (Data.csv_ev [no].SUB == 7) {
					Sound.StopBgm_Fade ( 1.0f, "field" );
				} else if (Data.csv_ev [no].SUB == 8) {
					Sound.StopBgm_Fade ( 1.0f, "field2" );
				} else if ( Data.csv_ev [no].SUB == 9 ) {
					Sound.StopBgm_Fade ( 1.0f, "bgm_hime" );
				} else if ( Data.csv_ev [no].SUB == 10 ) {
					Sound.StopBgm_Fade ( 1.0f, "0" );
				}
				Data.Banner = 2;
				if ( is_story == 0 ) {
					is_story = 1;
					Data.sd.event_num++;
				}
			}
			//メニューは強制的に消す
			if (Data.is_state == STATE.MENU_1) {
				// An open menu is closed so the message state can take over.
				Data.ui.MenuNo_next = -2;
				Data.ui.CloseWindow ();
			}
			Data.is_state = STATE.EVENT_1;

		}
		//会話はメッセージウィンドウを表示しない
		else if (Data.csv_ev [no].TYPE == 'H') {
			// The row's `NO` plus 400 is passed to `SetMessage` with the text.
			string mess = Data.csv_ev [no].mess;					//メッセージ
			mess = mess.Replace ( "nn", "\n" );						//改行置き換え
			int itemno = Data.csv_ev [no].NO;
			next_ok = true;
			Data.playercontroller.time = 1.5f;
			Data.ui.SetMessage ( mess, itemno+400 );							
			evno = 0;
			Data.is_state = STATE.EVENT_1;
		}
		else if ( Data.csv_ev [no].TYPE == 'K' || Data.csv_ev [no].TYPE == 'H' ) {
			// Two different negative modes are passed to `SetMessage` for 'H' and 'K' rows.
			string mess = Data.csv_ev [no].mess;					//メッセージ
			mess = mess.Replace ( "nn", "\n" );						//改行置き換え
			if ( Data.csv_ev [no].TYPE == 'H' ) {					//起こし
				Data.ui.SetMessage ( mess, -5 );
			} else {
				Data.ui.SetMessage ( mess, -4 );
			}
		}
		//動作表現
		else if ( Data.csv_ev [no].TYPE == 'd' ) {
			// An effect row sets `step` from `Y_PER`, the duration from `ZOOM` × 0.1 and the fade
			// speed from `NO` × 0.1. Y_PER 21, ZOOM 10 and NO 5 fade towards dark at 0.5 per
			// second for at most 1 s.
			step = Data.csv_ev [no].Y_PER;
			wait_max = Data.csv_ev [no].ZOOM*0.1f;
			direct_speed = Data.csv_ev [no].NO*0.1f;
			wait = 0;
			step2 = 0;
			if(step == 26){		//イメージ
				Data.ui.Face = -2;
			}
			SetEventFlag ( no );
			
		}
		//その他
		else if ( Data.csv_ev [no].TYPE == '0' ) {
			// End rows: `NO` 1 resumes a battle, and `NO` 2 returns to the field only when no step
			// is running. Any other value closes the message and jumps to step 6 with `wait`
			// already 1, so the return starts on the next frame.
			if ( Data.csv_ev [no].NO == 1 ) {
				Data.is_state = STATE.BATTLE;
				
			} else if ( Data.csv_ev [no].NO == 2 ) {
				Data.ui.SetMessage ( null, 0 );
				if ( step == 0 ) {
					Data.is_state = STATE.FIELD;
					Data.Banner = 1;
					Sound.StopBgm_Fade ( 1.0f, "field" );
				} //step==0 ← 一時的に止めただけの時もあるため
			} else {
				Data.ui.SetMessage ( null, 0 );
				wait = 1;
				step = 6;
			}
			
			// Every end row marks itself done, rebuilds the map icons, clears story mode,
			// refreshes the town UI and saves.
			SetEventFlag ( no );
			SetMapChipSUB ();
			is_story = 0;
			CheckTown();
			Data.save ();

		} else {
			Data.ui.SetMessage ( null, 0 );
		}

	}

	//戦闘勝利後の遷移
	public void CheckVictory () {
		// Called once per defeated enemy, and by `NextEvent` after a message during battle. Only
		// the call that brings the count to zero runs the end-of-battle branch.
		Time.timeScale = 1.0f;
		Data.nEnemyCount--;
		if ( Data.nEnemyCount <= 0 ) {
			Data.nEnemyCount = 0;
			
			// An opening battle (`NO` 99) holds step 24 for 2 s instead of giving rewards.
			if( Data.csv_ev [evno].TYPE == 'e' && Data.csv_ev [evno].NO == 99 ){ //ｵｰﾌﾟﾆﾝｸﾞ
				step = 24;		 
				wait = 0;
				step2 = 0;
				wait_max = 2;
				Data.ui.SetUnderMessage_off ();
			} else if ( Data.csv_ev [evno + 1].X_CHIP == -1 ) {
				// When the next row chains on (`X_CHIP` -1), the music fades over 4 s and step 24
				// waits 4 s. `NextEvent` then runs that row.
				Sound.StopBgm_Fade ( 4.0f, "0" );
				step = 24;
				wait = 0;
				step2 = 0;
				wait_max = 4;
				Data.ui.SetUnderMessage_off ();
			} else {
				// The normal victory starts the reward sequence at step 1, and every fight except
				// a default boss gets slow motion.
				wait = 0;
				step = 1;
				Data.AttackTime = 0;
				if ( Data.AttackNum > 0 ) {
					Data.ui.SetUnderMessage ( Data.AttackNum + "ブロック　破壊した！" );
				}
				Data.AttackNum = 0;
				Data.ui.SetUnderMessage ( "敵を全て倒した！" );
				if( is_Boss != 1 ){
					Data.playercontroller.TimeScale_time = 0.9f;//スローモーション
				}
			}
		} else {
			// Enemies remain, so only the kill messages are shown.
			Data.AttackTime = 0;
			if ( Data.AttackNum > 0 ) {
				Data.ui.SetUnderMessage ( Data.AttackNum + "ブロック　破壊した！" );
				Data.AttackNum = 0;
			}
			Data.ui.SetUnderMessage ( "敵を倒した！" );

		}
	}
	//文章表示後の遷移
	public void NextEvent( int ev_pos = -1){
		// The default of -1 keeps the current `evno`; any other value jumps there first.
		if (ev_pos != -1) {
			evno = ev_pos;
		}
		// With no step running, this is the end of a message. A following 'd' row closes the
		// window with mode -1 and any other row with mode 0. The window stays open when the next
		// row is a chained text row or `step2` is 100.
		if ( step == 0 ) {
			if ( step2 != 100 ) {
				if ( Data.csv_ev [(evno + 1)].TYPE != 't' || Data.csv_ev [(evno + 1)].X_CHIP != -1 ) {
					if( Data.csv_ev [(evno + 1)].TYPE == 'd' ){
						Data.ui.SetMessage ( null, -1 );
					}
					else{
						Data.ui.SetMessage ( null, 0 );
					}
				}
			}
			step2 = 0;
			// A next row with `X_CHIP` -1 is part of the same script and runs at once. Otherwise
			// the game returns to the field if no battle was fought, or the battle is treated as
			// finished.
			if ( Data.csv_ev [(evno + 1)].X_CHIP == -1 ) {
				GoEvent ( evno + 1 );
			} else if ( battle_num == 0 ) {
				Data.is_state = STATE.FIELD;
				Sound.StopBgm_Fade ( 1.0f, "field" );
				Data.Banner = 1;
				// A story event saves. A first-`SUB` story (`is_story` 1) also shows the gain
				// message.
				if( is_story == 1){
					Data.save ();
					Data.ui.SetMessage ( "ココロを１つ手に入れた", -1 );
				}
				if( is_story == 2){
					Data.save ();
				}
				is_story = 0;
				
				
			} else {
				CheckVictory ();																//戦闘終了一連の処理
			}
		} else if ( step == 1 || step == 2 || step == 3 || step == 4 || step == 5 || step == 8) {
			// The player advanced past a reward message. At slot 2, training goes to step 6 and
			// chains go to the drop step. A normal battle rolls (200 + 40 × `UP_SOUL`) / 1000 for
			// the drop, which is lower than the 250 base that `Update` uses when no level-up
			// message was shown.
			if ( step == 5 ) {							
				if ( battle_num_max == -1 ) {			//訓練戦闘
					step ++;
				} else if ( battle_num_max != 0 ) {	//指定回数満たしていないので終了処理
					step = 8;
					Data.mapdata.update_chip_this ( Data.PosX, Data.PosY );
					
				} else {
					if( is_Boss != 1 && UnityEngine.Random.Range(0,1000) < 200 + Data.sd.item[Data.i_UP_SOUL] * 40 ){
						step = 8;	//宝箱獲得
					}
					else{
						step ++;
					}
				}
			} else {
				// For steps 1 to 4, `ZeroBar(step - 3)` is called before advancing to the next
				// step. A finished drop at step 8 goes to step 6.
				if ( step != 8 ) {
					Data.ui.ZeroBar ( (byte)(step - 3) );
				}
				if ( step == 8 ) {
					step = 6;
				} else {
					step ++;
				}
			}
			wait = 0;
			step2 = 0;
			Data.ui.SetMessage ( null, 0 );
		} else if ( Data.csv_ev [evno + 1].X_CHIP == -1 ) {
			// With a step running, the only action taken is to continue a chained next row.
			GoEvent ( evno + 1 );
		}
	}


	//イベントの発生条件を設定する
	public void SetEventFlag( int no ){
		// A row's `SET_FLAG` v maps to flag 8192 + |v| whatever its sign, because a negative v is
		// subtracted. -5 and 5 both set 8197.
		if ( Data.csv_ev [no].SET_FLAG != 0 ) {
			if ( Data.csv_ev [no].SET_FLAG < 0 ) {
				Data.SetFlag ( 8192 - Data.csv_ev [no].SET_FLAG );
			} else {
				Data.SetFlag ( 8192 + Data.csv_ev [no].SET_FLAG );
			}
		}
	}
	/// <summary>
	/// Returns true when a row is disabled, so callers skip it.
	/// </summary>
	public bool CheckFlag( int no ){
		// A row is disabled when its own flag is already set, when a positive `GET_FLAG`
		// prerequisite is not yet set, or when a negative `GET_FLAG` blocker is set. `GET_FLAG` 3
		// needs flag 8195 on, while -3 needs it off.
		if ( (Data.csv_ev [no].SET_FLAG > 0  &&  Data.GetFlag ( 8192 + Data.csv_ev [no].SET_FLAG ) == 1		)||
		    ( (Data.csv_ev [no].GET_FLAG > 0  && Data.GetFlag ( 8192 + Data.csv_ev [no].GET_FLAG ) == 0) || 
			  (Data.csv_ev [no].GET_FLAG < 0  && Data.GetFlag ( 8192 - Data.csv_ev [no].GET_FLAG ) == 1) ) 	) {
			return true;
		}
		return false;
	}

	//直接イベントへジャンプ
	public void YESEvent(){
		// The "yes" answer continues the script with the next row. `step2` 100 keeps the current
		// message for the next row to replace.
		step = 0;
		step2 = 100;
		wait = 0;
		NextEvent();
	}
	
	/// <summary>
	/// The "no" answer jumps to the event whose number is stored in the current row's `NO`.
	/// </summary>
	public void NOEvent(){
		DirectEvent( Data.csv_ev[evno].NO );
	}
	

	/// <summary>
	/// Events start from 'N' header rows, where `Y_PER` is the event number; the row after the
	/// header is run. If no header matches, nothing happens.
	/// </summary>
	public void DirectEvent(int event_no) {
		for ( int i = 0; i < Data.csv_ev.Length; i++ ) {
			if ( Data.csv_ev [i].TYPE == 'N' ) {
				if ( Data.csv_ev [i].Y_PER == event_no ) {
					evno = i;
					
					GoEvent ( evno + 1 );
					Data.is_state = STATE.EVENT_1;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Shop and quest availability is recomputed from the enabled 'S' and 'Q' rows at the player's
	/// tile.
	/// </summary>
	public void CheckTown() {
		Data.is_shop = false;
		Data.is_quest = false;
		for ( int i = 0; i < Data.csv_ev.Length; i++ ) {
			if ( Data.csv_ev [i].TYPE == 'S' || Data.csv_ev [i].TYPE == 'Q' ) {
				if ( CheckFlag ( i ) ) {
					continue;
				}
				if ( Data.csv_ev [i].X_CHIP == Data.PosX && Data.csv_ev [i].Y_PER == Data.PosY ) {
					if ( Data.csv_ev [i].TYPE == 'S' ) {
						Data.is_shop = true;
					}
					if ( Data.csv_ev [i].TYPE == 'Q' ) {
						Data.is_quest = true;
					}
				}
			}
		}
		// A shop or quest tile opens the town UI and becomes the warp-back point used by step 33.
		// A pending bonus opens the UI anywhere.
		if (Data.is_shop || Data.is_quest ) {
			Data.ui.TownOpen();
			Data.sd.mapx_cp = Data.PosX;
			Data.sd.mapy_cp = Data.PosY;
		} else if( Data.is_bonus != 0 ){
			Data.ui.TownOpen();
		}else {
			Data.ui.TownClose();
		}
	}



	
	/// <summary>
	/// The event layer is rebuilt from the original map plus the marker chips of each enabled row,
	/// and random pickup icons are then scattered over it.
	/// </summary>
	public void SetMapChipSUB(){
		int x = 0;
		int y = 0;
		// Seeding from the saved seed makes the icon layout the same on each rebuild until step 31
		// or 32 picks a new seed.
		UnityEngine.Random.seed = Data.sd.randam_seed;
		while ( x < Data.MAP_X ) {
			y = 0;
			while ( y < Data.MAP_Y ) {
				Data.mapdata.layer2.Set ( x, y, Data.mapdata.layer2_old.Get ( x, y ) );
				y = y + 1;
			}
			x = x + 1;
		}
		for( int i = 0 ; i<Data.csv_ev.Length; i ++ ){
			// Only the listed row types place marker chips; all other types are skipped.
			if ( Data.csv_ev [i].TYPE != 'X'  && Data.csv_ev [i].TYPE != 'K'  && Data.csv_ev [i].TYPE != 'H'  && Data.csv_ev [i].TYPE != 'B'  && Data.csv_ev [i].TYPE != 't' && Data.csv_ev [i].TYPE != 'W' && Data.csv_ev [i].TYPE != 'C' && Data.csv_ev [i].TYPE != 'S' && Data.csv_ev [i].TYPE != 'T' && Data.csv_ev [i].TYPE != 'E') {
				continue;
			}
			if ( CheckFlag ( i ) ) {
				continue;
			}
			if ( Data.csv_ev [i].TYPE == 'T' ) {//テレポート用
				Data.mapdata.layer2.Set ( Data.csv_ev [i].X_CHIP, Data.csv_ev [i].Y_PER, 322 );
			} else if ( Data.csv_ev [i].TYPE == 'S' ) {
				if( Data.mapdata.layer2.Get ( Data.csv_ev [i].X_CHIP, Data.csv_ev [i].Y_PER ) >= 448 ){
					Data.mapdata.layer2.Set ( Data.csv_ev [i].X_CHIP, Data.csv_ev [i].Y_PER,  321);
				}
			} else if ( Data.csv_ev [i].TYPE == 'W') {
				Data.mapdata.layer2.Set ( Data.csv_ev [i].X_CHIP, Data.csv_ev [i].Y_PER, 353 );
			} else if ( Data.csv_ev [i].TYPE == 'C') {
				// A crystal marker (354) appears only while its colour's completion flag is off.
				int color = Data.mapdata.layer2_old.Get ( Data.csv_ev [i].X_CHIP, Data.csv_ev [i].Y_PER ) - 448;
				if( Data.GetFlag ( 8192+color+100 ) == 0 ){//未撃破
					Data.mapdata.layer2.Set ( Data.csv_ev [i].X_CHIP, Data.csv_ev [i].Y_PER, 354 );
				}
			} else if ( Data.csv_ev [i].TYPE == 'K') {		//可視化
				Data.mapdata.layer2.Set ( Data.csv_ev [i].X_CHIP, Data.csv_ev [i].Y_PER, 388 );
			} else if ( Data.csv_ev [i].TYPE == 'H') {		//可視化
				Data.mapdata.layer2.Set ( Data.csv_ev [i].X_CHIP, Data.csv_ev [i].Y_PER, 389 );
			} else if ( Data.csv_ev [i].TYPE == 'X') {		//可視化
				Data.mapdata.layer2.Set ( Data.csv_ev [i].X_CHIP, Data.csv_ev [i].Y_PER, 391 );
			} else if ( Data.csv_ev [i].TYPE == 'B') {		//可視化
				if( Data.GetFlag ( Data.csv_ev [i].X_CHIP+Data.csv_ev [i].Y_PER*Data.MAP_X ) != 1 ){
					Data.mapdata.layer2.Set ( Data.csv_ev [i].X_CHIP, Data.csv_ev [i].Y_PER, 419 );
				}
			} else if ( Data.csv_ev [i].TYPE == 't' ) {
				// A text row whose prerequisite is met and that sets a flag clears its tile's
				// visited flag.
				if( Data.csv_ev [i].GET_FLAG > 0 && Data.csv_ev [i].SET_FLAG > 0 && Data.GetFlag ( 8192 + Data.csv_ev [i].GET_FLAG ) == 1 ){
					Data.ResetFlag ( Data.csv_ev [i].X_CHIP + Data.csv_ev [i].Y_PER * Data.MAP_X );
				}
				// A text row with a `SUB` value shows marker 385 on an unvisited battle tile.
				if( Data.csv_ev [i].SUB != 0 && 
				    Data.mapdata.layer2.Get ( Data.csv_ev [i].X_CHIP, Data.csv_ev [i].Y_PER ) >= 448 && 
				    Data.GetFlag ( Data.csv_ev [i].X_CHIP + Data.csv_ev [i].Y_PER * Data.MAP_X ) != 1
				    ){					//状態：未踏破
					Data.mapdata.layer2.Set ( Data.csv_ev [i].X_CHIP, Data.csv_ev [i].Y_PER, 385 );
				}
			}
		}
		
		// Starting at a random 0, 1 or 2 and stepping by 2 visits about 512 positions on a 64-wide
		// grid. Each group of 64 rows shifts down 3 more; i = 130 gives x = 2, y = (130 + 6) % 64
		// = 8.
		for ( int i = UnityEngine.Random.Range(0,3); i < 1024; i+=2 ) {			//特殊マップ
			x = i%64;
			y = (i+(i/64*3))%64;
			// Only walkable terrain that still shows a battle or ground chip (447 and up) and has
			// its second flag clear gets an icon.
			if ( (Data.mapdata.layer.Get ( x, y )-1)%32 < 18 ) {	//崖部分にはイベント無し
				if ( Data.mapdata.layer2.Get ( x, y ) >= 447 ) { //下位置は描画してはいけない、他の地面系も
					int rnd1 = UnityEngine.Random.Range ( 0, 1000 );
					if ( Data.GetFlag ( Data.MAP_SIZE + x + y * Data.MAP_X ) == 0 ) {				//未踏破
						// The roll out of 1000 gives: HP 15%, MP 15%, high gold 20%, low gold 10%,
						// chain chip 20% and special battle 20%. The last test always succeeds for
						// rolls 0 to 999.
						if ( rnd1 < 150 ) {
							Data.mapdata.layer2.Set ( x, y, 424 );						//HP「高」
						} else if ( rnd1 < 300 ) {
							Data.mapdata.layer2.Set ( x, y, 423 );						//MP「中」
						} else if ( rnd1 < 500 ) {
							Data.mapdata.layer2.Set ( x, y, 417 );						//通貨「高」
						} else if ( rnd1 < 600 ) {
							Data.mapdata.layer2.Set ( x, y, 418 );						//通貨「低」
						} else if ( rnd1 < 800 ) {
							Data.mapdata.layer2.Set ( x, y, 386 );						//免除「中」
						} else if ( rnd1 < 1001 ) {
							Data.mapdata.layer2.Set ( x, y, 387 );						//免除「低」
						}
					}
				}
			}
		}
		
		Data.mapdata.update_chip ();
		
	}
	///ゲーム内で使われているお金関連の計算式一覧
	
	public int GoldRate(){										//最低レートを100にしたい
		// The level grows by 1 per two story events and by 10 per `etc[0]`. With 31 events and
		// `etc[0]` 0 the level is 16.
		int base_lv = (Data.sd.event_num/2)+1+(Data.sd.etc[0]*10);		//31/2+1 = 16
		// Rate = level + (level + 1)^2.5, truncated. Level 16 gives 16 + 1191 = 1207, so the inn
		// costs 12070 G.
		return base_lv+(int)(Mathf.Pow(1+base_lv,2.5f));	
	}
	
	/// <summary>
	/// Training rate = level + (level + 1)^2.2, where level is `lvup_num` / 6 + 4. With no
	/// level-ups this is 4 + 34 = 38, so one training costs 380 G.
	/// </summary>
	public int GoldRate_EQ(){
		int base_lv = (int)( Data.sd.lvup_num/6 )+ 4;
		return base_lv+(int)(Mathf.Pow(1+ base_lv,2.2f));
	}
	
	//宿屋のイベント
	public void InnEvent(){
		// A pending support bonus is paid first. Type 3 restores everything, type 1 pays gold for
		// time away, and any other type pays a fixed gold amount.
		if( Data.is_bonus != 0 ){
			if( Data.is_bonus == 3 ){	//支援機【ＨＰ／ＭＰ／Ｂ回復】タイプ
				Data.sd.inn_time = System.DateTime.Now.Ticks;
				Data.effectroot.PlayEff_Bounsu ( Data.playercontroller.pos, 423 );
				Data.AddHp ( 9999 );
				Data.AddMp ( 9999 );
				Data.AddSp ( 99999 );
				Data.Interstitial = 1;
				Data.ui.SetMessage("HP/MP/バーストが回復した" , -3);
			}
			else if( Data.is_bonus == 1 ){	//支援機ＭＥＫＯタイプ
				Vector3 pos = new Vector3 ( Data.PosX * Data.CHIP_SIZE, -Data.PosY * Data.CHIP_SIZE, 0 );
				// Type 1 counts 300-second blocks since `neko_time`, plus one, capped at 40. After
				// 20 minutes it counts 5, and with `GoldRate` 100 and no bonus items the payout is
				// 5 × 100 × 15 × 100 / 1500 + 1 = 501.
				int ban_timeF = 300;
				int ban_time = (int)((System.DateTime.Now.Ticks-Data.sd.neko_time) / System.TimeSpan.TicksPerSecond / ban_timeF)+1;
				if( ban_time > 40 ){
					ban_time = 40;
				}
				int getgold = ban_time*GoldRate()*15*(100+Data.sd.item[Data.i_BONUS1]*5)/1500 +1;
				Data.sd.neko_time = System.DateTime.Now.Ticks;
				Data.sd.gold += (uint)getgold;
				Data.ui.SetCoin ();
				Sound.PlaySe ( "money",-1 );
				StartCoroutine ( Data.EffectSetRnd ( EFF_MOVE.GOLD_GET, 0,pos, 0.0f, 3.0f, Vector3.one * 10 , 360) );
				Data.playercontroller.time = 0.75f;
				Data.ui.SetMessage("お金を"+getgold+"G 拾ってきた！" , -3);	
			}
			else{							//支援機【金貨】タイプ
				Vector3 pos = new Vector3 ( Data.PosX * Data.CHIP_SIZE, -Data.PosY * Data.CHIP_SIZE, 0 );
				// The fixed type pays `GoldRate` × 10, plus 5% per bonus item, and restarts the
				// `sub_time` clock that the 240-second checks compare against.
				int getgold = GoldRate ()*10*(100+Data.sd.item[Data.i_BONUS2]*5)/100;
				Data.sd.sub_time = System.DateTime.Now.Ticks;
				Data.sd.gold += (uint)getgold;
				Data.ui.SetCoin ();
				Sound.PlaySe ( "money",-1 );
				StartCoroutine ( Data.EffectSetRnd ( EFF_MOVE.GOLD_GET, 0,pos, 0.0f, 3.0f, Vector3.one * 10 , 360) );
				Data.playercontroller.time = 0.75f;
				Data.Interstitial = 1;
				Data.ui.SetMessage("お金を"+getgold+"G 入手した" , -3);			
			}
			// The bonus is spent, the town UI is reset for the current tile, and the game saves.
			Data.is_bonus = 0;
			if ( Data.is_shop || Data.is_quest ) {
				Data.ui.TownOpen ();
			} else {
				Data.ui.TownClose ();
			}
			Data.save ();
		}
		else if ( Data.is_shop || Data.is_quest ) {
			// Without a bonus, resting is offered only on a shop or quest tile and needs
			// `GoldRate` × 10 gold; event 2 runs the inn script.
			int cost = GoldRate () * 10;
			if ( cost > Data.sd.gold ) {
				Data.ui.SetMessage ( "休憩には" + cost + "G必要です", -1 );
			} else {
				Data.eventroot.DirectEvent ( 2 );
			}
		}
	}
	
	//街タイプチェック
	public int GetTownEvent( int type ) {
		// Returns the index of the first enabled 'S' row at the player's tile, or -1 if there is
		// none.
		for ( int i = 0; i < Data.csv_ev.Length; i++ ) {
			if ( Data.csv_ev [i].TYPE == 'S' ) {	//事務所
				if ( CheckFlag ( i ) ) {
					continue;
				}
				if ( Data.csv_ev [i].X_CHIP == Data.PosX && Data.csv_ev [i].Y_PER == Data.PosY ) {
					return i;	//街
				}
			}
		}
		return -1;
	}
	
	//会話中かチェック
	public bool GetTalkEvent( int i ) {
		// True only when row `i` is an enabled 'Q' row placed at the player's tile.
		if ( Data.csv_ev [i].TYPE == 'Q' ) {	//依頼者
			if ( CheckFlag ( i ) ) {
				return false;
			}
			if ( Data.csv_ev [i].X_CHIP == Data.PosX && Data.csv_ev [i].Y_PER == Data.PosY ) {
				return true;
			}
		}
		return false;
	}


}
