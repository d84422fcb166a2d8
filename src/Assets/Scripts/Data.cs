/*
 * Holds the game's shared state in static fields and static helpers that other scripts reach
 * through the class name, and this component fills them in. Awake loads the save, or builds a new
 * one through ReStart, and places the player and camera. It then reads the event, item and enemy
 * CSV tables, refreshes the UI and starts the opening event. Update advances the shared timers and
 * creates the block and effect pools a few entries per frame. The flag helpers read and write the
 * packed bit array in sd.map_flag. The effect helpers take an inactive EffectController from the
 * Eff pool.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class Data : MonoBehaviour
{
    public const float PLAYER_SPEED = 100.0f;
    public const float BLOCK_SIZE = 0.1f;
    public const float VANISH_TIME = 3.0f;

    public const int BLOCK_NUM_X = 128;
    public const int BLOCK_NUM_Y = 128;
    /// <summary>
    /// MAP_SIZE equals MAP_X * MAP_Y (64 * 64 = 4096), one flag per map tile. FLAG_MAX is 8448
    /// bits, or 1056 bytes in map_flag. That covers two MAP_SIZE ranges (8192 bits) plus 256 more
    /// flags.
    /// </summary>
    public const int MAP_X = 64;
    public const int MAP_Y = 64;
    public const int MAP_SIZE = 4096;
    public const int FLAG_MAX = 8448;
    public const int CHIP_SIZE = 16;
    /// <summary>
    /// The i_ constants are item ids, used as indexes into sd.item and csv_item; GetItem compares
    /// against them to apply stat and magnet effects.
    /// </summary>
    public const int i_STR1 = 189;
    public const int i_DEF1 = 190;
    public const int i_STR2 = 191;
    public const int i_DEF2 = 192;
    public const int i_DOT_GOLD = 193;
    public const int i_DOT_HP = 194;
    public const int i_DOT_MP = 195;
    public const int i_DOT_POW = 196;
    public const int i_TIME_HP = 197;
    public const int i_TIME_MP = 198;
    public const int i_MOVE_HP = 199;
    public const int i_MOVE_MP = 200;
    public const int i_MAP_HP = 201;
    public const int i_MAP_MP = 202;
    public const int i_MAP_BOX = 203;
    public const int i_MAP_GOLD = 204;
    public const int i_UP_DOT = 205;
    public const int i_UP_SOUL = 206;
    public const int i_UP_WEAK = 207;
    public const int i_UP_COIN = 208;
    public const int i_HP_STR = 209;
    public const int i_HP_SKIL = 210;
    public const int i_MHP_STR = 211;
    public const int i_MHP_SKIL = 212;
    public const int i_BONUS1 = 213;
    public const int i_BONUS2 = 214;
    public const int i_SHOP1 = 215;
    public const int i_SHOP2 = 216;
    public const int i_LB_WS = 217;
    public const int i_LB_WB = 218;
    public const int i_LB_WL = 219;
    public const int i_LB_WR = 220;
    public const int i_LB_A1 = 221;
    public const int i_LB_A2 = 222;
    public const int i_LB_H1 = 223;
    public const int i_LB_H2 = 224;
    public const int i_UP_WS = 225;
    public const int i_UP_WB = 226;
    public const int i_UP_WL = 227;
    public const int i_UP_WR = 228;
    public const int i_UP_A1 = 229;
    public const int i_UP_H1 = 230;
    public const int i_UP_A2 = 231;
    public const int i_UP_H2 = 232;
    public const int i_HP1 = 233;
    public const int i_MP1 = 234;
    public const int i_HP2 = 235;
    public const int i_MP2 = 236;
    public const int MAP_NUM_X = 11;
    public const int MAP_NUM_Y = 15;

    /// <summary>
    /// Prefabs and sprite sets are assigned once in Awake from Resources and then shared by every
    /// script.
    /// </summary>
    static public GameObject EffPrefab = null;
    static public GameObject BlockPrefab = null;
    static public GameObject MapPrefab = null;
    static public GameObject MapPrefab2 = null;
    static public GameObject ShadowPrefab = null;
    static public ItemController now_item;

    static public STATE is_state = STATE.FIELD;   //現状態
    static public UnityStandardAssets.ImageEffects.ScreenOverlay sol = null;
    static public float BATTLE_CAM_Z = -3.0f;
    static public float DEF_CAM_Z = -115.0f;
    static public float DEF_CAM_MAX = -115.0f;
    static public float DEF_CAM_Y = -5.0f;
    static public float DEF_CAM_MIN = -100.0f;
    static public float STAGE_UP = 5.0f;
    static public float STAGE_DOWN = -5.0f;
    static public float STAGE_RIGHT = 8.5f;
    static public float STAGE_LEFT = -8.5f;
    static public int nEnemyCount = 0;
    static public int nEnemyCountMAX = 0;
    static public int nEnemyLast = 0;
    static public int nGideNum = 0;
    static public GameObject player = null;
    static public PlayerController playercontroller = null;
    static public GameObject Backobj = null;
    static public GameObject map = null;
    static public GameObject canvas = null;
    static public TMXLoader mapdata = null;
    static public UIController ui = null;
    static public EventRoot eventroot = null;
    static public float hitsize = 1.5f;

    /// <summary>
    /// Sizes of the Eff and block pools. Update creates Eff entries in the same loop that creates
    /// blocks, so only the first BLOCK_BANK effect slots can ever be filled; EFFECT_BANK must stay
    /// at or below BLOCK_BANK.
    /// </summary>
    static public int EFFECT_BANK = 192;
    static public int BLOCK_BANK = 640;
    static public bool is_shop = false;
    static public bool is_quest = false;
    static public bool is_map_update = false;
    static public byte[] EQ_EXP;
    static public byte[] EQ_EXP2;

    static public byte is_bonus = 0;
    static public byte item_HitUp = 0;

    /// <summary>
    /// Cooldowns in seconds that Update counts down by Time.deltaTime; they stop decreasing once
    /// they reach zero or below.
    /// </summary>
    static public float hit_se_interval = 0.0f;
    static public float money_se_interval = 0.0f;

    /// <summary>
    /// Camera shake state written by QuakeCamera.
    /// </summary>
    static public float fCameraQuake = 0.0f;
    static public float fCameraQuakeTime = 0.0f;
    static public Vector3 fCameraQuakeVec = Vector3.zero;
    static public int getgold = 0;
    static public float Bonus_BattleTime = 0.0f;
    static public int Bonus_DamageCount = 0;
    static public int Bonus_UseSkill = 0;

	[System.Serializable]
	public class SaveData{
		public int savedate_ver;

		public uint gold;
		public int move_num;
		public uint break_num;
		public uint lvup_num;
		public uint dungeon_num;
		public uint crystal_num;
		public int event_num;

		public int mapx;
		public int mapy;
		public int mapx_cp;
		public int mapy_cp;

		public long time;
		public long inn_time;
		public long neko_time;
		public long sub_time;

		public int maxhp;
		public int hp;
		public int maxmp;
		public int mp;
		public int str;
		public int def;
		public int spd;
		public int sp_skill;
		public int randam_seed;
		public int quest_touha;
		public int quest_batlle;
		public int quest_lvup;
		public int quest_dungeon;
		public int quest_crystal;

		public float player_rot;

		public byte[,] TownShop;
		public byte[,] TownTalk;

		public byte[] equip;
		public byte[] item;
		/// <summary>
		/// Bit array of FLAG_MAX bits, read and written only through SetFlag, ResetFlag,
		/// ReverseFlag and GetFlag.
		/// </summary>
		public byte[] map_flag;
		public byte[] etc;
		public int[] etc_int;
	}
	static public SaveData sd;

	static public int camPosX;
	static public int camPosY;
	/// <summary>
	/// Player tile coordinates; world position is PosX * CHIP_SIZE and -PosY * CHIP_SIZE, and save
	/// copies them into sd.mapx and sd.mapy.
	/// </summary>
	static public int PosX;
	static public int PosY;
	static public int PosX_old;
	static public int PosY_old;
    static public UnityEngine.Sprite[] eff_sprites;

    static public UnityEngine.Sprite[] sprites;
    static public UnityEngine.Sprite[] map_sprites;
    static public UnityEngine.Sprite[] item_sprites;
    static public UnityEngine.Sprite[] item_equip;

    /// <summary>
    /// Count of pooled blocks created so far; Update raises it by up to 4 per frame until it
    /// reaches BLOCK_BANK.
    /// </summary>
    static public int update = 0;
    static public int blockLoad = 0;
    static public float MainTime = 0.0f;
    static public float Meimetu = 0.0f;
    static public float Meimetu_slow = 0.0f;
    static public float Meimetu_fast = 0.0f;
    static public float parSa = 0.0f;
    /// <summary>
    /// Block pool, filled lazily by Update, so slots at or above blockLoad are still null.
    /// </summary>
    static public BlockController[] block;
    static public float AttackTime = 0.0f;
    static public int AttackNum = 0;

    static public BlockRoot[] Enemy;
    static public EffectController[] Eff;

    static public CSV_EV[] csv_ev;
    static public CSV_ITEM[] csv_item;
    static public CSV_EN[] en;

    static public int Interstitial = 0;
    static public int Banner = 0;

	static private int index = 0;
    static public Vector3 PlayerTarget;

	/// <summary>
	/// Sets bit pos: the byte is pos &gt;&gt; 3 and the bit is pos &amp; 7. For example, pos 13
	/// sets bit 5 of byte 1. Positions outside 0..FLAG_MAX-1 are ignored.
	/// </summary>
	public static void SetFlag(int pos)
	{
		if ((pos >= FLAG_MAX)||(pos<0)) return;
		sd.map_flag[pos >> 3] |= (byte)(1 << (pos & 7));
	}

	/// <summary>
	/// Clears bit pos with the same byte and bit split as SetFlag; out-of-range positions are
	/// ignored.
	/// </summary>
	public static void ResetFlag(int pos)
	{
		if ((pos >= FLAG_MAX)||(pos<0)) return;
		sd.map_flag[pos >> 3] &= (byte)~(1 << (pos & 7));
	}

	/// <summary>
	/// Toggles bit pos with XOR; out-of-range positions are ignored.
	/// </summary>
	public static void ReverseFlag(int pos)
	{
		if ((pos >= FLAG_MAX)||(pos<0)) return;
		sd.map_flag[pos >> 3] ^= (byte)(1 << (pos & 7));
	}

	/// <summary>
	/// Returns 0 or 1 for a valid position and 2 when out of range. A caller that tests == 0 or ==
	/// 1 therefore treats an out-of-range position as matching neither.
	/// </summary>
	public static byte GetFlag(int pos)
	{
		if ((pos >= FLAG_MAX)||(pos<0)) return 2;
		return (byte)((sd.map_flag[pos >> 3] >> (pos & 7)) & 1);
	}



    static public byte[] e0;
    static public EffectRoot effectroot;

    /// <summary>
    /// Setup order matters here: the pools and lookups come first, then the save, so sd exists
    /// before the position, flags and UI calls read it. The tables are parsed before the UI refresh
    /// and the map data creation.
    /// </summary>
    void Awake()
    {
        Interstitial = 0;
        Banner = 2;
        update = 0;
        nGideNum = 0;
        ShadowPrefab = Resources.Load("Enemys/mon_Shadow") as GameObject;
        BlockPrefab = (GameObject)Resources.Load("Prefabs/Block00");
        EffPrefab = (GameObject)Resources.Load("Prefabs/EffDot");
        // The arrays are allocated here empty; Update instantiates their contents over later
        // frames.
        block = new BlockController[BLOCK_BANK];
        Eff = new EffectController[EFFECT_BANK];
        player = GameObject.FindGameObjectWithTag("Player");
        playercontroller = player.GetComponent<PlayerController>();
        mapdata = this.gameObject.GetComponent<TMXLoader>();
        eventroot = this.gameObject.GetComponent<EventRoot>();
        sol = Camera.main.gameObject.GetComponent<UnityStandardAssets.ImageEffects.ScreenOverlay>();
        Enemy = new BlockRoot[8];
        EQ_EXP = new byte[] { 2, 28, 60, 60, 60 };
        EQ_EXP2 = new byte[] { 30, 90, 150, 210, 255 };

        e0 = new byte[4];

        // load returns null when no save is found, and ReStart(0) then builds a new SaveData in
        // sd.
        sd = load();
        if (sd == null)
        {
            ReStart(0);
        }
        else
        {
            // A loaded save can lack etc_int, so a 16-entry array is created to match what ReStart
            // gives a new game.
            if (sd.etc_int == null)
            {
                sd.etc_int = new int[16];
            }

        }

        // The old position starts equal to the current one, so the first comparison sees no
        // movement.
        PosX_old = PosX = sd.mapx;
        PosY_old = PosY = sd.mapy;
        player.transform.position = new Vector3(PosX * CHIP_SIZE, PosY * -CHIP_SIZE, 0);

        // The camera sits over the player tile, offset by DEF_CAM_Y on Y and at z = -5.
        Camera.main.gameObject.transform.position 
            = new Vector3(PosX * CHIP_SIZE, PosY * -CHIP_SIZE + Data.DEF_CAM_Y, -5.0f);

        Sound.LoadBgm("battle01", "bgm_battle01", 413632, 3412698);
        Sound.LoadBgm("battle02", "bgm_battle02", 277732, 4382896);
        Sound.LoadBgm("battle03", "bgm_battle03", 632194, 4225996);
        Sound.LoadBgm("battle04", "bgm_battle04", 212726, 6131412);
        Sound.LoadBgm("battle05", "bgm_battle05", 2004631, 6983720);
        Sound.LoadBgm("field", "bgm_field01", 705600, 4939200);
        Sound.LoadBgm("field2", "bgm_field02", 394025, 5859394);
        Sound.LoadBgm("bgm_hutuu", "bgm_field02", 394025, 5859394);

        Sound.LoadBgm("bgm_kioku", "bgm_ev_kioku", 0, 99999999);
        Sound.LoadBgm("bgm_kowai", "bgm_ev_kowai", 369576, 4804776);
        Sound.LoadBgm("bgm_hime", "bgm_ev_hutuu", 2165180, 6563722);
        Sound.LoadBgm("bgm_end", "bgm_ENDING", 0, 0);

        map = GameObject.Find("MapBase");
        Backobj = GameObject.Find("back");
        canvas = UnityEngine.GameObject .Find("Canvas");
        ui = canvas.GetComponent<UIController>();
        effectroot = GameObject.Find("Effect").GetComponent<EffectRoot>();

        sprites = Resources.LoadAll<Sprite>("Blocks");
        eff_sprites = Resources.LoadAll<Sprite>("btleffect");
        map_sprites = Resources.LoadAll<Sprite>("worldmap");
        MapPrefab = (GameObject)Resources.Load("Prefabs/Map00");
        MapPrefab2 = (GameObject)Resources.Load("Prefabs/Map01");
        item_sprites = Resources.LoadAll<Sprite>("item");
        item_equip = Resources.LoadAll<Sprite>("item_equip");
        
        is_state = STATE.FIELD;

        // camPosX and camPosY are the camera's world position divided by CHIP_SIZE and truncated
        // to ints, which gives tile units.
        Vector3 cam = Camera.main.transform.position;
        camPosX = (int)(cam.x / CHIP_SIZE);
        camPosY = (int)(cam.y / CHIP_SIZE);

        // Each table is read as lines split on '\n' and fields split on ','. Lines whose first
        // field starts with ';' or '/', or is empty or one whitespace character, are skipped; the
        // event table also skips a leading '"'.
        TextAsset csvFile = Resources.Load("event_table", typeof(TextAsset)) as TextAsset;
        string[] bufA = csvFile.text.Split('\n');
        // Sized to the raw line count and filled from index 0 with j, so the valid rows are packed
        // at the front and the trailing entries stay default.
        csv_ev = new CSV_EV[bufA.Length];
        int j=0;

        for (var i = 0; i < bufA.Length; i++)
        {
            string[] buf2 = bufA[i].Split(',');
            if (
                (buf2[0].StartsWith(";")) ||
                (buf2[0].StartsWith("\"")) ||
                (buf2[0].StartsWith("/")) ||
                (buf2[0] == string.Empty) ||
                (buf2[0] == "\n") ||
                (buf2[0] == "\r") ||
                (buf2[0] == "\t") ||
                (buf2[0] == " ")) continue;

            // TYPE keeps only the first character of field 0; fields 1 to 8 follow in fixed order.
            csv_ev[j].TYPE = buf2[0][0];
            csv_ev[j].X_CHIP = int.Parse(buf2[1]);
            csv_ev[j].Y_PER = byte.Parse(buf2[2]);
            csv_ev[j].SET_FLAG = byte.Parse(buf2[3]);
            csv_ev[j].GET_FLAG = byte.Parse(buf2[4]);
            csv_ev[j].SUB = sbyte.Parse(buf2[5]);
            csv_ev[j].ZOOM = sbyte.Parse(buf2[6]);
            csv_ev[j].NO = byte.Parse(buf2[7]);
            csv_ev[j].mess = buf2[8];

            // Every field after index 8 is parsed as an int into OBJ. A row with exactly 9 fields
            // leaves OBJ unset.
            if (buf2.Length >= 9)
            {
                int a = buf2.Length - 9;
                if (a > 0)
                {
                    csv_ev[j].OBJ = new int[a];
                    for (var b = 0; b < a; b++)
                    {
                        csv_ev[j].OBJ[b] = int.Parse(buf2[9 + b]);
                    }
                }
            }
            j++;
        }

        // Item rows are stored at the index given by their own id in field 0, not in file order.
        // An id of 512 or more would fall outside the array.
        csv_item = new CSV_ITEM[512];
        csvFile = Resources.Load("item_table", typeof(TextAsset)) as TextAsset;
        bufA = csvFile.text.Split('\n');
        j = 0;

        for (var i = 0; i < bufA.Length; i++)
        {
            string[] buf2 = bufA[i].Split(',');
            if (
                (buf2[0].StartsWith(";")) ||
                (buf2[0].StartsWith("/")) ||
                (buf2[0] == string.Empty) ||
                (buf2[0] == "\n") ||
                (buf2[0] == "\r") ||
                (buf2[0] == "\t") ||
                (buf2[0] == " ")) continue;

            // The id is parsed once as the array index and stored again as ICON.
            short a = short.Parse(buf2[0]);

            csv_item[a].ICON = short.Parse(buf2[0]);
            csv_item[a].RANK = byte.Parse(buf2[1]);
            csv_item[a].LV = byte.Parse(buf2[2]);
            csv_item[a].TYPE = byte.Parse(buf2[3]);
            csv_item[a].STR = byte.Parse(buf2[4]);
            csv_item[a].DEF = byte.Parse(buf2[5]);
            csv_item[a].SPD = byte.Parse(buf2[6]);
            csv_item[a].ETC = byte.Parse(buf2[7]);
            csv_item[a].SUB_TYPE = byte.Parse(buf2[8]);
            csv_item[a].SUB_NUM = byte.Parse(buf2[9]);
            csv_item[a].GOLD = uint.Parse(buf2[10]);
            csv_item[a].NAME = buf2[11];

            j++;
        }

        // Enemy rows are keyed by field 1 parsed as a byte, so the index is always 0..255 and fits
        // the 256-entry array; field 0 is the name.
        en = new CSV_EN[256];

        csvFile = Resources.Load("enemy_table", typeof(TextAsset)) as TextAsset;
        bufA = csvFile.text.Split('\n');
        j = 0;

        for (var i = 0; i < bufA.Length; i++)
        {
            string[] buf2 = bufA[i].Split(',');
            if (
                (buf2[0].StartsWith(";")) ||
                (buf2[0].StartsWith("/")) ||
                (buf2[0] == string.Empty) ||
                (buf2[0] == "\n") ||
                (buf2[0] == "\r") ||
                (buf2[0] == "\t") ||
                (buf2[0] == " ")) continue;

            int a = byte.Parse(buf2[1]);
            en[a].NAME = buf2[0];
            en[a].ID = (byte)a;
            en[a].BMP = byte.Parse(buf2[2]);
            en[a].ANIME = byte.Parse(buf2[3]);
            en[a].sub1 = byte.Parse(buf2[4]);
            en[a].LV = byte.Parse(buf2[5]);
            en[a].STR = byte.Parse(buf2[6]);
            en[a].DEF = byte.Parse(buf2[7]);
            en[a].SIZE = byte.Parse(buf2[8]);

            if (buf2.Length >= 9)
            {
                // After the 9 fixed fields, each move takes 12 consecutive fields, and a trailing
                // partial group is dropped by the integer division. For example, a row of 33
                // fields gives (33 - 9) / 12 = 2 moves, read from fields 9..20 and 21..32.
                int ka = (buf2.Length - 9) / 12;
                if (ka > 0)
                {
                    en[a].MV = new iEnemyMove[ka];
                    for (var ks = 0; ks < ka; ks++)
                    {
                        en[a].MV[ks].type = byte.Parse(buf2[9 + ks * 12]);
                        en[a].MV[ks].speed = byte.Parse(buf2[10 + ks * 12]);
                        en[a].MV[ks].maxtime = byte.Parse(buf2[11 + ks * 12]);
                        en[a].MV[ks].waittime = byte.Parse(buf2[12 + ks * 12]);
                        en[a].MV[ks].conditions = byte.Parse(buf2[13 + ks * 12]);
                        en[a].MV[ks].e_type = byte.Parse(buf2[14 + ks * 12]);
                        en[a].MV[ks].e_num = byte.Parse(buf2[15 + ks * 12]);
                        en[a].MV[ks].e_rot = byte.Parse(buf2[16 + ks * 12]);
                        en[a].MV[ks].e_int = byte.Parse(buf2[17 + ks * 12]);
                        en[a].MV[ks].e_timing = byte.Parse(buf2[18 + ks * 12]);
                        en[a].MV[ks].sub2 = byte.Parse(buf2[19 + ks * 12]);
                        en[a].MV[ks].sub3 = byte.Parse(buf2[20 + ks * 12]);
                    }
                }
            }
            j++;

        }


        // The UI refresh and map data creation run only after sd and the item table exist.
        ui.SetEquip();
        ui.SetCoin();
        ui.SetGem();
        ui.SetSpBar();
        ui.SetHpBar(0);
        mapdata.CreateMapData();

        // Flag 8393 chooses the default camera distance; ReStart sets it, so a new game starts at
        // DEF_CAM_MAX + 20.
        if (GetFlag(8393) == 0)
        {
            DEF_CAM_Z = DEF_CAM_MAX;
        }
        else
        {
            DEF_CAM_Z = DEF_CAM_MAX + 20f;
        }

        // Flag 8392 chooses between Sound.VolumeUp and Sound.VolumeDown at startup.
        if (GetFlag(8392) == 0)
        {
            Sound.VolumeUp();
        }
        else
        {
            Sound.VolumeDown();
        }

		// Chooses one opening event. The flag for a branch is set before DirectEvent runs, so that
		// branch is not taken again while the flag stays set in the save.
		if(GetFlag(8346) == 1 && GetFlag(8347) == 0){
			SetFlag(8347);
			eventroot.DirectEvent(4);
        }else if (GetFlag(8402) == 0){
            SetFlag(8402);
            eventroot.is_story = 2;
            eventroot.DirectEvent(6);
        }else{
			eventroot.DirectEvent(5);
		}

		// The bonus is enabled once at least 30 moves are recorded and more than 300 seconds have
		// passed since neko_time; the tick difference is divided by TicksPerSecond to get seconds.
		if(sd.move_num >= 30 && is_bonus == 0){
			if((System.DateTime.Now.Ticks - sd.neko_time)/System.TimeSpan.TicksPerSecond > 300){
				is_bonus = 1;
			}
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Meimetu, Meimetu_slow and Meimetu_fast are cosines of the running time at 3, 1 and 10
        // radians per second, each ranging from -1 to 1.
        MainTime += Time.deltaTime;
        Meimetu = Mathf.Cos(MainTime * 3);
        Meimetu_slow = Mathf.Cos(MainTime * 1);
        Meimetu_fast = Mathf.Cos(MainTime * 10);
        // A per-frame factor that shrinks as the frame time grows: at deltaTime 0.016 it is 1 -
        // 0.08 = 0.92. It is clamped to 0 once deltaTime reaches 0.2 or more.
        parSa = 1.0f - (5.0f * Time.deltaTime);
        if (parSa < 0f) parSa = 0.0f;

        if (hit_se_interval > 0.0f)
        {
            hit_se_interval -= Time.deltaTime;
        }
        if (money_se_interval > 0.0f)
        {
            money_se_interval -= Time.deltaTime;
        }

        // When the attack window runs out, any blocks counted in AttackNum are reported once in
        // the under-message and the count is reset.
        if (AttackTime > 0)
        {
            AttackTime -= Time.deltaTime;
            if (AttackTime <= 0 && AttackNum > 0)
            {
                ui.SetUnderMessage(AttackNum + "ブロック　破壊した！");
                AttackNum = 0;
            }
        }

        Sound._Update();

        // Creates up to 4 pool entries per frame. With BLOCK_BANK 640, the block pool is full
        // after 160 frames and the Eff pool (192) after 48.
        if (blockLoad < BLOCK_BANK)
        {
            for (int i = 0; i < 4; i++)
            {
                if (blockLoad >= BLOCK_BANK) break;
                GameObject obj = (GameObject)Instantiate(BlockPrefab);
                block[blockLoad] = obj.GetComponent<BlockController>();

                // Eff shares the blockLoad index, so each frame adds an effect along with a block
                // until EFFECT_BANK is reached.
                if (blockLoad < EFFECT_BANK)
                {
                    obj = (GameObject)Instantiate(EffPrefab);
                    Eff[blockLoad] = obj.GetComponent<EffectController>();
                    Eff[blockLoad].Reset();
                }

                // Sound effects load at set pool counts to spread the loading over frames.
                // blockLoad passes through every integer one at a time, so each of these values is
                // reached exactly once.
                if (blockLoad == 10) Sound.LoadSe("yes", "cursor4");
                if (blockLoad == 20) Sound.LoadSe("menu", "decision19");
                if (blockLoad == 40) Sound.LoadSe("bye", "clearing1");
                if (blockLoad == 50) Sound.LoadSe("money", "decision9");
				if (blockLoad == 60) Sound.LoadSe("damage", "punch-high2");
				if (blockLoad == 70) Sound.LoadSe("attack", "highspeed-movement1");
				if (blockLoad == 80) Sound.LoadSe("clier", "sword-clash3");
				if (blockLoad == 90) Sound.LoadSe("powup", "magic-status-cure2");
				if (blockLoad == 100) Sound.LoadSe("item_get", "decision4");
				if (blockLoad == 110) Sound.LoadSe("hit_normal", "decision16");
				if (blockLoad == 120) Sound.LoadSe("hit_crithical", "ko1");
				if (blockLoad == 130) Sound.LoadSe("bound", "billiard-ball1");
				if (blockLoad == 140) Sound.LoadSe("heal", "decision25");

                // Map loading is also spread out, with one call per new pool index.
                mapdata.mapload(blockLoad);
                blockLoad++;
            }
        }
    }

    /// <summary>
    /// Adds num to HP. At 0 or below, HP is held at 0 and event 1 starts; above maxhp it is cut
    /// back to maxhp. SetHpBar receives the change num, not the new value.
    /// </summary>
    public static void AddHp(int num)
    {
        sd.hp += num;
        if (sd.hp <= 0)
        {
            sd.hp = 0;
            eventroot.DirectEvent(1);
        }
        if (sd.hp > sd.maxhp) sd.hp = sd.maxhp;
        ui.SetHpBar(num);
    }

    /// <summary>
    /// Adds num to MP, keeps it between 0 and maxmp, then refreshes the gem display.
    /// </summary>
    public static void AddMp(int num)
    {
        sd.mp += num;
        if (sd.mp <= 0) sd.mp = 0;
        if (sd.mp > sd.maxmp) sd.mp = sd.maxmp;
        ui.SetGem();
    }

    /// <summary>
    /// Does nothing while PowUpType is 4. Otherwise the skill gauge stays within 0..10000, and
    /// reaching the cap during BATTLE or BATTLE_START opens the town UI.
    /// </summary>
    public static void AddSp(int num)
    {
        if (Data.playercontroller.PowUpType == 4) return;
        sd.sp_skill += num;
        if (sd.sp_skill <= 0) sd.sp_skill = 0;
        if (sd.sp_skill >= 10000)
        {
            sd.sp_skill = 10000;
            if (Data.is_state == STATE.BATTLE || Data.is_state == STATE.BATTLE_START) Data.ui.TownOpen();
        }
        ui.SetSpBar();
    }

    /// <summary>
    /// The current tile position is copied into sd before writing, so a reload restores PosX and
    /// PosY.
    /// </summary>
    public static void save()
    {
        sd.mapx = PosX;
        sd.mapy = PosY;
		FileController.Save("gamedata", Data.sd);

        PlayerPrefs.Save();
    }
	/// <summary>
	/// Returns whatever FileController.Load gives for "gamedata", with null when nothing is loaded.
	/// </summary>
	public static Data.SaveData load()
	{
		Data.SaveData sd = FileController.Load<Data.SaveData> ("gamedata");
		if (sd != null)
			return sd;

        return null;
    }

    /// <summary>
    /// Type 0 builds a new save with starting stats, gear and gold. Any other type keeps the
    /// existing sd, including stats, items, equipment, gold and TownTalk. It clears the map flags
    /// and shops, resets some counters and moves the player back to the start tile.
    /// </summary>
    public static void ReStart(int type)
    {
        if (type == 0)
        {
			sd = new Data.SaveData();
			sd.map_flag = new byte[FLAG_MAX / 8];
			sd.savedate_ver = 1;
            sd.item = new byte[512];
            sd.equip = new byte[4];
            sd.TownShop = new byte[64, 6];
            sd.TownTalk = new byte[64, 6];
            sd.etc = new byte[16 * 2];
            sd.etc_int = new int[16];
            // Each starting equipment id is also given a count of 2 in item, and every id is a
            // multiple of 21, so SkillLv returns 1 for each.
            sd.equip[0] = 21;
            sd.equip[1] = 105;
            sd.equip[2] = 147;
            sd.item[21] = 2;
            sd.item[105] = 2;
            sd.item[147] = 2;
            sd.maxhp = sd.hp = 50;
            sd.maxmp = sd.mp = 50;
            sd.str = 0;
            sd.def = 0;
            sd.spd = 10;
            sd.sp_skill = 0;
            sd.move_num = 0;
            sd.break_num = 0;
            sd.lvup_num = 0;
            sd.dungeon_num = 0;
            sd.event_num = 0;
            sd.crystal_num = 0;
            sd.gold = 200;
            sd.quest_touha = 0;
            sd.quest_batlle = 0;
            sd.quest_lvup = 0;
            sd.quest_dungeon = 0;
            sd.quest_crystal = 0;
            sd.player_rot = 0.0f;
            sd.time = sd.inn_time = sd.neko_time = sd.sub_time = System.DateTime.Now.Ticks;
            sd.randam_seed = 10;

            sd.mapx = 46;
            sd.mapy = 2;

            sd.mapx_cp = -1;
            sd.mapy_cp = -1;

            // Marks the start tile in both flag ranges: 46 + 2 * 64 = 174, and 174 + 4096 = 4270.
            SetFlag(sd.mapx + sd.mapy * MAP_X);
            SetFlag(sd.mapx + sd.mapy * MAP_X + MAP_SIZE);

            SetFlag(238);
            SetFlag(4334);

            SetFlag(239);
            SetFlag(4335);

            SetFlag(303);
            SetFlag(4399);

            SetFlag(8393);
        }
        else
        {
            // Replacing map_flag clears every flag, including the ones Awake checks at startup,
            // before the fixed set is applied again.
            sd.map_flag = new byte[FLAG_MAX / 8];
            sd.TownShop = new byte[64, 6];
            // etc[0] counts these restarts and stops at 99.
            if (sd.etc[0] < 99) sd.etc[0] += 1;

            sd.event_num = 0;
            sd.dungeon_num = 0;
            sd.quest_dungeon = 0;
            sd.player_rot = 0.0f;
            sd.time = sd.inn_time = sd.neko_time = sd.sub_time = System.DateTime.Now.Ticks;
            sd.randam_seed = 10;
            sd.mapx = 46;
            sd.mapy = 2;

            sd.mapx_cp = -1;
            sd.mapy_cp = -1;

            SetFlag(sd.mapx + sd.mapy * MAP_X);
            SetFlag(sd.mapx + sd.mapy * MAP_X + MAP_SIZE);

            SetFlag(238);
            SetFlag(4334);

            SetFlag(239);
            SetFlag(4335);

            SetFlag(303);
            SetFlag(4399);

			SetFlag(8393);
        }
    }


    //ブロックコントローラを空いてる奴を探して返す
    public static BlockController GetBlockController()
    {
        // Returns the lowest-index block that exists and is inactive. It returns null when every
        // created block is active or while the pool is still empty.
        for (int i = 0; i < Data.BLOCK_BANK; i++)
        {
            if (block[i] != null)
            {
                if (block[i].gameObject.activeSelf == false) return block[i];
            }
        }
        Debug.Log("GetBlockController:");
        return null;
    }


    /// <summary>
    /// Builds the pickup message. TYPE below 10, 30 or 100 picks the bracket prefix, and at 100 or
    /// above there is no prefix. Types below 30 add nonzero STR, DEF and SPD values. Other types
    /// replace the marker "nn" inside the name with the pickup text.
    /// </summary>
    public static string ItemGetMess(int itemno)
    {
        string s = string.Empty;

        if (csv_item[itemno].TYPE < 10) s = "【武器：";
        else if (csv_item[itemno].TYPE < 30) s = "【防具：";
        else if (csv_item[itemno].TYPE < 100) s = "【素材：";
        s += csv_item[itemno].NAME;
        if (csv_item[itemno].TYPE < 30)
        {
            s += "】 を入手した\n（";
            if (csv_item[itemno].STR != 0) s += "STR:" + csv_item[itemno].STR + "  ";
            if (csv_item[itemno].DEF != 0) s += "DEF:" + csv_item[itemno].DEF + "  ";
            if (csv_item[itemno].SPD != 0) s += "SPD:" + csv_item[itemno].SPD;
        }
        else
        {
            s = s.Replace("nn", "】 を入手した\n（");
        }

        s += ")";
        return s;
    }
    /// <summary>
    /// Resets every active pooled effect, which returns it to the free pool.
    /// </summary>
    public static void DelAllEffect()
    {
        for (int i = 0; i < Data.EFFECT_BANK; i++)
        {
            if (Data.Eff[i] != null)
            {
                if (Data.Eff[i].gameObject.activeSelf == true)
                    Data.Eff[i].Reset();
            }
        }
    }

    /// <summary>
    /// Enemy attack coroutine. The pos and rotf arguments are replaced by the enemy's position and
    /// the angle of the vector from the player to the enemy. The enemy is tinted by MVNO, plays an
    /// aura and waits 0.75 s, or 1 s when big. It then fires num dots spread over Rot degrees,
    /// Interval seconds apart.
    /// </summary>
    public static IEnumerator EffectSet(EFF_MOVE move, int userID, Vector3 pos, float rotf, float sclf, int num, float Rot, float Interval, float delay)
    {
        // Spreads num shots evenly over Rot, centred on rotf. For example, Rot 90 and num 3 give
        // Rr 30 and a start of rotf - 30, so the shots go at -30, 0 and +30.
        float Rr = Rot / num;
        pos = Data.Enemy[userID].transform.position;
        pos.z = 0f;
        Vector3 from_player_vec = pos - playercontroller.pos;
        rotf = Mathf.Atan2(from_player_vec.y, from_player_vec.x) * Mathf.Rad2Deg;
        rotf = rotf - (Rot - Rr) * 0.5f;

        if (delay > 0.0f) yield return new WaitForSeconds(delay);


        if (Data.Enemy[userID].MVNO == 0)
            Data.Enemy[userID].mySpriteRenderer.material.color = new Color(100f, 50f, 50f, 1f);
        if (Data.Enemy[userID].MVNO == 1)
            Data.Enemy[userID].mySpriteRenderer.material.color = new Color(100f, 100f, 0f, 1f);
        if (Data.Enemy[userID].MVNO == 2)
            Data.Enemy[userID].mySpriteRenderer.material.color = new Color(100f, 0f, 100f, 1f);

        PlayEffectDot(EFF_MOVE.ENEMY_AURA, userID, pos, rotf, sclf);
        if (Data.Enemy[userID].isbig == 0)
        {
            yield return new WaitForSeconds(0.75f);
        }
        else
        {
            yield return new WaitForSeconds(1f);
        }
        // State 3 cancels the attack after the wind-up and before each shot.
        if (Data.Enemy[userID].state == 3) yield break;

        Data.Enemy[userID].mySpriteRenderer.material.color = new Color(100f, 0f, 0f, 1f);

        // The position is read again after the waits, so the shots start from where the enemy is
        // now.
        pos = Data.Enemy[userID].transform.position;
        pos.z = 0f;

        Sound.PlaySe("enemy_attack", -1);

        for (int i = 0; i < num; i++)
        {
            if (Data.Enemy[userID].state == 3) yield break;

            PlayEffectDot(move, userID, pos, rotf + (Rr * i), sclf);
            yield return new WaitForSeconds(Interval);
        }
    }

    /// <summary>
    /// Same centred spread as EffectSet, but from the given pos and rotf with no delay, tint or
    /// cancel check.
    /// </summary>
    public static IEnumerator EffectSetPlayer(EFF_MOVE move, int userID, Vector3 pos, float rotf, float sclf, int num, float Rot, float Interval)
    {
        float Rr = Rot / num;
        pos.z = 0f;
        rotf = rotf - (Rot - Rr) * 0.5f;

            for (int i = 0; i < num; i++)
            {
                PlayEffectDot(move, userID, pos, rotf + (Rr * i), sclf);
                yield return new WaitForSeconds(Interval);
            }
    }

    /// <summary>
    /// Fires num randomized effects in the centred spread; each shot's position, angle and scale
    /// are jittered in PlayEffectRnd.
    /// </summary>
    public static IEnumerator EffectSetRnd(EFF_MOVE move, int userID, Vector3 pos, float rotf, float sclf, Vector3 posR, float rotfR, float sclfR = 0f, int num = 1, float Rot = 0f, float Interval = 0f)
    {
        float Rr = Rot / num;
        rotf = rotf - (Rot - Rr) * 0.5f;

        for (int i = 0; i < num; i++)
        {
            PlayEffectRnd(move, userID, pos, rotf + (Rr * i), sclf, posR, rotfR, sclfR);
            yield return new WaitForSeconds(Interval);
        }
    }

    /// <summary>
    /// Calls SetChild with the parent on the first free effect, and logs when the pool is full.
    /// </summary>
    public static void PlayEffectCld(EffectController oya)
    {
        for (int i = 0; i < Data.EFFECT_BANK; i++)
        {
            if (Data.Eff[i] != null)
            {
                if (Data.Eff[i].gameObject.activeSelf == false)
                {
                    Data.Eff[i].SetChild(oya);
                    return;
                }
            }
        }
        Debug.Log("PlayEffect:over");
    }

    /// <summary>
    /// Takes the first inactive effect and starts it with a Z rotation and uniform scale. When none
    /// is free, it logs and drops the request.
    /// </summary>
    public static void PlayEffectDot(EFF_MOVE move, int userID, Vector3 pos, float rotf = 0f, float sclf = 1f)
    {
        Vector3 rot = new Vector3(0, 0, rotf);
        Vector3 scl = new Vector3(sclf, sclf, sclf);

        for (int i = 0; i < Data.EFFECT_BANK; i++)
        {
            if (Data.Eff[i] != null)
            {
                if (Data.Eff[i].gameObject.activeSelf == false)
                {
                    Data.Eff[i].SetEffect(move, userID, pos, rot, scl);
                    return;
                }
            }
        }
        Debug.Log("PlayEffect:over");
    }

    /// <summary>
    /// Restarts the lowest-index active effect that has the same move type. It falls back to a free
    /// slot only when no effect of that type is running.
    /// </summary>
    public static void PlayEffectOverLoad(EFF_MOVE move, int userID, Vector3 pos, float rotf, float sclf)
    {
        Vector3 rot = new Vector3(0, 0, rotf);
        Vector3 scl = new Vector3(sclf, sclf, sclf);

        for (int i = 0; i < Data.EFFECT_BANK; i++)
        {
            if (Data.Eff[i] != null)
            {
                if (Data.Eff[i].gameObject.activeSelf == true)
                {
                    if (Data.Eff[i].movetype == move)
                    {
                        Data.Eff[i].Reset();
                        Data.Eff[i].SetEffect(move, userID, pos, rot, scl);
                        return;
                    }
                }
            }
        }

        for (int i = 0; i < Data.EFFECT_BANK; i++)
        {
            if (Data.Eff[i] != null)
            {
                if (Data.Eff[i].gameObject.activeSelf == false)
                {
                    Data.Eff[i].SetEffect(move, userID, pos, rot, scl);
                    return;
                }
            }
        }
        Debug.Log("PlayEffect:over");
    }

    public static void PlayEffectRnd(EFF_MOVE move, int userID, Vector3 pos, float rotf = 0f, float sclf = 1f, Vector3 posR = default(Vector3), float rotfR = 0f, float sclfR = 0f)
    {
        // Each axis is offset by a random value within ±posR, the angle by ±rotfR, and the scale
        // grows by 0 up to sclfR.
        pos += new Vector3(Random.Range(-posR.x, posR.x), Random.Range(-posR.y, posR.y), Random.Range(-posR.z, posR.z)); ;
        rotf = rotf + Random.Range(-rotfR, rotfR);
        sclf = sclf + Random.Range(0, sclfR);
        Vector3 rot = new Vector3(0, 0, rotf);
        Vector3 scl = new Vector3(sclf, sclf, sclf);

        for (int i = 0; i < Data.EFFECT_BANK; i++)
        {
            if (Data.Eff[i] != null)
            {
                if (Data.Eff[i].gameObject.activeSelf == false)
                {
                    Data.Eff[i].SetEffect(move, userID, pos, rot, scl);

                    return;
                }
            }
        }
        Debug.Log("PlayEffect:over");
    }

    /// <summary>
    /// Like PlayEffectDot, but also passes one or two transforms to the chosen effect after it is
    /// set.
    /// </summary>
    public static void PlayEffectAtt(EFF_MOVE move, int userID, Vector3 pos, float rotf, float sclf, Transform tr1, Transform tr2 = null)
    {
        Vector3 rot = new Vector3(0, 0, rotf);
        Vector3 scl = new Vector3(sclf, sclf, sclf);

        for (int i = 0; i < Data.EFFECT_BANK; i++)
        {
            if (Data.Eff[i] != null)
            {
                if (Data.Eff[i].gameObject.activeSelf == false)
                {
                    Data.Eff[i].SetEffect(move, userID, pos, rot, scl);
                    Data.Eff[i].SetTransform(tr1, tr2);
                    return;
                }
            }
        }
        Debug.Log("PlayEffect:over");
    }

    /// <summary>
    /// Rotation is random over 0..360 degrees and the tint comes from color. When the pool is full,
    /// nothing is logged.
    /// </summary>
    public static void PlayEffectBlockBlack(Vector3 pos, float rotf, float sclf, Color color)
    {
        Vector3 rot = new Vector3(0, 0, Random.Range(0f, 360f));
        Vector3 scl = new Vector3(sclf, sclf, sclf);

        for (int i = 0; i < Data.EFFECT_BANK; i++)
        {
            if (Data.Eff[i] != null)
            {
                if (Data.Eff[i].gameObject.activeSelf == false)
                {
                    Data.Eff[i].SetEffect_color(pos, rot, scl, color);
                    return;
                }
            }
        }

    }

    /// <summary>
    /// Maps skill numbers to display names; any unlisted number gets the placeholder.
    /// </summary>
    public static string SkillName(int no)
    {
        string s = "－－－";
        switch (no)
        {
            case 10: s = "自動攻撃"; break;
            case 11: s = "薙ぎ払い"; break;
            case 12: s = "剣投げ"; break;
            case 15: s = "回転斬り"; break;
            case 16: s = "全体攻撃"; break;
            case 17: s = "多段突き"; break;
            case 18: s = "HP回復"; break;
            case 30: s = "防御UP"; break;
            case 31: s = "威力UP"; break;
            case 32: s = "速度UP"; break;
            case 40: s = "ファイア"; break;
            case 41: s = "ショット"; break;
            case 42: s = "レーザー"; break;
            case 43: s = "ブレス"; break;
            case 44: s = "アイス"; break;

        }
        return s;
    }

    /// <summary>
    /// The level comes from the id modulo 21, divided by 5 for TYPE 3 and by 4 otherwise, plus 1.
    /// For example, id 40 gives 19, so level 4 for TYPE 3 and 5 otherwise. ETC 10 forces level 1.
    /// </summary>
    public static int SkillLv(int no)
    {
        int n = (no % 21);

        if (csv_item[no].TYPE == 3)
        {
            n = n / 5;
        }
        else
        {
            n = n / 4;
        }

        if (csv_item[no].ETC == 10) n = 0;

        return (n + 1);
    }

    /// <summary>
    /// The base cost is 6 unless listed. It is scaled by 0.5 + 0.5 * level of equip[0], and level
    /// is at least 1, so the multiplier is at least 1. For example, base 30 at level 3 gives 30 *
    /// 2.0 = 60, truncated to an int.
    /// </summary>
    public static int SkillCost(int no)
    {
        int n = 6;
        switch (no)
        {
            case 0: n = 0; break;
            case 10: n = 4; break;
            case 11: break;
            case 12: break;
            case 15: break;
            case 16: n = 30; break;
            case 17: break;
            case 18: n = 40; break;
            case 30: n = 25; break;
            case 31: n = 15; break;
            case 32: n = 15; break;
            case 40: n = 5; break;
            case 41: n = 7; break;
            case 42: n = 5; break;
            case 43: n = 25; break;
            case 44: n = 5; break;
        }
        n = (int)(n * (0.5f + (Data.SkillLv(sd.equip[0]) * 0.5f)));
        return n;
    }

    /// <summary>
    /// Adds one of an item. TYPE 41 stops at 2. TYPE 30 stops at 99 and raises stats for the listed
    /// ids, then refreshes the bars. Any other type stops at 99.
    /// </summary>
    public static void GetItem(int itemID)
    {
        if (csv_item[itemID].TYPE == 41)
        {
            if (Data.sd.item[itemID] < 2) Data.sd.item[itemID] += 1;
        }
        else if (csv_item[itemID].TYPE == 30)
        {
            if (Data.sd.item[itemID] < 99)
            {
                Data.sd.item[itemID]++;
                if (itemID == i_STR1) Data.sd.str += 3;
                if (itemID == i_DEF1) Data.sd.def += 3;
                if (itemID == i_STR2) Data.sd.str += 1;
                if (itemID == i_DEF2) Data.sd.def += 1;
                if (itemID == i_HP1) Data.sd.maxhp += 3;
                if (itemID == i_MP1) Data.sd.maxmp += 3;
                if (itemID == i_HP2) Data.sd.maxhp += 1;
                if (itemID == i_MP2) Data.sd.maxmp += 1;
                ui.SetGem();
                ui.SetSpBar();
                ui.SetHpBar(0);
            }
        }
        else
        {
            if (Data.sd.item[itemID] < 99)
            {
                // The magnet uses the count before this pickup: 0 owned gives 0.7 and 2 owned
                // gives 0.7 * 2 = 1.4.
                if (itemID == i_UP_COIN) Data.playercontroller.magnet = 0.7f * (1 + (Data.sd.item[i_UP_COIN] * 0.5f));
                Data.sd.item[itemID] += 1;
            }
        }
    }

    /// <summary>
    /// Only a stronger request replaces the shake, and it is stored at 60 percent. A call with 10
    /// sets 6; a later call with 8 is still larger than 6, so it sets 4.8.
    /// </summary>
    public static void QuakeCamera(float pow)
    {
        if (fCameraQuake < pow)
        {
            fCameraQuake = pow * 0.6f;
            fCameraQuakeTime = 0.5f;
            fCameraQuakeVec = new Vector3(0, 1, 0);
        }
    }

    /// <summary>
    /// Distance from point to the segment line1-line2. When both ends are the same point, it is the
    /// distance to that point.
    /// </summary>
    public static float LineDistance(Vector2 line1, Vector2 line2, Vector2 point)
    {
        float a = line2.x - line1.x;
        float b = line2.y - line1.y;
        float r = a * a + b * b;

        if (r == 0.0) return Mathf.Sqrt((line1.x - point.x) * (line1.x - point.x) + (line1.y - point.y) * (line1.y - point.y));

        float t = a * (line1.x - point.x) + b * (line1.y - point.y);
        // u is the projection of point onto the segment as a fraction of its length. For example,
        // a segment (0,0)-(10,0) and point (5,3) give t = -50 and u = 0.5, so the distance is 3.
        float u = -(t / r);


        // Clamping u keeps the nearest point on the segment. For the point (-4,3), u = -0.4
        // becomes 0, so the nearest point is (0,0) and the distance is 5.
        if (u < 0) u = 0;
        if (u > 1) u = 1;

        float x = u * a + line1.x;
        float y = u * b + line1.y;

        return Mathf.Sqrt((x - point.x) * (x - point.x) + (y - point.y) * (y - point.y));
    }

}
