/*
 * Drives the player avatar through three modes chosen each frame from the shared Data.is_state:
 * step-by-step grid walking on the field map, an idle pre-battle phase, and free-moving flick
 * combat inside a screen-bound arena. Touch input reaches Update only through ClickAreaDown and
 * ClickAreaUp, which set a small press/release state that Update reads once and then advances.
 * Much of the state lives in static Data fields (save data, map flags, enemy array, camera shake
 * intensity), so this class both reads and writes game-wide values. Start must run before Update,
 * since it fetches the head, body and weapon renderers and the shadow, and Equip(-1) then applies
 * the saved equipment. The damage, LvUp and Equip methods are public entry points called from
 * outside and change the same stats and timers that Update uses.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour {

    //デバフ
    public float PowUpTime;
    /// <summary>
    /// Buff kind while PowUpTime is above zero. In the code below, 1 and 4 block damage, 2 and 4
    /// set Data.item_HitUp to 10, 3 and 4 stop movement drag, and 4 doubles launch speed and skips
    /// the hold brake.
    /// </summary>
    public int PowUpType;

    /// <summary>
    /// Countdown timers in scaled seconds, each lowered by Time.deltaTime in Update. time gates
    /// flick input and event advancing, teme_time spaces out arrow effects, skill_time is the skill
    /// cooldown, damage_time drives the hit shake fade, muteki_time is invulnerability and
    /// TimeScale_time drives the slow-motion ramp.
    /// </summary>
    public float time, teme_time, skill_time, damage_time, muteki_time, TimeScale_time;

    /// <summary>装備ﾊﾟｰﾂ</summary>
    private SpriteRenderer HeadRoot, BodyRoot;
    /// <summary>武器ルート</summary>
    public SpriteRenderer WeaponRoot;

    /// <summary>マウス位置保存用</summary>
    public Vector3 mouse_down_pos = Vector3.zero;

    public bool isAttack;
    /// <summary>
    /// Press state shared with Update: 1 = pressed this frame, 2 = held, 3 = released this frame, 0
    /// = idle.
    /// </summary>
    public byte isClickArea;
    /// <summary>
    /// Set by Equip from the weapon's TYPE column (0 to 3).
    /// </summary>
    public byte WeaponType;

    public int chip_S,chip_E=10;
	public float speed = 10;	// 移動速度.
    public float magnet = 1;

    /// <summary>反射に使う減速度</summary>
    private float bound_drag = 1;
    /// <summary>移動減速度</summary>
    private float move_drag = 1;
    /// <summary>最低速度</summary>
    private float minspeed = 2;
    /// <summary>停止減速</summary>
    private float stop_drag = 20;
    /// <summary>待ち時間。値が0以下でないと入力を受け付けない。</summary>
    private float waittime = 0.3f;

    /// <summary>昔の位置。マウス操作位置計算で使用。</summary>
    public Vector3 old_pos = Vector3.zero;
    /// <summary>
    /// Working position for the frame; copied from transform.position at the start of Update and
    /// written back at the end in battle.
    /// </summary>
    public Vector3 pos = Vector3.zero ;
	public Vector3 move_vec = Vector3.zero ;
    /// <summary>
    /// Push velocity from skills, added to pos apart from move_vec and decayed faster (5 per second
    /// instead of move_drag).
    /// </summary>
    public Vector3 force_vec = Vector3.zero;
	/// <summary>
	/// Scratch vector: an enemy offset during the nearest-enemy search, then the chosen target
	/// point used for skill aiming.
	/// </summary>
	public Vector3 len = Vector3.zero ;
    public int Str = 10; //攻撃力
    public int Def = 10; //防御力
    public int BleakNum = 10; //次に壊すブロックのコンボ数
    /// <summary>
    /// Set to -1 when the battle clamp hits a vertical wall so the x velocity flips on the bounce,
    /// then reset to 1.
    /// </summary>
    public int isHitX = 1 ; //反映有無
    public int isHitY = 1 ;
    /// <summary>
    /// Collision radius written to Data.hitsize while attacking; Equip sets it to 0.6 for weapon
    /// TYPE 0 to 3.
    /// </summary>
    public float hit_size = 1 ;
    [System.NonSerialized]
    public GameObject myShadow;

    private void Start () {
        teme_time = 0;
        // The three part renderers must be found before Equip(-1) below, because Equip writes
        // their sprites.
        HeadRoot = gameObject.transform.FindChild("head").GetComponent<SpriteRenderer>();
        BodyRoot = gameObject.transform.FindChild("body").GetComponent<SpriteRenderer>();
        WeaponRoot = gameObject.transform.FindChild("weapon").GetComponent<SpriteRenderer>();
        // The shadow is a separate scene object, not a child, so Update repositions it by hand
        // each frame.
        myShadow = GameObject.Instantiate(Data.ShadowPrefab) as GameObject;
        myShadow.GetComponent<SpriteRenderer>().sprite = BodyRoot.sprite;
        GetComponent<TrailRenderer>().sortingLayerName = "Stage";
        GetComponent<TrailRenderer>().sortingOrder = 2;
        // -1 makes Equip reapply all three saved slots without changing them and recompute Str,
        // Def, speed and magnet.
        Equip(-1);

    }
    public void ClickAreaDown()
    {
        // Update sees the 1 for exactly one frame and then turns it into 2 (held).
        isClickArea = 1;
    }
    public void ClickAreaUp()
    {
        // Update sees the 3 for exactly one frame and then turns it into 0 (idle).
        isClickArea = 3;
    }

    private void Update()
    {
        // The value from before the step below is kept, so a press or release edge is handled in
        // only one frame even though isClickArea moves on at once.
        byte isDown = isClickArea;
        if (isClickArea == 1) isClickArea = 2;
        if (isClickArea == 3) isClickArea = 0;
        // Shadow sits 0.1 right and 0.2 below the body; adding minus the body's z cancels its
        // depth, so the shadow's world z is always 0.
        myShadow.transform.position = BodyRoot.gameObject.transform.position + new Vector3(0.1f, -0.2f, -BodyRoot.gameObject.transform.position.z);
        myShadow.transform.localScale = BodyRoot.gameObject.transform.localScale * 0.5f;
        myShadow.transform.eulerAngles = new Vector3(45, 0, transform.eulerAngles.z);

        // Slow motion after a hit: the scale is 1 minus the time left, so with 0.7 left it starts
        // near 0.3 and climbs back to 1. deltaTime is scaled, so the ramp lasts longer than 0.7
        // real seconds.
        if (TimeScale_time > 0f)
        {
            TimeScale_time -= Time.deltaTime;
            if (TimeScale_time <= 0f)
            {
                Time.timeScale = 1;
            }
            else Time.timeScale = 1f-TimeScale_time;
        }
        else Time.timeScale = 1;
        // Channels above 1 (a flash tint) shrink by 10% per frame but never go below 1, and alpha
        // falls by 1.5 per second to 1; the same color is copied onto all three parts.
        Color c = HeadRoot.GetComponent<Renderer>().material.color;
        c.r = Mathf.Max(1f, c.r * 0.9f);
        c.g = Mathf.Max(1f, c.g * 0.9f);
        c.b = Mathf.Max(1f, c.b * 0.9f);
        c.a = Mathf.Max(1f, c.a-1.5f * Time.deltaTime);
        HeadRoot.GetComponent<Renderer>().material.color = c;
        BodyRoot.GetComponent<Renderer>().material.color = c;
        WeaponRoot.GetComponent<Renderer>().material.color = c;

        if (Data.is_state == STATE.NORMAL)
        {
            // DateTime ticks are 100 ns units, so dividing by 1000 twice gives tenths of a second.
            long nowTicks = System.DateTime.Now.Ticks;

            if (Data.sd.hp < Data.sd.maxhp)
            {
                // Regen interval in tenths of a second: with no i_TIME_HP items t = 300 (30 s),
                // with 2 items t = 100 (10 s).
                int t = 300 / (Data.sd.item[Data.i_TIME_HP] + 1);
                if ((nowTicks - Data.sd.time) / 1000 / 1000 > t)
                {
                    // One HP and one MP per whole interval: 65 s elapsed with t = 300 gives 650 /
                    // 300 = 2 of each. The clock then resets to now, so the leftover 50 tenths are
                    // not carried over.
                    Data.AddHp((int)((nowTicks - Data.sd.time) / 1000 / 1000) / t);
                    Data.AddMp((int)((nowTicks - Data.sd.time) / 1000 / 1000) / t);
                    Data.sd.time = nowTicks;
                }
            }
            if (Data.sd.move_num >= 30 && Data.is_bonus == 0)
            {
                // A further divide by 10 gives whole seconds; the bonus is raised after more than
                // 3600 s since neko_time, once move_num is at least 30.
                if ((System.DateTime.Now.Ticks - Data.sd.neko_time) / 1000 / 1000 / 10 > 3600)
                {
                    //猫確率アップ
                    Data.is_bonus = 1;
                }
            }

        }

        pos = transform.position ;
		old_pos = pos ;

        Vector3 cam = Camera.main.transform.position;
        // Camera grid cell: 8 is added before dividing by CHIP_SIZE and truncating. Y is not
        // negated here, unlike Data.PosY below.
        Data.camPosX = (int)((cam.x + 8) / Data.CHIP_SIZE);
        Data.camPosY = (int)((cam.y - 8) / Data.CHIP_SIZE);
        //テスト用処理
        if (time > 0) time -= Time.deltaTime;
		// Delete key breaks every live enemy at once, using the same flash color and RandamBreak
		// call as skill 16.
		if (Input.GetKeyDown(KeyCode.Delete)) {
            for( int i=0 ; i<Data.nEnemyCountMAX ; i++ ) {
				if(Data.Enemy[i] != null) {
                    Data.Enemy[i].mySpriteRenderer.material.color = new Color(10, 10, 10, 0.75f);
                    Data.Enemy[i].RandamBreak(50 + Data.Enemy[i].BleakNumMax);
                }
            }

		}
        // Holding LeftControl runs the game at 10x and, in EVENT_1, advances the event without a
        // click; the one-unit time wait then lapses in about a tenth of a real second.
        if (Input.GetKey(KeyCode.LeftControl))
        {
            Time.timeScale = 10;
            if (Data.is_state == STATE.EVENT_1)
            {
                damage_time = 0;
                // Event step 24 must not be advanced by input, so Update stops here.
                if (Data.eventroot.step == 24) return;
                if (Data.eventroot.next_ok)
                {
                    if (time <= 0f)
                    {
                        Data.eventroot.NextEvent();
                        time = 1;
                        Sound.PlaySe("yes");
                    }
                }
                return;
            }
        }
        else if (Input.GetKey(KeyCode.LeftShift))
        {
            Time.timeScale = 0.2f;
        }
        // On the press frame a tap effect plays at the world point 10 units in front of the
        // camera, and the raw screen position is stored as the flick origin.
        if (isDown == 1)
        {
            Vector3 v = Input.mousePosition;
            v.z = 10;
            v = Camera.main.ScreenToWorldPoint(v);
            mouse_down_pos = Input.mousePosition;
            Data.PlayEffectRnd(EFF_MOVE.TAP, 0, v);
        }
        // Event scenes take over all input: a click advances the event when next_ok is set and the
        // one-second wait has run out, and the rest of Update is skipped.
        if (Data.is_state == STATE.EVENT_1)
        {
            damage_time = 0;
            if (Data.eventroot.step == 24) return;
            if (Data.eventroot.next_ok && Input.GetMouseButtonDown(0))
            {
                if (time <= 0f)
                {
                    Data.eventroot.NextEvent();
                    time = 1;
                    Sound.PlaySe("yes");
                }
            }
            return;
        }

        // Depends on enum order: every state from EVENT_1 up stops here, so BATTLE_START and the
        // battle states handled below must compare lower than EVENT_1.
        if (Data.is_state >= STATE.EVENT_1)
        {
            return;
        }

        if (Data.is_state == STATE.NORMAL)
        {
            move_vec = Vector3.zero;
            Data.PosX = (int)((pos.x + 8) / Data.CHIP_SIZE);
            // Map rows grow downward while world y grows upward, so the row index is negated.
            Data.PosY = -(int)((pos.y - 8) / Data.CHIP_SIZE);

            // Screen shake intensity eases back to 0 by 2 per second from either sign.
            if (Data.sol.intensity > 0)
            {
                Data.sol.intensity -= Time.deltaTime * 2;
                if (Data.sol.intensity < 0) Data.sol.intensity = 0;
            }
            if (Data.sol.intensity < 0)
            {
                Data.sol.intensity += Time.deltaTime * 2;
                if (Data.sol.intensity > 0) Data.sol.intensity = 0;
            }
            // The flick hint is shown once, when nGideNum is still 0.
            if (Data.nGideNum == 0)
            {
                Data.ui.SetMessage("フリックで移動",-3);
                Data.nGideNum++;
            }
            if (time <= 0f)
            {

                // Field moves act on each held frame, not on release; the 0.25 s time set on a
                // move stops repeats until the step tween ends.
                if (isDown == 2)
                {
                    //マウス座標（ｘ軸、ｙ軸）差分の絶対値を比較
                    Vector3 v = Input.mousePosition;
                    int x = (int)v.x - (int)mouse_down_pos.x;
                    int y = (int)v.y - (int)mouse_down_pos.y;
                    // The axis lengths must differ by more than 10 px so that near-diagonal drags
                    // are ignored: x = 50, y = 30 gives 20 and moves right; x = 40, y = 35 gives 5
                    // and does nothing.
                    if (Mathf.Abs(Mathf.Abs(x) - Mathf.Abs(y)) > 10)
                    {
                        Data.ui.SetMessage(null, -1000);
                        byte type = 0;
                        int setX = 0;
                        int setY = 0;
                        if (Mathf.Abs(x) > Mathf.Abs(y))
                        {
                            if (x > 0)
                            {
                                time = 0.25f;
                                Data.sd.player_rot = 270;
                                iTween.RotateTo(gameObject, iTween.Hash("z", 270, "time", 0.5f));
                                // A step is allowed when the target tile value minus 1, taken
                                // modulo 32, is below 18; otherwise the player only turns to face
                                // that way and shakes.
                                if ((Data.mapdata.layer.Get(Data.PosX + 1, Data.PosY) - 1) % 32 < 18)
                                {
                                    type = 1;
                                    setX = Data.PosX + 1;
                                    setY = Data.PosY;
                                }
                                else
                                {
                                    iTween.ShakePosition(gameObject, iTween.Hash("x", 3, "time", 0.4f));
                                }
                            }
                            if (x < 0)
                            {
                                time = 0.25f;
                                Data.sd.player_rot = 90;
                                iTween.RotateTo(gameObject, iTween.Hash("z", 90, "time", 0.5f));
                                if ((Data.mapdata.layer.Get(Data.PosX - 1, Data.PosY) - 1) % 32 < 18)
                                {
                                    type = 2;
                                    setX = Data.PosX - 1;
                                    setY = Data.PosY;
                                }
                                else
                                {
                                    iTween.ShakePosition(gameObject, iTween.Hash("x", 3, "time", 0.4f));
                                }
                            }
                        }
                        if (Mathf.Abs(x) < Mathf.Abs(y))
                        {
                            if (y > 0)
                            {
                                time = 0.25f;
                                Data.sd.player_rot = 0;
                                iTween.RotateTo(gameObject, iTween.Hash("z", 0, "time", 0.5f));
                                if ((Data.mapdata.layer.Get(Data.PosX, Data.PosY - 1) - 1) % 32 < 18)
                                {
                                    type = 3;
                                    setX = Data.PosX;
                                    setY = Data.PosY - 1;
                                }
                                else
                                {
                                    iTween.ShakePosition(gameObject, iTween.Hash("y", 3, "time", 0.4f));
                                }
                            }
                            if (y < 0)
                            {
                                time = 0.25f;
                                Data.sd.player_rot = 180;
                                iTween.RotateTo(gameObject, iTween.Hash("z", 180, "time", 0.5f));
                                if ((Data.mapdata.layer.Get(Data.PosX, Data.PosY + 1) - 1) % 32 < 18)
                                {
                                    type = 4;
                                    setX = Data.PosX;
                                    setY = Data.PosY + 1;
                                }
                                else
                                {
                                    iTween.ShakePosition(gameObject, iTween.Hash("y", 3, "time", 0.4f));
                                }
                            }
                        }

                        // type holds the chosen direction (1 right, 2 left, 3 up, 4 down); 0 means
                        // no step, and later checks can reset it to 0 to cancel the step.
                        if (type != 0)
                        {
                            Sound.PlaySe("attack");
                            Data.ui.SetLR(false);
                            Data.ui.CloseEtcMove();
                            // Bonus states 2 and 3 end on any step attempt; state 1 stays.
                            if(Data.is_bonus==2 || Data.is_bonus==3) Data.is_bonus = 0;
                            // Two flag planes: index x + y * MAP_X, and the same index offset by
                            // MAP_SIZE. The normal path runs when either flag is unset; when both
                            // are set the else branch moves the player with no HP check.
                            if (Data.GetFlag(setX + setY * Data.MAP_X) == 0 || Data.GetFlag(Data.MAP_SIZE + setX + setY * Data.MAP_X) == 0)
                            {
                                // Low HP blocks the step unless the event system allows walking
                                // there: with maxhp 100, hp 14 is blocked and hp 15 is not.
                                if (!Data.eventroot.CheckEvent_WalkOk(setX, setY) && Data.sd.hp < Data.sd.maxhp * 0.15f)
                                {
                                    type = 0;
                                    Data.ui.SetMessage("体力が足りません", -1);
                                    //移動できないので警告
                                    if (setX == Data.PosX) iTween.ShakePosition(gameObject, iTween.Hash("y", 3, "time", 0.4f));
                                    if (setY == Data.PosY) iTween.ShakePosition(gameObject, iTween.Hash("x", 3, "time", 0.4f));
                                    if (Data.sd.move_num >= 30 && Data.is_bonus != 1 && Data.Interstitial!=-1)
                                    {
                                        // Divided down to seconds, so this fires after more than
                                        // 600 s since inn_time.
                                        if ((System.DateTime.Now.Ticks - Data.sd.inn_time) / 1000 / 1000 / 10 > 600)
                                        {
                                            //帰還猫確率アップ
                                            Data.is_bonus = 3;
                                            Data.eventroot.CheckTown();
                                        }
                                    }
                                }
                                else
                                {
                                    //移動中
                                    Data.update++;
                                    // The old cell is saved so it can be restored when CheckEvent
                                    // refuses the move.
                                    Data.PosX_old = Data.PosX;
                                    Data.PosY_old = Data.PosY;
                                    Data.PosX = setX;
                                    Data.PosY = setY;
                                    // When CheckEvent allows the move, move_num and the first flag
                                    // plane are set only on the first visit, while the second
                                    // plane is set on every visit.
                                    if (Data.eventroot.CheckEvent())
                                    {
                                        if (Data.GetFlag(setX + setY * Data.MAP_X) == 0)
                                        {
                                            Data.sd.move_num++;
                                            Data.SetFlag(setX + setY * Data.MAP_X);
                                        }
                                        Data.SetFlag(setX + setY * Data.MAP_X + Data.MAP_SIZE);
                                    }
                                    else if (Data.is_state == STATE.NORMAL)
                                    {
                                        Data.PosX = Data.PosX_old;
                                        Data.PosY = Data.PosY_old;
                                        //移動できないので警告
                                        if (setX == Data.PosX) iTween.ShakePosition(gameObject, iTween.Hash("y", 3, "time", 0.4f));
                                        if (setY == Data.PosY) iTween.ShakePosition(gameObject, iTween.Hash("x", 3, "time", 0.4f));
                                        type = 0;
                                    }
                                }
                            }
                            else
                            {
                                //不思議な場所専用
                                Data.PosX = setX;
                                Data.PosY = setY;
                                // On one of these four layer2 tile values CheckEvent runs, and
                                // setX/setY are re-read from Data.PosX/PosY so that a position the
                                // event sets is where the tween goes.
                                if (Data.mapdata.layer2.Get(Data.PosX, Data.PosY) == 388 || Data.mapdata.layer2.Get(Data.PosX, Data.PosY) == 322 || Data.mapdata.layer2.Get(Data.PosX, Data.PosY) == 353 || Data.mapdata.layer2.Get(Data.PosX, Data.PosY) == 354)
                                {
                                    Data.eventroot.CheckEvent();
                                    setX = Data.PosX;
                                    setY = Data.PosY;
                                }
                            }

                            if (type != 0)
                            {
                                if (Data.is_state == STATE.NORMAL || Data.is_state == STATE.EVENT_1)
                                {
                                    //ここからマップ移動

                                    Data.PosX = setX;
                                    Data.PosY = setY;

                                    // Tile pitch is 16 world units, with rows placed at negative
                                    // y.
                                    iTween.MoveTo(gameObject, iTween.Hash("x", setX * 16f, "y", setY * -16f, "time", 0.25f, "easetype", iTween.EaseType.easeInOutQuad));

                                    // Only plain field steps outside story mode save.
                                    if (Data.eventroot.is_story != 1 && Data.is_state == STATE.NORMAL)
                                    {
                                        Data.save();
                                    }
                                }
                            }
                            // The town check runs after any step attempt, even a refused one,
                            // unless a battle has begun.
                            if (Data.is_state != STATE.BATTLE && Data.is_state != STATE.BATTLE_START)
                            {
                                Data.eventroot.CheckTown();
                            }
                        }

                    }
                }
            }
        } else
        if (Data.is_state == STATE.BATTLE_START)
        {
            // Same shake decay as on the field; nothing else happens before the fight starts.
            if (Data.sol.intensity > 0)
            {
                Data.sol.intensity -= Time.deltaTime * 2;
                if (Data.sol.intensity < 0) Data.sol.intensity = 0;
            }
            if (Data.sol.intensity < 0)
            {
                Data.sol.intensity += Time.deltaTime * 2;
                if (Data.sol.intensity > 0) Data.sol.intensity = 0;
            }

        } else
        {
            // Every state below EVENT_1 other than NORMAL and BATTLE_START is handled here as
            // active combat.
            Data.Bonus_BattleTime += Time.deltaTime;
            //デバフ
            if (PowUpTime > 0)
            {
                // Buff types 4 and 2 fix the hit bonus at 10; otherwise the item rules below
                // apply.
                if (PowUpType == 4 || PowUpType == 2)
                {
                    Data.item_HitUp = 10;
                }
                else
                {
                    if (Data.sd.item[Data.i_HP_STR] > 0 || Data.sd.item[Data.i_MHP_STR] > 0)
                    {
                        Data.item_HitUp = 0;
                        // Full HP with MHP_STR items gives twice the item count; HP at or below
                        // 30% with HP_STR items gives twice that count and, being checked second,
                        // wins when both hold.
                        if (Data.sd.item[Data.i_MHP_STR] > 0 && Data.sd.maxhp == Data.sd.hp) Data.item_HitUp = (byte)(Data.sd.item[Data.i_MHP_STR] * 2);
                        if (Data.sd.item[Data.i_HP_STR] > 0 && Data.sd.maxhp * 0.3 >= Data.sd.hp) Data.item_HitUp = (byte)(Data.sd.item[Data.i_HP_STR] * 2);
                    }
                    else
                    {
                        Data.item_HitUp = 0;
                    }
                }
            }
            else
            {
                if (Data.sd.item[Data.i_HP_STR] > 0 || Data.sd.item[Data.i_MHP_STR] > 0)
                {
                    Data.item_HitUp = 0;
                    if (Data.sd.item[Data.i_MHP_STR] > 0 && Data.sd.maxhp == Data.sd.hp) Data.item_HitUp = (byte)(Data.sd.item[Data.i_MHP_STR] * 2);
                    if (Data.sd.item[Data.i_HP_STR] > 0 && Data.sd.maxhp * 0.3 >= Data.sd.hp) Data.item_HitUp = (byte)(Data.sd.item[Data.i_HP_STR] * 2);
                }
                else
                {
                    Data.item_HitUp = 0;
                }
            }
            // The arena is the viewport from 5% to 95% across and 13% to 82% up, projected onto
            // the z = 0 plane by passing minus the camera z as depth.
            Vector2 stage_min = Camera.main.ViewportToWorldPoint(new Vector3(0.05f, 0.13f, -Camera.main.transform.position.z));
            Vector2 stage_max = Camera.main.ViewportToWorldPoint(new Vector3(0.95f, 0.82f, -Camera.main.transform.position.z));

            Data.STAGE_UP = stage_max.y;
            Data.STAGE_DOWN = stage_min.y;
            Data.STAGE_RIGHT = stage_max.x;
            Data.STAGE_LEFT = stage_min.x;
            //緊急対応。これでもだめなら、高さ開始点をカメラ上下に合わせて移動。

            if (pos.y > Data.STAGE_UP) {
                isHitY = -1;
				pos.y = Data.STAGE_UP  ;
			}
			if (pos.y < Data.STAGE_DOWN) {
                isHitY = -1;
                pos.y = Data.STAGE_DOWN  ;
			}
			if (pos.x > Data.STAGE_RIGHT) {
                isHitX = -1;
                pos.x = Data.STAGE_RIGHT  ;
			}
			if (pos.x < Data.STAGE_LEFT) {
                isHitX = -1;
                pos.x = Data.STAGE_LEFT  ;
			}

			// Touching a wall counts as an attack and resets BleakNum; velocity only mirrors when
			// it is larger than the skill push, so a push into the wall is not bounced back.
			if (isHitX == -1 || isHitY == -1)
            {
                BleakNum = 0;
                isAttack = true;
				if (move_vec.sqrMagnitude > 0 && move_vec.sqrMagnitude > force_vec.sqrMagnitude) {
					Vector2 v = move_vec ;
					v.x = v.x*isHitX ;
					v.y = v.y*isHitY ;
					// bound_drag is 1, so a bounce keeps the full speed and only flips the hitting
					// axis.
					move_vec = v*bound_drag ;

                    
                    Data.PlayEffectDot(EFF_MOVE.HIT_WALL, 0, pos);
                    Sound.PlaySe("bound");
				}

				isHitX = 1 ;
				isHitY = 1 ;
			}

			// Below minspeed (2, compared as squared length 4) the player stops and the attack
			// ends.
			if (move_vec.sqrMagnitude < minspeed*minspeed) {
				move_vec = Vector3.zero ;
                isAttack = false;
                if (isDown <= 1) teme_time = 0;
            }


			//移動.
            if (move_vec.sqrMagnitude > 50 * 50)
            {
                // Speed is capped at 50 units per second.
                move_vec = Vector3.ClampMagnitude(move_vec, 50);
            }
            pos += move_vec * Time.deltaTime;
            if (!(PowUpTime > 0 && (PowUpType == 4 || PowUpType == 3)))
            {
                // Frame-rate based drag: with move_drag 1 and dt 0.016 about 1.6% of velocity is
                // lost per frame; buff types 3 and 4 skip it.
                move_vec = move_vec * (1 - move_drag * Time.deltaTime);
            }
            pos += force_vec* Time.deltaTime;
            force_vec = force_vec * (1 - 5 * Time.deltaTime);

			Data.hitsize = Data.playercontroller.hit_size ;
			if( isAttack == false ) {
                // Outside an attack the hit radius shrinks to 0.15.
                Data.hitsize = 0.15f;
			}
            if (skill_time > 0) skill_time -= Time.deltaTime;
            if(time<=0f)
            {
				Vector3 v1 = Input.mousePosition ;
                float flick_len = Vector3.Magnitude(v1 - mouse_down_pos);

                // 999 is both the starting minimum and the "no enemy found" marker; distances are
                // squared, so enemies farther than about 31.6 units are never picked.
                float dis_min = 999f;
                int nearest = 0;
                for (int i = 0; i < Data.nEnemyCountMAX; i++)
                {
                    if (Data.Enemy[i] != null)
                    {
                        // Only enemies with blocks left (block_num above 0) count as targets.
                        if (Data.Enemy[i].block_num > 0)
                        {
                            len = transform.position - Data.Enemy[i].gameObject.transform.position;
                            float dis = len.sqrMagnitude;
                            if (dis < dis_min)
                            {
                                dis_min = dis;
                                nearest = i;
                            }
                        }
                    }
                }
                float atan;
                if (dis_min != 999f)
                {
                    // The aim point comes from the enemy's TargetBreak; atan is the angle from
                    // that point to the player, in degrees.
                    len = Data.Enemy[nearest].TargetBreak();
                    len.z = pos.z;
                    Data.PlayerTarget = len;
                    atan = Mathf.Atan2(pos.y - len.y, pos.x - len.x) * (180 / Mathf.PI);
                }else
                {
                    len = Data.PlayerTarget = pos;
                    atan = transform.localRotation.z;
                }
                if (teme_time > 0) teme_time -= Time.deltaTime;
                
				if( isDown == 2 ) {
                    if (PowUpType != 4)
                    {
                        // While held, velocity brakes by 20 times dt capped at 1: at dt 0.016 it
                        // keeps 68% per frame; buff type 4 keeps full speed.
                        float smooth_do = stop_drag * Time.deltaTime;
                        if (smooth_do > 1) smooth_do = 1;
                        move_vec = move_vec * (1 - smooth_do);
                    }
                    if (flick_len>40f) {
						// The drag angle is turned by 90 degrees so it fits the sprite's facing,
						// and the player turns toward it smoothly.
						float atan1 = Mathf.Atan2 (v1.y - mouse_down_pos.y, v1.x - mouse_down_pos.x) * (180 / Mathf.PI) - 90;
                        // 角度を表示しておく
						transform.eulerAngles = new Vector3 ( 20, 0, Mathf.LerpAngle ( transform.eulerAngles.z, atan1, 10 * Time.deltaTime) );if(teme_time<=0){ teme_time = 0.03f;
                            // Arrows appear at most every 0.03 s and scale with drag length: 100
                            // px gives 3.5.
                            Data.PlayEffectOverLoad(EFF_MOVE.ARROW, 0, pos, atan1, flick_len * 0.035f);
                            }
                        
                    }
				}
                //攻撃
                if (isDown == 3 && flick_len > 40f)
                {
                    if (Data.playercontroller.PowUpType == 4)
                    {
                        move_vec = (v1 - mouse_down_pos).normalized * speed*2f;
                    }else
                    {
                        move_vec = (v1 - mouse_down_pos).normalized * speed;
                    }
                    isAttack = true;
                    time = waittime;
                    Sound.PlaySe("attack");
                    BleakNum = 0;
				}
				
                // A release within 40 px is a tap, which casts the equipped weapon's skill when
                // the skill cooldown is over.
                if (flick_len <= 40f && isDown == 3 && skill_time <= 0)
                {
                    // The skill id is the ETC column of the equipped weapon; 0 means the weapon
                    // has no skill and the tap does nothing.
                    byte Skill_Type = Data.csv_item[Data.sd.equip[0]].ETC;
                    int mpCost = 5;
                    if (Skill_Type != 0)
                    {
                        int SkillLevel = Data.SkillLv(Data.sd.equip[0]) - 1;
                        mpCost = Data.SkillCost(Data.csv_item[Data.sd.equip[0]].ETC);
                        // At full HP, each i_MHP_SKIL item lowers the cost by 1, down to at least
                        // 1.
                        if (Data.sd.item[Data.i_MHP_SKIL] > 0 && Data.sd.maxhp == Data.sd.hp)
                        {
                            mpCost -= Data.sd.item[Data.i_MHP_SKIL];
                            if (mpCost <= 0) mpCost = 1;
                        }
                        // A skill needs a target in range; without one nothing is spent and no
                        // message is shown.
                        if (dis_min != 999f)
                        {
                            if (mpCost <= Data.sd.mp)
                            {
                                WeaponRoot.gameObject.transform.localPosition = new Vector3(0.5f, 0.5f, 0.2f);
                                // Casting gives 30 SP per MP spent: cost 5 gives 150 SP.
                                Data.AddSp(mpCost * 30);
                                Data.AddMp(-mpCost);
                                float spin = 360;
                                // Spin direction is random, used by the rotation tweens of some
                                // cases and by default.
                                if (Random.Range(0, 2) == 0) spin = -360;
                                // Every case ends with goto default, so the shared weapon
                                // animation, counter, message, sound and facing always follow; an
                                // id with no case of its own still spends MP and runs default
                                // alone.
                                switch (Skill_Type)
                                {

                                    case 10:
                                        // Charge: launches toward the target at normal speed as an
                                        // attack, with a short 0.2 s cooldown.
                                        move_vec = (len - pos).normalized * speed;
                                        BleakNum = 0;
                                        skill_time = 0.2f;
                                        isAttack = true;
                                        Data.PlayEffectAtt(EFF_MOVE.CHAGE, 0, pos, 0, 3, transform);
                                        goto default;
                                    case 11:
                                        force_vec = (len - pos).normalized * 3;
                                        skill_time = 1;
                                        StartCoroutine(Data.EffectSetPlayer(EFF_MOVE.SWORD_ATTACK, 100, pos, atan, 1, (2 + SkillLevel), (SkillLevel) * 5, 0.07f));
                                        iTween.RotateAdd(gameObject, iTween.Hash("z", spin, "time", 1, "isLocal", false));
                                        goto default;
                                    case 12:
                                        skill_time = 0.6f;
                                        StartCoroutine(Data.EffectSetPlayer(EFF_MOVE.SWORD_THROW, 100, pos, atan, 1, (1 + SkillLevel), 0, 0f));
                                        WeaponRoot.gameObject.transform.localScale = Vector3.zero;
                                        iTween.ScaleTo(WeaponRoot.gameObject, iTween.Hash("x", 8, "y", 8, "z", 1, "time", 0.1f, "delay", 0.5f, "isLocal", false));
                                        goto default;
                                    case 15:
                                        skill_time = 1;
                                        iTween.RotateAdd(gameObject, iTween.Hash("z", spin, "time", 1, "isLocal", false));
                                        StartCoroutine(Data.EffectSetPlayer(EFF_MOVE.HEAVY_ATTACK, 100, pos, atan, 2 - SkillLevel * 0.5f, (2 + SkillLevel), 0, 0.1f));
                                        goto default;
                                    case 16:
                                        Data.sol.intensity = 1f;
                                        Data.PlayEffectAtt(EFF_MOVE.CHAGE, 0, pos, 0, 3, transform);
                                        // Breaks every live enemy at once; the break count grows
                                        // with skill level.
                                        for (int i = 0; i < Data.nEnemyCountMAX; i++)
                                        {
                                            if (Data.Enemy[i] != null)
                                            {
                                                Data.Enemy[i].mySpriteRenderer.material.color = new Color(10, 10, 10, 0.75f);
                                                Data.Enemy[i].RandamBreak(2 + SkillLevel + Data.Enemy[i].BleakNumMax);
                                            }
                                        }
                                        goto default;

                                    case 17:
                                        skill_time = 0.4f;
                                        StartCoroutine(Data.EffectSetPlayer(EFF_MOVE.SPEAR_ATTACK, 100, pos, atan, 1, (2 + SkillLevel), 20 + (SkillLevel) * 5, 0.1f));
                                        iTween.MoveAdd(WeaponRoot.gameObject, iTween.Hash("y", 0.3f, "x", -0.3f, "time", 0.14f));
                                        iTween.MoveAdd(WeaponRoot.gameObject, iTween.Hash("y", -0.3f, "x", 0.3f, "time", 0.14f, "delay", 0.15f));
                                        goto default;

                                    case 18:
                                        skill_time = 0.8f;
                                        Data.effectroot.PlayEff_Bounsu(pos, 423);
                                        Data.AddHp(10+SkillLevel*2);
                                        goto default;

                                    case 30:
                                        skill_time = 5f;
                                        Data.effectroot.PlayEff_Bounsu(pos, 422);
                                        // Buff skills last 4 seconds plus the level index, with a
                                        // 5 s cooldown.
                                        PowUpTime = 4 + SkillLevel;
                                        PowUpType = 1;
                                        Data.effectroot.PlayEff_Attack(gameObject, 4.5f);
                                        goto default;

                                    case 31:
                                        skill_time = 5f;
                                        Data.effectroot.PlayEff_Bounsu(pos, 420);
                                        PowUpTime = 4 + SkillLevel;
                                        PowUpType = 2;
                                        Data.effectroot.PlayEff_Attack(gameObject, 4.5f);
                                        goto default;

                                    case 32:
                                        skill_time = 5f;
                                        Data.effectroot.PlayEff_Bounsu(pos, 421);
                                        PowUpTime = 4 + SkillLevel;
                                        PowUpType = 3;
                                        Data.effectroot.PlayEff_Attack(gameObject, 4.5f);
                                        goto default;

                                    case 40:
                                        skill_time = 0.8f;
                                        StartCoroutine(Data.EffectSetPlayer(EFF_MOVE.PLAYER_MAG00, 100, pos, atan, 1 + SkillLevel * 0.3f, 1, 0, 0f));
                                        iTween.ShakeScale(WeaponRoot.gameObject, iTween.Hash("y", 1, "x", 1, "time", 0.6f));
                                        goto default;

                                    case 41:
                                        skill_time = 0.8f;
                                        StartCoroutine(Data.EffectSetPlayer(EFF_MOVE.PLAYER_MAG01, 100, pos, atan, 1, (2 + SkillLevel), 50, 0.1f));
                                        goto default;

                                    case 42:
                                        skill_time = 0.8f;
                                        Data.PlayEffectAtt(EFF_MOVE.CHAGE, 0, pos, 0, 3, transform);
                                        StartCoroutine(Data.EffectSetPlayer(EFF_MOVE.PLAYER_MAG02, 100, pos, atan, 1, (1 + SkillLevel), 20 + (SkillLevel) * 10, 0f));
                                        goto default;

                                    case 43:
                                        skill_time = 1.5f;
                                        StartCoroutine(Data.EffectSetPlayer(EFF_MOVE.PLAYER_MAG03, 100, pos, atan, 1 +SkillLevel*0.5f, 10 + (SkillLevel) * 2, 0, 0.1f));
                                        goto default;

                                    case 44:
                                        skill_time = 0.8f;
                                        StartCoroutine(Data.EffectSetPlayer(EFF_MOVE.PLAYER_MAG04, 100, pos, atan, 1 + SkillLevel * 0.1f, 1+ (SkillLevel), 0 , 0.2f));
                                        goto default;
                                    default:
                                        // 40 and above lift and spin the weapon; 30 to 39 pulse
                                        // the body scale; lower ids get no extra animation here.
                                        if (Skill_Type >= 40)
                                        {
                                            iTween.MoveTo(WeaponRoot.gameObject, iTween.Hash("x", 0.5f, "y", 1.5f, "time", 0.3f, "isLocal", true));
                                            iTween.MoveTo(WeaponRoot.gameObject, iTween.Hash("x", 0.5f, "y", 0.5f, "time", 0.3f, "delay", 0.4f, "isLocal", true));
                                            iTween.RotateAdd(WeaponRoot.gameObject, iTween.Hash("z", spin * 2, "time", 0.8f));
                                            
                                        }
                                        else if (Skill_Type >= 30)
                                        {
                                            iTween.ShakeScale(HeadRoot.gameObject, iTween.Hash("x", 10f, "y", 10, "time", 0.5f, "isLocal", true));
                                            iTween.ShakeScale(BodyRoot.gameObject, iTween.Hash("x", 10f, "y", 10, "time", 0.5f, "isLocal", true));
                                        }
                                        Data.Bonus_UseSkill++;
                                        Data.ui.SetUnderMessage("【" + Data.SkillName(Skill_Type) + "(MP" + mpCost + ")】を発動");
                                        Sound.PlaySe("powup");
                                        // The body turns to face the target; atan points from
                                        // target to player, and 90 is added to match the sprite's
                                        // facing.
                                        transform.eulerAngles = new Vector3(0, 0, atan + 90);
                                        break;
                                }
                            }
                            else
                            {
                                Data.ui.SetUnderMessage("【" + Data.SkillName(Skill_Type) + "(MP" + mpCost + ")】は使えない");
                            }
                        }
                        
                    }
                }
                
            }
            // When a type 4 buff runs out, velocity drops to 30% at once.
            if (PowUpTime > 0f){PowUpTime-= Time.deltaTime;
                if (PowUpTime <= 0f)
                {
                    if (PowUpType == 4)
                    {
                        move_vec = move_vec * 0.3f;
                    }
                }
            }else
            {
                // PowUpType clears in the first frame after PowUpTime reaches 0, so it is still
                // set in the frame the buff ends.
                PowUpType = 0;
            }
            if (muteki_time > 0f) muteki_time -= Time.deltaTime;
            if (damage_time > 0f)
            {
                // While hurt, shake follows the remaining damage time, keeping its sign: 0.7 s
                // left gives 0.175.
                if (Data.sol.intensity > 0) Data.sol.intensity = damage_time*0.25f;
                if (Data.sol.intensity < 0) Data.sol.intensity = -damage_time * 0.25f;
                damage_time-= Time.deltaTime;
            } else
            {
                if (Data.sol.intensity > 0)
                {
                    Data.sol.intensity -= Time.deltaTime * 2;
                    if (Data.sol.intensity < 0) Data.sol.intensity = 0;
                }
                if (Data.sol.intensity < 0)
                {
                    Data.sol.intensity += Time.deltaTime * 2;
                    if (Data.sol.intensity > 0) Data.sol.intensity = 0;
                }
            }

            // After release, while attacking and not hurt, the player faces its direction of
            // travel and the parts bob in depth as a swing.
            if (isDown == 0 && isAttack && damage_time <= 0)
            {
                float atan = Mathf.Atan2(move_vec.y, move_vec.x) * (180 / Mathf.PI) - 90;
                float atan1 = Mathf.LerpAngle(transform.eulerAngles.z, atan, 10 * Time.deltaTime);
                transform.eulerAngles = new Vector3(20, 0, atan1);
                //武器振る
                WeaponRoot.transform.localPosition = new Vector3(WeaponRoot.transform.localPosition.x, WeaponRoot.transform.localPosition.y, Mathf.PingPong(Time.time * 3, 0.25f) + 0.2F);
                HeadRoot.transform.localPosition = new Vector3(HeadRoot.transform.localPosition.x, HeadRoot.transform.localPosition.y, Mathf.PingPong(Time.time * 3, 0.5f) - 0.2F); 
                BodyRoot.transform.localPosition = new Vector3(BodyRoot.transform.localPosition.x, BodyRoot.transform.localPosition.y, Mathf.PingPong(Time.time * 3, 0.5f));
                
            }

            transform.position = pos;
			// Clearing z here has no lasting effect, since pos is read again from the transform
			// next frame.
			pos.z = 0 ;
		}
	}


    /// <summary>
    /// Sets the main camera's orthographic size straight from the tweened value passed in.
    /// </summary>
    void cb_iTweenUpdate(float value)
    {
        Camera.main.orthographicSize = value;
    }
    /// <summary>
    /// ダメージ処理 引数は受けたダメージ
    /// </summary>
    public void damage(int damage)
    {
        // Hits are ignored when no enemies are counted, during invulnerability, at 0 HP or below,
        // and under buff types 1 or 4.
        if(Data.nEnemyCount <= 0 )return;
        if (muteki_time > 0 || Data.sd.hp <= 0) { return; }
        if (PowUpTime > 0)
        {
            if (PowUpType == 1 || PowUpType == 4) return;
        }
        // At or below 30% HP, each i_HP_SKIL item lowers damage by 1, but at least 1 damage is
        // always taken.
        if (Data.sd.item[Data.i_HP_SKIL] > 0 && Data.sd.maxhp * 0.3 >= Data.sd.hp) damage -= 1 * Data.sd.item[Data.i_HP_SKIL];
        if (damage <= 0) damage = 1;
        // The 0.5 scale only lasts until the next Update, where the 0.7 TimeScale_time takes over
        // at about 0.3 and ramps back to 1.
        Time.timeScale = 0.5f;
        damage_time = 0.7f;
        muteki_time = 1.5f;
        TimeScale_time = 0.7f;
        Data.Bonus_DamageCount++;
        Data.QuakeCamera(0.2f);
        Sound.PlaySe("damage");
        Data.AddHp(-damage);
        // SP gain grows with the share of max HP lost, in integer math: 10 damage at maxhp 100
        // gives 100 + 300 = 400.
        Data.AddSp(100+3000*damage/Data.sd.maxhp);
        Data.ui.SetUnderMessage(damage + "のダメージを受けた！");
        if (Data.sd.hp > 0)
        {
            // Negative intensity marks a damage shake; Update then scales it by damage_time.
            Data.sol.intensity = -0.9f;
        }
        Data.effectroot.PlayEff_Damage(transform.position);
    }
    public void LvUp(int itemID)
    {
        // Item TYPE below 10 raises max and current MP by 2, any other TYPE raises max and current
        // HP by 2.
        if(Data.csv_item[itemID].TYPE<10){
            Data.sd.maxmp+=2;Data.sd.mp+=2;
            Data.ui.SetGem();
        }else{
            Data.sd.maxhp+=2;Data.sd.hp+=2;
            Data.ui.SetHpBar();
        }
    }
    /// <summary>
    /// 武器などを装備 装備自体はセーブデータで行う
    /// </summary>
    public void Equip(int itemID)
    {
        int type;
        int equipID = 0;
        
        // Slot is chosen by id range: below 104 weapon (slot 0), 104 to 146 body (slot 1), 147 and
        // above head (slot 2); -1 reapplies all three from save data.
        if (itemID == -1) type = -1;
        else if (itemID < 104) type = 0;
        else if (itemID < 147) type = 1;
        else type = 2;
        
        if (type == 0 || type == -1)
        {
            if (type != -1) Data.sd.equip[0] = (byte)itemID;
            equipID = Data.sd.equip[0];
            WeaponRoot.sprite = Data.item_sprites[equipID];
            // Drag is reset first, so leaving a TYPE 2 weapon (0.75 drag) goes back to normal
            // drag; a TYPE outside 0 to 3 keeps the previous hit_size and waittime.
            move_drag = 1;
            if (Data.csv_item[equipID].TYPE == 0)
            {
                hit_size = 0.6f;
                WeaponType = 0;
                waittime = 0.3f;
            }
            if (Data.csv_item[equipID].TYPE == 1)
            {
                hit_size = 0.6f;
                WeaponType = 1;
                waittime = 0.45f;
            }
            if (Data.csv_item[equipID].TYPE == 2)
            {
                hit_size = 0.6f;
                WeaponType = 2;
                waittime = 0.45f;
                move_drag = 0.75f;
            }
            if (Data.csv_item[equipID].TYPE == 3)
            {
                hit_size = 0.6f;
                WeaponType = 3;
                waittime = 0.45f;
            }
        }
        if (type == 1 || type == -1)
        {
            if (type != -1) Data.sd.equip[1] = (byte)itemID;
            equipID = Data.sd.equip[1];
            BodyRoot.sprite = Data.item_equip[equipID];
           
        }
        if (type == 2 || type == -1)
        {
            if (type != -1) Data.sd.equip[2] = (byte)itemID;
            equipID = Data.sd.equip[2];
            HeadRoot.sprite = Data.item_equip[equipID];
           
        }
        // Final stats add equipment from all three slots: each STR point counts 10 and each DEF
        // point counts 5 on top of the saved base.
        Str = Data.sd.str + (Data.csv_item[Data.sd.equip[0]].STR * 10 + Data.csv_item[Data.sd.equip[1]].STR * 10 + Data.csv_item[Data.sd.equip[2]].STR * 10);
        Def = Data.sd.def + (Data.csv_item[Data.sd.equip[0]].DEF * 5 + Data.csv_item[Data.sd.equip[1]].DEF * 5 + Data.csv_item[Data.sd.equip[2]].DEF * 5);
        speed = Data.sd.spd + (Data.csv_item[Data.sd.equip[0]].SPD + Data.csv_item[Data.sd.equip[1]].SPD + Data.csv_item[Data.sd.equip[2]].SPD);
        // Speed is scaled down: base 10 plus 5 from gear gives 15 * 0.65 = 9.75.
        speed *= 0.65f;
        // Each i_UP_COIN item adds 30% to a 1.2 base: 2 items give 1.2 * 1.6 = 1.92.
        magnet = 1.2f * (1 + Data.sd.item[Data.i_UP_COIN] * 0.3f);
	}
}
