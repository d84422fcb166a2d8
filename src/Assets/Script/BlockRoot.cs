/*
 * Builds and runs one enemy out of a sprite texture. StartID must run first: it works out stats
 * from Data.en and save data, loads the sprite, creates the shadow, and places a BlockController
 * for each solid pixel in the block grid under this transform. Update fades the enemy in, keeps
 * the shadow in line, and while in battle calls Move. Move picks movement patterns from
 * Data.en[ID].MV, moves and bounces the body, and sets isCalc for the tiles' contact tests. When
 * the tiles, which lower block_num as they break, reach zero, Update runs the death sequence once.
 * The other methods walk the grid to break, hide, show, tint or mark tiles.
 */
using UnityEngine;
using System.Collections;
using System;

public class BlockRoot : MonoBehaviour {
	[System.NonSerialized]
	public BlockController[,] block;
	[System.NonSerialized]
	public int block_num;
	[System.NonSerialized]
	public int block_max_num;

	[System.NonSerialized]
	public int wake_num;

	public int EnemyCount;
	public int ID;
	[System.NonSerialized]
	public int tex_w = 0;
	[System.NonSerialized]
	public int tex_h = 0;
	
	/// <summary>
	/// Index into Data.en[ID].MV of the current movement pattern.
	/// </summary>
	public int MVNO;
	public int step_count;
	/// <summary>
	/// One counter per pattern for the conditions 10–19 rule in Move.
	/// </summary>
	public int[] step_use;

	/// <summary>
	/// 0 fading in, 1 active, 3 dying. A value of 2 before StartID skips the fade; StartID reads it
	/// and then sets it to 0.
	/// </summary>
	public int state;
	[SerializeField]
	[Header("攻撃挙動")]
	public EnemyMove enemy_move = EnemyMove.CHASE01;
	public float movespeed = 1f;
	public float interval = 3f;
	public float interval_rand = 1f;
	public float accel = 1f;
	/// <summary>
	/// Number of tile contacts an attack may make before the player bounces off.
	/// </summary>
	public int BleakNumMax = 10;
	public int DamageNum = 10;

	[System.NonSerialized]
	public int Hinshi;
	public int CoinNum = 10;
	
	/// <summary>
	/// 0 none, 1 a tile was hit (set by HitBlock), 2 overlapping another enemy (set by Move);
	/// cleared at the end of Move.
	/// </summary>
	public int isHit = 0;
	/// <summary>
	/// Half the grid's extent in world units, made positive at the end of StartID.
	/// </summary>
	public Vector3 size;
	/// <summary>
	/// After StartID it is 1 for IDs 140 and up and 0 otherwise. It is the extra step between
	/// sampled pixels and also changes tile scale.
	/// </summary>
	public byte isbig = 0;
	public bool isCalc = false;

	Vector3 original_scale = Vector3.zero;

	public float shadow_len = 2;
	[System.NonSerialized]
	public SpriteRenderer mySpriteRenderer;
	[System.NonSerialized]
	public GameObject myShadow;

	public void StartID(int id,int nEnemyCount){
		EnemyCount = nEnemyCount;
		ID = id;

		mySpriteRenderer = GetComponent<SpriteRenderer>();
		// The level grows by 2 for is_Boss 2 (which also mirrors the sprite), by 22 for a non-zero
		// world_lv, and by 4 per etc[0].
		int lv = Data.en[ID].LV;
		if(Data.eventroot.is_Boss == 2){
			lv += 2;
			LeftOn = 1;
		}
		if(Data.eventroot.world_lv != 0){
			lv += 22;
		}
		if(Data.sd.etc[0] != 0){
			lv += Data.sd.etc[0] * 4;
		}

		int soul = 0;
		// For IDs under 140 the rolls happen in order, so a later, rarer roll wins. soul is an
		// index into Data.sd.item, and its count later sets the soul modifiers.
		if(ID >= 140){
			//魔王軍
			soul = ID -140 +373;
		}else{
			if(UnityEngine.Random.Range(0, 100) == 0){
				ID = 19;
			}
			if(UnityEngine.Random.Range(0, 200) == 0){
				ID = 20;
			}
			if(UnityEngine.Random.Range(0, 400) == 0){
				ID = 39;
			}
			if(UnityEngine.Random.Range(0, 800) == 0){
				ID = 40;
			}
			//通常軍
			soul = (ID -  0 + 252);
		}
		string s1 = ID.ToString();
		soul = Data.sd.item[soul];
		float enemy_size = Data.en[ID].SIZE * 1.2f;

		// Random starting pattern. With 3 entries, 0–99 mod 3 gives entry 0 34 times and entries 1
		// and 2 33 times each.
		MVNO = UnityEngine.Random.Range(0,100) % Data.en[ID].MV.Length;
		move_time = 0;
		move_step = -1;
		effect_time = 0;
		enemy_move = (EnemyMove)Data.en[ID].MV[MVNO].type;
		movespeed = Data.en[ID].MV[MVNO].speed * 0.06f;
		maxtime = Data.en[ID].MV[MVNO].maxtime * 0.2f;
		waittime = UnityEngine.Random.Range(0f,2f);
		// At lv 0: BleakNumMax = 5 + 0 + 1 = 6 and CoinNum = 10 + 0 + 1 = 11, doubled to 22 below.
		BleakNumMax = 5 + lv*7 + (int)Mathf.Pow(1 + lv,1.83f);
		DamageNum = lv/2 + (int)(Mathf.Pow(1 + lv,1.2f) - Data.playercontroller.Def/16);
		DamageNum += (BleakNumMax - Data.playercontroller.Def)*16/(16+lv*2);
		DamageNum = DamageNum * Data.en[ID].STR / 20;
		// BleakNumMax is then rebuilt from the player's Str. At lv 0 with Str 20: 10 + (20 -
		// 6)*16/16 = 24, then ×DEF/15.
		BleakNumMax = 10 + (Data.playercontroller.Str - BleakNumMax)*16/(16+lv*2);
		BleakNumMax = BleakNumMax * Data.en[ID].DEF / 15;
		CoinNum = 10 + lv*5 + (int)Mathf.Pow(1 + lv,2f);

		CoinNum *= 2;
		CoinNum = CoinNum * (20 + Data.sd.item[Data.i_DOT_GOLD]) / 20;
		
		if(Data.eventroot.is_Boss == 2){
			DamageNum += Data.sd.maxhp/20;
			BleakNumMax = BleakNumMax/2;
		}

		step_use = new int[Data.en[ID].MV.Length];

		// ID 7 loads "Enemys/mon007".
		s1 = "Enemys/mon" + s1.PadLeft(3,'0');
		mySpriteRenderer.sprite = Resources.Load(s1, typeof(Sprite)) as Sprite;
		Texture2D tex = mySpriteRenderer.sprite.texture;
		tex_w = tex.width;
		tex_h = tex.height;

		block = new BlockController[tex_w,tex_h];

		transform.localScale = transform.localScale * enemy_size/10f;
		original_scale = transform.localScale;
		if(LeftOn == 1){
			original_scale.x*=-1;
			transform.localScale = original_scale;
		}
		// When mirrored, x scale is negative, so BL_size and size come out negative. The tiles
		// then lay out and flip the other way, and size is made positive again at the end.
		BL_size = transform.localScale.x/10f;

		size = new Vector3(tex_w,tex_h,0f) * Data.BLOCK_SIZE * BL_size * 0.5f;

		// Grid corner: the centre minus the half-extent, nudged by 0.05*BL_size.
		Vector3 vec = transform.position - size;

		vec.x += 0.05f * BL_size;
		vec.y += 0.05f * BL_size;

		myShadow = Instantiate(Data.ShadowPrefab);
		myShadow.GetComponent<SpriteRenderer>().sprite = mySpriteRenderer.sprite;

		// Gives 1 for IDs 140 and up and 0 for all others, once the next line has subtracted 1.
		if(ID >= 140) isbig = 2; else if ((ID/20)%2 == 1) isbig = 1; else isbig = 0;
		if(isbig != 0) isbig-=1;

		block_num = 0;

		// Pixels with alpha above 0.5 become tiles. With isbig 1 both loops advance by 2, so a
		// 32×32 texture gives at most 256 tiles.
		for(int x = 0;x < tex_w;x++){
			for(int y = 0;y < tex_h;y++){
				Color color;
				if(LeftOn == 1){
					// Mirrored enemies read rows from the top.
					color = tex.GetPixel(x,tex_h-1-y);
				}else{
					color = tex.GetPixel(x,y);
				}
				if(color.a > 0.5f){
					BlockController bc;
					bc = Data.GetBlockController();
					// A null means no tile was available; the pixel is left empty and not counted.
					if(bc != null){
						bc.block_root = this;
						color.a = 1;
						bc.setBlock(vec,x,y,color);
						block[x,y] = bc;
						// DELAY replaces setBlock's AWAKE, so each tile stays hidden until its
						// delay.
						block[x,y].step = Block.STEP.DELAY;

						block_num ++;
						if(block[x,y].type == Block.TYPE.WAKEPOINT){
							wake_num++;
						}
						// Parented so tiles follow the enemy's movement until HitBlock or
						// DaedBlock detaches them.
						bc.gameObject.transform.parent = gameObject.transform;
						block[x,y].origin_scale = block[x,y].transform.localScale;
					}
				}
				if(isbig != 0) y += isbig;
			}
			if(isbig != 0) x += isbig;
		}
		block_max_num = block_num;

		if(wake_num == 0) wake_num = -1;

		if(state == 2){
			mySpriteRenderer.color = new Color(1,1,1,1);
		}else{
			float nokori = block_num;
			int tmp = 0;
			for(int x = 0;x < tex_w;x++){
				for(int y = 0;y < tex_h;y++){
					if(block[x,y] != null){
						// The delay rises in column order from 0.5 toward 1.5, plus up to 0.5 of
						// jitter, so tiles appear from left to right. With 200 tiles, the 100th
						// gets 1.0 + jitter.
						block[x,y].delay = 0.5f + tmp/nokori + UnityEngine.Random.Range(0f,0.5f);
						tmp ++;
					}
				}
			}
			mySpriteRenderer.color = new Color(1,1,1,0);

			// Started by name; it begins the idle tween after a random pause.
			StartCoroutine("AnimeSet");
		}

		if(size.x < 0) size.x *= -1;
		if(size.y < 0) size.y *= -1;
		isHit = 0;
		Hinshi = 0;

		state = 0;
		int BKnum = 80;
		if(ID >= 140) BKnum = 400 ; else if ((ID/20)%2 == 1) BKnum = 180;
		// Scaled by tile count over a reference of 80, 180 or 400. 24 with 160 tiles and a
		// reference of 80 becomes 48.
		BleakNumMax = BleakNumMax * block_max_num / BKnum;
		if(BleakNumMax < 3) BleakNumMax = 3;

		BKnum = 50;
		if(ID >= 140) BKnum = 150 ; else if ((ID/20)%2 == 1) BKnum = 100;
		// Integer division left to right, with a floor of 1. 22*50/100/10 gives 1 for 100 tiles.
		CoinNum = CoinNum * BKnum / block_max_num / 10;
		if(CoinNum < 1) CoinNum = 1;

		if(ID == 19 || ID == 20 || ID == 39 || ID == 40){
			DamageNum = 1;
			BleakNumMax = 20;
		}

		// With soul 4 or more, damage is ×10/15 and BleakNumMax gains a quarter + 1; with 1 or
		// more, damage is ×10/13; with 2 or more, BleakNumMax gains a fifth + 1.
		if(soul >= 4) DamageNum = DamageNum*10/15; else if(soul >= 1) DamageNum = DamageNum*10/13;

		if(soul >= 4) BleakNumMax += BleakNumMax/4+1;
		else if(soul >= 2) BleakNumMax += BleakNumMax/5+1;

		// One weak point is set for soul 3 or more; otherwise it has a chance of (2 + 2*item)/60,
		// which is 2 in 60 at item level 0.
		if(soul >= 3 || UnityEngine.Random.Range(0, 60) < (2+Data.sd.item[Data.i_UP_WEAK]*2)) RandamWeak(1);

		Debug.Log(Data.en[ID].NAME + " LV:" + lv + " 全■:" + block_num + "\n破壊:"+BleakNumMax + "　Dam:"+DamageNum+ "　金:"+CoinNum);
	}

	/// <summary>
	/// Each frame the material colour channels fall by a factor of (1 - 4*dt) but never below 1,
	/// which fades out the hit flash. Alpha is also kept at 1 or more.
	/// </summary>
	void Update () {
		{
			Color color = mySpriteRenderer.material.color;
			color.r = Mathf.Max(1,color.r * (1 - 4 * Time.deltaTime));
			color.g = Mathf.Max(1,color.g * (1 - 4 * Time.deltaTime));
			color.b = Mathf.Max(1,color.b * (1 - 4 * Time.deltaTime));
			color.a = Mathf.Max(1,color.a - 1.5f * Time.deltaTime);
			mySpriteRenderer.material.color = color;
		}

		if(Data.is_state == STATE.BATTLE)
		{
			time += Time.deltaTime;
			// The world z comes to position.z - position.z + 0.5, so the shadow always sits at z =
			// 0.5, lower on screen the higher the body rises.
			myShadow.transform.position = transform.position + new Vector3(0,-0.2f*shadow_len -0.1f+ transform.position.z * 0.2f,-transform.position.z + 0.5f);
			{
				Vector3 scale = transform.localScale;
				scale.x *= 1.2f;
				// The shadow is 1.2 times wider and grows 10% per unit of the body's z.
				scale *= (1 + transform.position.z* 0.1f);
				myShadow.transform.localScale = scale;
			}
			myShadow.transform.eulerAngles = new Vector3(30,0,transform.eulerAngles.z);

			// Fade-in: state 1 starts once time passes 2, with alpha ending at 0.4. Big enemies
			// count time twice as fast and end at alpha 0.5.
			if(state == 0)
			{
				if(time > 2){
					state = 1;
					time = 2;
				}

				if(isbig != 0){
					time += Time.deltaTime;
					mySpriteRenderer.color = new Color(1,1,1,time*0.25f);
				}else{
					mySpriteRenderer.color = new Color(1,1,1,time*0.2f);
				}

				// These patterns already move during fade-in; the others wait for state 1.
				if(enemy_move == EnemyMove.REVENGE ||
				   enemy_move == EnemyMove.FREEMOVE ||
				   enemy_move == EnemyMove.BOUND ||
				   enemy_move == EnemyMove.ROLLING ||
				   enemy_move == EnemyMove.RIGHTREFT ||
				   enemy_move == EnemyMove.UPDOWN ||
				   enemy_move == EnemyMove.WALLWALK)
				{
					Move();
				}
			}
			if(state == 1){

				Move();

				// Death runs once, since state 3 leaves this branch. Tiles are detached, the body
				// and shadow fade out and are destroyed after 1 s (13 s for IDs 204 and 181).
				if(block_num <= 0){
					if(Data.nEnemyCount != 1){
						Data.QuakeCamera(0.3f);
					}
					// nEnemyLast is kept when it already holds 20 or 40.
					if(Data.nEnemyLast != 20 && Data.nEnemyLast != 40){
						Data.nEnemyLast = ID;
					}

					Data.eventroot.CheckVictory();
					DaedBlock();

					if(ID == 204 || ID == 181){
						iTween.ColorTo(gameObject, Color.clear, 13);
						iTween.ColorTo(myShadow, Color.clear, 13);
						Destroy(gameObject,13);
						Destroy(myShadow,13);
					}else{
						iTween.ColorTo(gameObject, Color.clear, 1);
						iTween.ColorTo(myShadow, Color.clear, 1);
						Destroy(gameObject,1);
						Destroy(myShadow,1);
					}
					mySpriteRenderer.material.color = new Color(10,10,10,0.75f);
					Data.AddSp(300);
					state = 3;

					Data.effectroot.PlayEff_Break(transform.position);

					Sound.PlaySe("hit_crithical",-1);

					
					Data.sd.break_num ++;

				}
				// With 200 tiles this runs once when fewer than 20 remain.
				if(Hinshi == 0 && block_max_num*0.1f > block_num){
					Hinshi = 1;
					BigBlock();
				}
			}
		}
	}

	/// <summary>
	/// w and h are ignored here. Each waiting tile that is neither a weak point nor NOBREAK, and
	/// lies within 1 unit of a 2-unit segment along the player's heading, gets HitBlock(1), so it
	/// breaks even without an attack.
	/// </summary>
	public void BlockBreakLine(int x,int y,int w,int h){
		Vector2 lineStart = Data.playercontroller.pos;
		Vector2 lineEnd = lineStart + (Vector2)Data.playercontroller.move_vec.normalized*2;
		for(int _x = 0;_x < tex_w;_x++){
			for(int _y = 0;_y < tex_h;_y++){
				if(_x >= 0 && _y >= 0 && _x < 128 && _y < 128)
				{
					//_x は壊す基点なので　コレは除外　同一ブロックの中でeqしてしまうので
					if(_x != x || _y != y)
					{
						if(block[_x,_y] != null && block[_x,_y].step == Block.STEP.WAIT && block[_x,_y].type != Block.TYPE.WAKEPOINT && block[_x,_y].type != Block.TYPE.NOBREAK && Data.LineDistance( lineStart ,lineEnd,(Vector2)block[_x,_y].gameObject.transform.position) < 1f){
							block[_x,_y].HitBlock(1);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Covers x-w to x+w-1 and y-h to y+h-1, so w = h = 6 gives a 12×12 square minus the centre.
	/// Contact rules apply, so bombs hurt the player.
	/// </summary>
	public void BlockBreak2(int x,int y,int w,int h){
		for(int _x = x-w;_x < x+w;_x++){
			for(int _y = y-h;_y < y+h;_y++){
				if(_x >= 0 && _y >= 0 && _x < 128 && _y < 128)
				{
					//_x は壊す基点なので　コレは除外　同一ブロックの中でeqしてしまうので
					if(_x != x || _y != y)
					{
						if(block[_x,_y] != null && block[_x,_y].step == Block.STEP.WAIT && block[_x,_y].type != Block.TYPE.WAKEPOINT && block[_x,_y].type != Block.TYPE.NOBREAK){
							block[_x,_y].HitBlock(0);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// pos位置 から r 距離のブロックを割る。 割る数 : breakNum
	/// </summary>
	/// <param name="pos">Position.</param>
	/// <param name="r">Radius.</param>
	/// <param name="breakNum">Break number.</param>
	public int BlockBreak(Vector3 pos,float r,int breakNum){
		int count = 0;

		for(int x = 0;x < tex_w;x++){
			for(int y = 0;y < tex_h;y++){
				if(x >= 0 && y >= 0 && x < 128 && y < 128){
					if(block[x,y] != null && block[x,y].step == Block.STEP.WAIT){
						Vector3 d = pos - block[x,y].transform.position;
						if(Mathf.Abs(d.x) < r && Mathf.Abs(d.y) < r && Mathf.Abs(d.z) < 0.5f && d.sqrMagnitude < r*r){
							block[x,y].HitBlock(2);
							breakNum--;
							count ++;
							if(breakNum <= 0) return count;
						}
					}
				}
			}
		}
		return count;
	}

	/// <summary>
	/// Spreads the hits evenly over the tiles not yet DEAD, in scan order. With 30 tiles and 4
	/// hits, the step is 7.5 and tiles 0, 8, 15 and 23 are hit. If hits exceed tiles, the step is
	/// clamped to 1 and every tile is hit.
	/// </summary>
	public void RandamBreak(int BreakNum){
		if(block_num <= 0) return;
		if(BreakNum <= 0) return;

		float BN = BreakNum;
		float BB = block_num/BN;
		int count = 0;
		if(BB < 1) BB = 1;
		BN = 0;

		for(int x = 0;x < tex_w;x++){
			for(int y = 0;y < tex_h;y++){
				if(x >= 0 && y >= 0 && x < 128 && y < 128){
					if(block[x,y] != null && block[x,y].step != Block.STEP.DEAD){

						if(count >= BN){
							block[x,y].HitBlock(1);
							BN+= BB;
						}
						count++;
					}
				}
			}
		}

	}
	/// <summary>
	/// Starts at a random index and steps block_num/BreakNum ahead, wrapping. A target that wraps
	/// below the current count is not reached in this pass, so BreakNum 1 marks exactly one tile.
	/// </summary>
	public void RandamWeak(int BreakNum){
		if(block_num <= 0) return;
		if(BreakNum <= 0) return;
		
		int BN = block_num /BreakNum;//第1弱の■　から N個飛ばしで 弱点化
		int count = 0;
		BreakNum = UnityEngine.Random.Range(0, block_num);//最初の弱の■

		for(int x = 0;x < tex_w;x++){
			for(int y = 0;y < tex_h;y++){
				if(x >= 0 && y >= 0 && x < 128 && y < 128){
					if(block[x,y] != null){
						if(count == BreakNum){
							block[x,y].SetWeak();
							BreakNum = ( BreakNum + BN) % block_num;
						}
						count++;
					}
				}
			}
		}
		
	}

	/// <summary>
	/// The scan starts from the grid centre and wraps (a 32-wide grid begins at column 16). It
	/// returns the first waiting tile, or the enemy's own position when there is none.
	/// </summary>
	public Vector3 TargetBreak(){
		for(int _x = 0;_x < tex_w;_x++){
			for(int _y = 0;_y < tex_h;_y++){
				int x = (_x + tex_w/2)%tex_w;
				int y = (_y + tex_h/2)%tex_h;
				if(x >= 0 && y >= 0 && x < 128 && y < 128)
				{
					if(block[x,y] != null  && block[x,y].step == Block.STEP.WAIT)
					{
						return block[x,y].transform.position;
					}
				}
			}
		}
		return transform.position;
	}

	/// <summary>
	/// 瀕死時に敵ブロックを赤く染める。
	/// </summary>
	public void BigBlock(){
		for(int x = 0;x < tex_w;x++){
			for(int y = 0;y < tex_h;y++){
				// Only tiles still parented, meaning not broken off, get the redder tint and the
				// colorType 1 pulse.
				if(block[x,y] != null && block[x,y].transform.parent != null && x >= 0 && y >= 0 && x < 128 && y < 128){
					block[x,y].origin_scale = block[x,y].gameObject.transform.localScale;
					block[x,y].mySpriteRenderer.color = new Color(block[x,y].mySpriteRenderer.color.r + 0.3f,block[x,y].mySpriteRenderer.color.g * 0.75f,block[x,y].mySpriteRenderer.color.b  * 0.75f,1f);
					block[x,y].colorType = 1;
				}
			}
		}
	}

	/// <summary>
	/// 1 when the sprite is mirrored (boss level 2); it reverses the pixel rows and the hide and
	/// show order.
	/// </summary>
	int LeftOn = 0;

	public void HideBlock(){
		int count = 0;
		// With tex_h 24, RE = 0.0025. Unmirrored, the bottom row waits 576*0.0025 = 1.44 s and the
		// top row about 0 s, so tiles vanish from the top down. Big enemies halve the rate.
		float RE = 24f/tex_h*0.0025f;
		if(isbig != 0) RE *= 0.5f;

		for(int hx = 0;hx < tex_w;hx++){
			for(int hy = 0;hy < tex_h;hy++){
				if(hx >= 0 && hy >= 0 && hx < 128 && hy < 128){
					if(block[hx,hy] != null && block[hx,hy].step == Block.STEP.WAIT){
						block[hx,hy].time = 0;
						block[hx,hy].step = Block.STEP.HIDE;
						// Warp patterns scatter tiles at random times instead.
						if(enemy_move == EnemyMove.WARP || enemy_move == EnemyMove.WARP2) {
							block[hx,hy].delay = UnityEngine.Random.Range(0.2f,1f);
						}else{
							if(LeftOn == 1){
								block[hx,hy].delay = RE * (hy * hy) + UnityEngine.Random.Range(0f,0.2f);
							}else{
								block[hx,hy].delay = RE * ((tex_h - hy)*(tex_h - hy)) + UnityEngine.Random.Range(0f,0.2f);
							}
						}
					}
					count++;
				}
			}
		}
	}
	/// <summary>
	/// Uses the opposite order from HideBlock, so unmirrored tiles come back from the bottom up.
	/// </summary>
	public void ShowBlock(){
		int count = 0;
		float RE = 24f/tex_h*0.0025f;
		if(isbig != 0) RE *= 0.5f;

		for(int hx = 0;hx < tex_w;hx++){
			for(int hy = 0;hy < tex_h;hy++){
				if(hx >= 0 && hy >= 0 && hx < 128 && hy < 128){
					if(block[hx,hy] != null && block[hx,hy].step == Block.STEP.HIDE){
						block[hx,hy].time = 0;
						block[hx,hy].step = Block.STEP.SHOW;
						if(enemy_move == EnemyMove.WARP || enemy_move == EnemyMove.WARP2) {
							block[hx,hy].delay = UnityEngine.Random.Range(0.2f,1f);
						}else{
							if(LeftOn == 0){
								block[hx,hy].delay = RE * (hy * hy) + UnityEngine.Random.Range(0f,0.2f);
							}else{
								block[hx,hy].delay = RE * ((tex_h - hy)*(tex_h - hy)) + UnityEngine.Random.Range(0f,0.2f);
							}
						}
					}
					count++;
				}
			}
		}
	}

	/// <summary>
	/// Detaching keeps the tiles alive when this object is destroyed after the death fade.
	/// </summary>
	public void DaedBlock(){
		for(int x = 0;x < tex_w;x++){
			for(int y = 0;y < tex_h;y++){
				if(x >= 0 && y >= 0 && x < 128 && y < 128)
				{
					if(block[x,y] != null ){
						block[x,y].transform.parent = null;
					}
				}
			}
		}
	}

	/// <summary>
	/// The tens digit of ANIME is read in Move for facing; this uses the units digit for a looping
	/// iTween.
	/// </summary>
	IEnumerator AnimeSet(){
		yield return new WaitForSeconds(UnityEngine.Random.Range(0f,2f));

		switch((EnemyAnime)(Data.en[ID].ANIME%10)){
		case EnemyAnime.ROLLING:
			iTween.RotateAdd(gameObject,iTween.Hash("z",360,"time",2,"easetype",iTween.EaseType.linear,"looptype",iTween.LoopType.loop));
			break;
		case EnemyAnime.ROLLING_H:
			iTween.RotateAdd(gameObject,iTween.Hash("z",-360,"time",3,"easetype",iTween.EaseType.linear,"looptype",iTween.LoopType.loop));
			break;
		case EnemyAnime.SIZE_XY:
			iTween.ScaleAdd(gameObject,iTween.Hash("x",1,"y",-1,"time",1,"easetype",iTween.EaseType.easeInOutQuad,"looptype",iTween.LoopType.pingPong));
			break;
		case EnemyAnime.SIZE_X:
			iTween.ScaleAdd(gameObject,iTween.Hash("x",2,"time",1,"easetype",iTween.EaseType.easeInOutQuad,"looptype",iTween.LoopType.pingPong));
			break;
		case EnemyAnime.SIZE_Y:
			iTween.ScaleAdd(gameObject,iTween.Hash("y",-1,"time",1,"easetype",iTween.EaseType.easeInOutQuad,"looptype",iTween.LoopType.pingPong));
			break;
		case EnemyAnime.MOVE_X:
			iTween.MoveAdd(gameObject,iTween.Hash("x",1,"time",1,"easetype",iTween.EaseType.easeInOutQuad,"looptype",iTween.LoopType.pingPong));
			break;
		case EnemyAnime.MOVE_Y:
			iTween.MoveAdd(gameObject,iTween.Hash("y",1,"time",1,"easetype",iTween.EaseType.easeInOutQuad,"looptype",iTween.LoopType.pingPong));
			break;
		case EnemyAnime.JUMP:
			iTween.MoveAdd(gameObject,iTween.Hash("z",-1,"time",1,"easetype",iTween.EaseType.easeInBounce,"looptype",iTween.LoopType.pingPong));
			break;
		case EnemyAnime.STOP:break;
		default:break;
		}
	}

	/// <summary>
	/// The onupdate target for the warp fade tweens; it changes only alpha.
	/// </summary>
	void itSpriteAlfa(float value){
		mySpriteRenderer.color = new Color(mySpriteRenderer.color.r,mySpriteRenderer.color.g,mySpriteRenderer.color.b,value);
	}

	/// <summary>
	/// -1 means the current pattern has just started; each pattern uses it as its own phase
	/// counter.
	/// </summary>
	int move_step = -1;
	float bound＿drag = 0.3f;
	/// <summary>
	/// Per-second damping of move_vec; bound_drag scales the velocity after a wall bounce.
	/// </summary>
	float move_drag = 2f;
	Vector3 pos = Vector3.zero;
	Vector3 move_vec = Vector3.zero;
	Vector3 force_vec = Vector3.zero;
	float move_ac = 0f;
	float interval_rand_time = 0;
	
	float waittime = 0f;
	/// <summary>
	/// Seconds in the current pattern phase; Update also uses it for the fade-in.
	/// </summary>
	float time = 0f;
	float move_time = 0f;
	float effect_time = 0f;
	float maxtime = 0f;

	[System.NonSerialized]
	public float BL_size = 1f;

	public void Move(){
		if(Data.is_state == STATE.BATTLE_START) return;

		pos = transform.position;
		// The point that boss patterns aim for, taken from Data.PosX and PosY.
		Vector3 findTarget = new Vector3(Data.PosX*16,Data.PosY*-16 + 0.5f,0);
		// Points from the player to the enemy, so subtracting it moves toward the player.
		Vector3 dir = (pos) - Data.playercontroller.pos;

		if(Mathf.Abs(dir.x) < Data.hitsize+size.x && Mathf.Abs(dir.y) < Data.hitsize+size.y && Mathf.Abs(dir.z) < 0.5f){
			isCalc = true;
		}else{
			isCalc = false;
		}

		dir.z = 0f;
		dir = dir.normalized;

		move_time += Time.deltaTime;
		effect_time += Time.deltaTime;

		if(isbig != 0 && isHit == 1){
			// Big enemies show a body alpha of 0.35 × the remaining fraction, but never less than
			// 0.3.
			float alpha = 0.35f * block_num / block_max_num;
			if(alpha < 0.3f) alpha = 0.3f;
			mySpriteRenderer.color = new Color(1,1,1,alpha);
		}

		//壁チェックで使用するため　バウンドの位置補正用
		int w = 1;
		int h = 1;
		if(Data.eventroot.step != 10 && isbig != 2){
			//カメラ外に飛んで行ったら 左右反転させる
			float yoyuu = size.y*0.5f;
			float youyuu = size.x*0.5f;
			if(pos.y > Data.STAGE_UP - yoyuu){
				w = -1;
				pos.y = Data.STAGE_UP - size.y*0.51f;
			}
			if(pos.y < Data.STAGE_DOWN + yoyuu){
				w = -1;
				pos.y = Data.STAGE_DOWN + size.y*0.51f;
			}
			if(pos.x > Data.STAGE_RIGHT - youyuu){
				h = -1;
				pos.x = Data.STAGE_RIGHT - size.x*0.51f;
			}
			if(pos.x < Data.STAGE_LEFT + youyuu){
				h = -1;
				pos.x = Data.STAGE_LEFT + size.x*0.51f;
			}
		}
		for(int i = 0;i<Data.nEnemyCountMAX;i++){
			if(Data.Enemy[i] != null && Data.Enemy[i] != this){
				Vector3 er = pos - Data.Enemy[i].gameObject.transform.position;
				// Overlap inside 0.75 of the summed half-extents pushes this enemy away at 2
				// units/s and marks isHit 2.
				if(Mathf.Abs(er.x) < (size.x + Data.Enemy[i].size.x) * 0.75f && Mathf.Abs(er.y) < (size.y + Data.Enemy[i].size.y) * 0.75f && Mathf.Abs(er.z) < 0.5f){
					er.z = 0;
					pos += er.normalized * Time.deltaTime*2f;
					isHit = 2;
				}
			}
		}

		// Entries are tried in turn, starting with the current one. conditions 10–19 take the
		// entry when step_use is at most conditions-10; conditions 20–29 take it when a roll of
		// 0–99 is at least (conditions-20)*10, so 23 wins 70% of the time. When nothing stops the
		// loop, MVNO ends on the last entry visited.
		if(maxtime + waittime < move_time){
			for(int i = 0;i < Data.en[ID].MV.Length;i++){
				if(i != 0) MVNO = (MVNO + 1) % Data.en[ID].MV.Length;

				if(Data.en[ID].MV[MVNO].conditions < 10){
					if(i != 0 && step_count == 0) break;
					if(Data.en[ID].MV[MVNO].conditions >= step_count){
						step_count = 0;
						continue;
					}
					Debug.Log("今のまま：" + MVNO);
					step_count = step_count + 1;
					break;
				}

				if(Data.en[ID].MV[MVNO].conditions < 20){
					if(Data.en[ID].MV[MVNO].conditions - 10 >= step_use[MVNO]){
						step_use[MVNO] = 0;
						break;
					}
					step_use[MVNO]++;
				}else if(Data.en[ID].MV[MVNO].conditions < 30){
					if( (Data.en[ID].MV[MVNO].conditions - 20) * 10 <= UnityEngine.Random.Range(0,100) ){
						break;
					}
				}

			}

			move_time = 0;
			move_step = -1;
			effect_time = 0;

			enemy_move = (EnemyMove)Data.en[ID].MV[MVNO].type;
			movespeed = Data.en[ID].MV[MVNO].speed * 0.06f;
			maxtime = Data.en[ID].MV[MVNO].maxtime * 0.2f;
			// maxtime and waittime are 0.2 times the table values; waittime also gets 0 to 2
			// random seconds.
			waittime = Data.en[ID].MV[MVNO].waittime * 0.2f + UnityEngine.Random.Range(0f,2f);
		}

		bool PlayEff = false;
		float effectDelay = 0;
		if(waittime < move_time){
			switch(enemy_move){
			//ポヨンポヨンで近づいて行く　ボスが良く使う
			case EnemyMove.BOSS_JUMP1:
			case EnemyMove.BOSS_JUMP2:
			case EnemyMove.BOSS_JUMP3:{
					// Holding move_time at waittime stops the timed switch; the pattern ends
					// itself by setting move_time to maxtime + waittime.
					move_time = waittime;
					// The table maxtime counts jumps here. A speed of 10 gives movespeed 0.6 and a
					// jump every 3.4 s.
					float PRM = 2.5f + movespeed*1.5f;

					if(move_step < Data.en[ID].MV[MVNO].maxtime && time > PRM){
						if(move_step == -1) move_step = 0;
						move_step++;
						time = 0;
						PlayEff = true;
						effectDelay = movespeed*1.5f;
						float targetZ = UnityEngine.Camera.main.gameObject.transform.position.z + 2;
						if(move_step == Data.en[ID].MV[MVNO].maxtime){
							iTween.MoveTo(gameObject,iTween.Hash("z",targetZ,"x",findTarget.x,"y",findTarget.y,"time",(0.5f + movespeed),"easetype",iTween.EaseType.easeOutCubic));
						}else if(enemy_move == EnemyMove.BOSS_JUMP1){

							iTween.MoveTo(gameObject,iTween.Hash("z",targetZ,"time",(0.5f + movespeed),"easetype",iTween.EaseType.easeOutCubic));
						}else if(enemy_move == EnemyMove.BOSS_JUMP2){
							//プレイヤーの方に向かってとぶ
							iTween.MoveTo(gameObject,iTween.Hash("z",targetZ,"x",Data.playercontroller.pos.x,"y",Data.playercontroller.pos.y,"time",(0.5f + movespeed),"easetype",iTween.EaseType.easeOutCubic));
						}else if(enemy_move == EnemyMove.BOSS_JUMP3){
							///プレイヤーの方に向かってとぶ　ですが狙いが破れる
							iTween.MoveTo(gameObject,iTween.Hash("z",targetZ,"x",findTarget.x+UnityEngine.Random.Range(-2f,2f),"y",findTarget.y+UnityEngine.Random.Range(-2f,2f),"time",(0.5f + movespeed),"easetype",iTween.EaseType.easeOutCubic));
						}

						iTween.MoveTo(gameObject,iTween.Hash("z",0,"delay",(0.5f + movespeed),"time",(0.5f + movespeed* 0.5f),"easetype",iTween.EaseType.easeInCubic));
					}
					if(move_step >= Data.en[ID].MV[MVNO].maxtime && time > PRM + 0.6f){
						move_step = 0;
						time = 0;
						move_time = maxtime + waittime;
					}
				}
				break;
				//ボスのワープのみ
			case EnemyMove.BOSE_MOVE1:
			case EnemyMove.BOSE_MOVE2:
			case EnemyMove.BOSE_MOVE3:{
					move_time = waittime;

					// A warp every 3 s. Setting time to 1 on steps that are not the last cuts the
					// next wait to 2 s.
					if(move_step < Data.en[ID].MV[MVNO].maxtime && time > 3f){
						if(move_step == -1) move_step = 0;
						move_step ++ ;
						time = 0;
						PlayEff = true;

						var playtime = 0.5f + movespeed;

						Vector3 target = pos - dir * playtime;		//ワープ先
						Vector3 toCenter = (pos - findTarget).normalized;
						if(move_step == 1) toCenter = (Quaternion.Euler(0,0,UnityEngine.Random.Range(0, 360f)) * Vector3.one * playtime);

						if(enemy_move == EnemyMove.BOSE_MOVE1 || enemy_move == EnemyMove.BOSE_MOVE2) target = pos - dir * playtime;

						if(enemy_move == EnemyMove.BOSE_MOVE3) target = findTarget - Quaternion.Euler(0, 0,UnityEngine.Random.Range(45, 315f)) * toCenter;

						iTween.MoveTo(gameObject,iTween.Hash("x",target.x,"y",target.y,"delay",(0.75f),"time",1,"easetype",iTween.EaseType.easeInOutBack));
						if(enemy_move == EnemyMove.BOSE_MOVE1){
							iTween.MoveTo(gameObject,iTween.Hash("x",findTarget.x,"y",findTarget.y,"delay",(1.5f),"time",(1f),"easetype",iTween.EaseType.easeInOutCubic));
						}else if(move_step == Data.en[ID].MV[MVNO].maxtime){
							iTween.MoveTo(gameObject,iTween.Hash("x",findTarget.x,"y",findTarget.y,"delay",2f,"time",1.5f,"easetype",iTween.EaseType.easeInOutCubic));
						}else{
							time = 1;
						}
					}

					if(move_step >= Data.en[ID].MV[MVNO].maxtime && time > 3.0f + 0.1f){
						move_step = 0;
						time = 0;
						move_time = maxtime + waittime;
					}
				}
				break;
			case EnemyMove.REVENGE:{
					//受けたらちょっといじってもらえる
					move_time = waittime;
					if(isHit == 1){
						if(time > 2){
							iTween.ShakeScale(gameObject,iTween.Hash("x",2,"y",2));
							PlayEff = true;
							time = 0;
						}
						isHit = 0;
					}
				}
				break;
			case EnemyMove.STOP:{
					// The effect plays once; move_step 10 marks it as done.
					if(Data.en[ID].MV[MVNO].e_timing == 0 && move_step != 10){
						PlayEff = true;
						move_step = 10;
					}
				}
				break;
			case EnemyMove.CHASE01:{
					//追跡君　ー　近づいてくる
					move_drag = 0.5f;
					bound＿drag = 1f;
					if(move_step < 01 && time > 3){
						PlayEff = true;

						move_step = 01;
					}
					// Steady pull toward the player while drag 0.5 limits the speed.
					move_vec -= dir*0.02f * movespeed;
				}
				break;
			case EnemyMove.CHASE02:{
					//ポヨンポヨンで近づいて行く パンチ力高い
					if(move_step < 01 && time > 3){
						PlayEff = true;
						move_step = 01;
						time = 0;
					}
					// The lunge comes 0.75 s after the wind-up. move_time = maxtime leaves only
					// waittime before the pattern changes.
					if(move_step == 01 && time > 0.75f){
						move_vec = dir*-1.5f * movespeed;
						move_step = 00;

						time = 0;
						move_time = maxtime;

					}
				}
				break;
			case EnemyMove.FREEMOVE:{
					move_drag = 0.5f;
					bound＿drag = 1f;
					// New random heading every 3 + (4 to 4 + interval_rand) s; speed ramps up by
					// accel per second, capped at movespeed.
					if(time > 3f + interval_rand_time){
						move_vec.x = UnityEngine.Random.Range(-1f,1f);
						move_vec.y = UnityEngine.Random.Range(-1f,1f);
						move_ac = 0;
						time = 0;

						interval_rand_time = 4f + UnityEngine.Random.Range(0,interval_rand);
					}
					if(move_ac < movespeed){
						move_ac += Time.deltaTime * accel;
						if(move_ac > movespeed) move_ac = movespeed;
						move_vec = move_vec.normalized * move_ac;
					}
				}
				break;
			case EnemyMove.RANAWAY:{
					//逃げる
					move_vec += dir*0.02f * movespeed;
				}
				break;
			case EnemyMove.RANAWAY2:{
					//加速的に逃げる
					if(time > 3){
						move_vec = dir * 5f * movespeed;
						move_drag = 0.5f;
						bound＿drag = 1f;
						time = 0;
					}
				}
				break;
			case EnemyMove.JUMP:
			case EnemyMove.JUMP2:
				{
					move_time = waittime;
					// Rise toward the camera (JUMP also moves over the player), fall back to z 0
					// after 1 s, and play the effect on landing.
					if(move_step < 01 && time > 3){
						move_step = 01;
						time = 0;
						float targetZ = UnityEngine.Camera.main.gameObject.transform.position.z + 2;
						if(enemy_move == EnemyMove.JUMP){

							iTween.MoveTo(gameObject,iTween.Hash("x",Data.playercontroller.pos.x,"y",Data.playercontroller.pos.y,"z",targetZ,"time",1,"easetype",iTween.EaseType.easeOutCubic));

						}else{
							iTween.MoveTo(gameObject,iTween.Hash("z",targetZ,"time",1,"easetype",iTween.EaseType.easeOutCubic));
						}
					}
					if(move_step == 01 && time > 1f){
						move_step = 0;
						time = 0;
						iTween.MoveTo(gameObject,iTween.Hash("z",0,"time",0.75f,"easetype",iTween.EaseType.easeInCubic));
						PlayEff = true;
						move_time = maxtime + waittime;
					}
				}
				break;
			case EnemyMove.FLYING:
			case EnemyMove.FLYING2:{
					// FLYING keeps tracking the player; FLYING2 only rises and falls.
					if(enemy_move == EnemyMove.FLYING){
						move_vec = dir * -1 * movespeed;
					}
					move_time = waittime;
					
					if(move_step < 01 && time > 3){
						move_step = 01;
						time = 0;
						float targetZ = UnityEngine.Camera.main.gameObject.transform.position.z + 2.5f;
						iTween.MoveTo(gameObject,iTween.Hash("z",targetZ,"time",2,"easetype",iTween.EaseType.easeInOutQuad));
					}
					if(move_step == 01 && time > 4f){
						move_step = 0;
						time = 0;
						iTween.MoveTo(gameObject,iTween.Hash("z",0,"time",2,"easetype",iTween.EaseType.easeInOutQuad));
						PlayEff = true;
						move_time = maxtime + waittime;
					}
				}
				break;
			case EnemyMove.WARP:
			case EnemyMove.MOGURI:
			case EnemyMove.MOGURI2:
			case EnemyMove.WARP2:{
					shadow_len = 0.5f;
					move_time = waittime;
					// Phase 1 fades out and hides tiles. After 3 s, WARP and MOGURI move to a
					// random point and show the tiles again. Phase 2 ends the pattern after 0.6 s.
					if(move_step < 01 && time > 3){
						iTween.ColorTo(myShadow,Color.clear, 1f);
						iTween.ValueTo(gameObject,iTween.Hash("from",0.4f,"to",0f,"time",0.6f,"onupdate","itSpriteAlfa","easetype",iTween.EaseType.linear));

						//ブロックは素早く消す
						HideBlock();
						move_step = 01;
						time = 0;
					}
					if(move_step == 01 && time > 3){
						if(enemy_move == EnemyMove.MOGURI || enemy_move == EnemyMove.WARP){
							if(isbig != 0 ){
								pos = new Vector3(UnityEngine.Random.Range(Data.STAGE_LEFT + 1f,Data.STAGE_RIGHT - 1f),UnityEngine.Random.Range(Data.STAGE_UP - 2f,Data.STAGE_DOWN + 2f),0);
							}else{
								pos = new Vector3(UnityEngine.Random.Range(Data.STAGE_LEFT,Data.STAGE_RIGHT),UnityEngine.Random.Range(Data.STAGE_UP,Data.STAGE_DOWN),0);
							}
						}
						//影を出す
						if(isbig != 0){
							float alpha = 0.35f * block_num / block_max_num;
							if(alpha < 0.3f) alpha = 0.3f;
							iTween.ColorTo(myShadow,new Color(0,0,0,alpha), 1f);
						}else{
							iTween.ColorTo(myShadow,new Color(0,0,0,1), 1f);
						}
						iTween.ValueTo(gameObject,iTween.Hash("from",0f,"to",0.4f,"time",0.6f,"onupdate","itSpriteAlfa","easetype",iTween.EaseType.linear));
						ShowBlock();
						move_step = 2;
						time = 0;
					}
					if(move_step == 2 && time > 0.6f){
						move_step = 0;
						time = 0;
						PlayEff = true;
						move_time = maxtime + waittime;
					}
				}
				break;
			case EnemyMove.BOUND:{
					//バウンドする
					if(move_step == -1){
						move_vec.x = UnityEngine.Random.Range(-1f,1f);
						move_vec.y = UnityEngine.Random.Range(-1f,1f);
						move_vec = move_vec.normalized * 2 * movespeed;
						move_drag = 0;
						bound＿drag = 1f;

						move_step = 0;
					}
				}
				break;
			case EnemyMove.ROLLING:
				{
					//回転
					dir = UnityEngine.Camera.main.gameObject.transform.position
							+ new Vector3(Mathf.Sin(time)*2,Mathf.Cos(time)*2,0);
					dir.z = 0;
					move_vec += (dir - pos).normalized * 0.5f * movespeed;

					move_drag = 8;
				}
				break;
			case EnemyMove.RIGHTREFT:
				{
					if(move_step == -1){
						move_step = UnityEngine.Random.Range(0,2);
					}
					// Direction flips only after at least 1 s, on a wall or another enemy.
					if(time > 1){
						if(h == -1 || w == -1 || isHit == 2){
							move_step = (move_step + 1)%2;
							time = 0;
						}
					}

					if(move_step == 0){
						move_vec.x += movespeed * Time.deltaTime*4;
					}
					if(move_step == 1){
						move_vec.x -= movespeed * Time.deltaTime*4;
					}
				}
				break;
			case EnemyMove.UPDOWN:
				{
					if(move_step == -1){
						move_step = UnityEngine.Random.Range(0,2);
					}
					if(time > 1){
						if(h == -1 || w == -1 || isHit == 2){
							move_step = (move_step + 1)%2;
							time = 0;
						}
					}
					
					if(move_step == 0){
						move_vec.y += movespeed * Time.deltaTime*4;
					}
					if(move_step == 1){
						move_vec.y -= movespeed * Time.deltaTime*4;
					}
				}
				break;
			case EnemyMove.WALLWALK:
				{
					if(move_step == -1){
						move_step = UnityEngine.Random.Range(0,4);
					}
					// Cycles right, down, left, up; hitting both walls in one frame advances two
					// steps.
					if(h == -1){
						move_step = (move_step + 1)%4;
					}
					if(w == -1){
						move_step = (move_step + 1)%4;
					}
					if(move_step == 0){
						move_vec.x += movespeed * Time.deltaTime*4;
					}
					if(move_step == 1){
						move_vec.y -= movespeed * Time.deltaTime*4;
					}
					if(move_step == 2){
						move_vec.x -= movespeed * Time.deltaTime*4;
					}
					if(move_step == 3){
						move_vec.y += movespeed * Time.deltaTime*4;
					}
				}
				break;
			}
			// Repeats the effect every e_timing*0.5 s.
			if(Data.en[ID].MV[MVNO].e_timing > 0 && Data.en[ID].MV[MVNO].e_timing * 0.5f < effect_time){
				PlayEff = true;
				effect_time = 0;
			}
		}else{
			//チャージ中
		}


		// e_type 255 means no effect; a sub2 of 0 means size 1.
		if(PlayEff && Data.en[ID].MV[MVNO].e_type != 255){
			float _dirZ = Mathf.Atan2(dir.y,dir.x)*Mathf.Rad2Deg;

			float _size = Data.en[ID].MV[MVNO].sub2*0.1f;
			if(Data.en[ID].MV[MVNO].sub2 == 0) _size = 1;

			StartCoroutine(Data.EffectSet((EFF_MOVE)Data.en[ID].MV[MVNO].e_type,EnemyCount,pos,_dirZ,_size,Data.en[ID].MV[MVNO].e_num,Data.en[ID].MV[MVNO].e_rot * 10f, Data.en[ID].MV[MVNO].e_int * 0.05f,effectDelay));

		}

		if(h == -1 || w == -1){
			//反発力が移動していたらバウンド
			if(move_vec.sqrMagnitude >= force_vec.sqrMagnitude){
				Vector2 ReturnVec = move_vec;
				ReturnVec.x *= h;
				ReturnVec.y *= w;
				move_vec = ReturnVec * bound＿drag;
			}
			h = 1;
			w = 1;
		}

		pos += move_vec * Time.deltaTime;
		// At drag 0.5 and 60 fps, this multiplies velocity by about 0.992 per frame; force_vec
		// decays at 1 per second.
		move_vec = move_vec * (1 - move_drag*Time.deltaTime);
		pos += force_vec * Time.deltaTime;
		force_vec = force_vec * (1 - 1f*Time.deltaTime);


		transform.position = pos;
		// HitBlock's flag lasts until the next Move.
		isHit = 0;

		float ROT = 0;
		float NEW = 0;
		byte ANI = (byte)(Data.en[ID].ANIME/10);
		switch(ANI)
		{			
		case 0: break;//なし
		case 1://プレイヤー方向を向く
			// -90 turns the sprite's up axis toward the target; a lerp factor of dt makes the turn
			// gradual.
			ROT = Mathf.Atan2((Data.playercontroller.pos-pos).y,(Data.playercontroller.pos-pos).x)*Mathf.Rad2Deg-90;
			NEW = Mathf.LerpAngle(transform.eulerAngles.z,ROT,1f*Time.deltaTime);
			transform.eulerAngles = new Vector3(0,0,NEW);break;
		case 2://移動方向に合わせて回転
			ROT = Mathf.Atan2(move_vec.y,move_vec.x)*Mathf.Rad2Deg-90;
			NEW = Mathf.LerpAngle(transform.eulerAngles.z,ROT,1f*Time.deltaTime);
			transform.eulerAngles = new Vector3(0,0,NEW);break;
		}


	}
	
}
