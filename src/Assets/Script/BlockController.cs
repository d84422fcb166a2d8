/*
 * Drives one pixel-sized tile of an enemy. BlockRoot.StartID fills each tile with setBlock and
 * then sets it to DELAY. Update then moves it through a STEP state machine. In WAIT or DAMAGE it
 * tests contact with the player and calls HitBlock. HitBlock either hurts the player, lowers an
 * armour tier, or breaks the tile into DEAD, which can turn it into a coin that flies to the
 * player and pays out. Tiles talk to their owner through block_root fields such as block_num,
 * isCalc and isHit, and to the game through the static Data. Reset returns a tile to its idle,
 * inactive form.
 */
using UnityEngine;



public class BlockController : MonoBehaviour
{
	public BlockRoot block_root;
	[HideInInspector]
	public Block.STEP	 step = Block.STEP.NOACTIVE;              // 状態
	public Block.TYPE	 type = Block.TYPE.ROOT;              // 種類
	public Block.iPosition i_pos;              // 位置

	public SpriteRenderer	mySpriteRenderer;
	/// <summary>
	/// Recorded at the end of every Update, so during contact transform.position - old_pos is how
	/// far the tile moved in one frame.
	/// </summary>
	public Vector3	old_pos = Vector3.zero;
	/// <summary>
	/// Velocity in units per second, used only by DEAD, PLAYER2 and DEADEND; HitBlock and
	/// BreakBlock set it.
	/// </summary>
	private Vector3 move_vec;
	/// <summary>
	/// Baseline scale that the colorType 1 pulse in Update multiplies and falls back to.
	/// </summary>
	public Vector3 origin_scale;
	/// <summary>
	/// Seconds since the last step change; each transition sets it back to 0.
	/// </summary>
	public float time;
	/// <summary>
	/// Wait in seconds used by DELAY, HIDE and SHOW; BlockRoot writes it before switching the step.
	/// </summary>
	public float delay = 0;
	/// <summary>
	/// 0 plain; 1 set by BlockRoot.BigBlock for the size pulse; for coins 2, 3 and 4 pay via AddMp,
	/// AddHp and AddSp.
	/// </summary>
	public byte colorType;

	/// <summary>
	/// The sprite stays hidden until the DELAY step ends; ROOT marks a tile that has no setBlock
	/// data yet.
	/// </summary>
	void Awake()
	{
		mySpriteRenderer = GetComponent<SpriteRenderer>();
		mySpriteRenderer.enabled = false;
		type = Block.TYPE.ROOT;

		time = 0;
		colorType = 0;
	}

	/// <summary>
	/// pos is the grid's corner. The tile is placed at pos + (x,y)*BLOCK_SIZE*BL_size, so x=3, y=2
	/// sits 3 and 2 block widths from it.
	/// </summary>
	public void setBlock(Vector3 pos,int x,int y,Color color)
	{
		gameObject.SetActive(true);

		mySpriteRenderer.color = color;
		type = Block.TYPE.FLAT;

		// The colour is kept with alpha forced to 1 so it can be applied again below when isbig is
		// not 0.
		float r = mySpriteRenderer.color.r;
		float g = mySpriteRenderer.color.g;
		float b = mySpriteRenderer.color.b;
		float a = 1.0f;
		mySpriteRenderer.sprite = Data.sprites[(int)type];
		// This scales the current localScale, which Reset leaves at 20.2. With BL_size 0.5 and
		// isbig 0 it gives 20.2*0.1*0.5*0.5 = 0.505.
		transform.localScale = transform.localScale * 0.1f * block_root.BL_size;

		if(type != Block.TYPE.FLAT)
		{
			mySpriteRenderer.color = Color.white;
		}


		if(block_root.isbig != 0)
		{
			mySpriteRenderer.color = new Color(r,g,b,a);
			if(block_root.isbig == 2)
			{
				transform.localScale *= 1.5f;
			}
		}
		else
		{
			transform.localScale *= 0.5f;
		}
		transform.position = pos + new Vector3(x,y)*Data.BLOCK_SIZE*block_root.BL_size;
		i_pos.x = x;
		i_pos.y = y;

		origin_scale = transform.localScale;
		time = 0;
		// StartID changes this to DELAY right after the call, so the tile stays hidden until its
		// delay has passed.
		step = Block.STEP.AWAKE;
	}

	// Update is called once per frame
	void Update()
	{
		// Outside battle every tile resets itself on each frame.
		if( Data.is_state == STATE.TITLE || Data.is_state == STATE.EVENT_1)
		{
			Reset();
			return;
		}
		time += Time.deltaTime;
		switch(step)
		{
		case Block.STEP.DELAY:
			if (time > delay)
			{
				mySpriteRenderer.enabled = true;
				time = 0;
				step = Block.STEP.AWAKE;
			}
			break;

		// After 1 s a tile goes to PLAYER when its root's state is 2, otherwise to WAIT. PLAYER
		// has no case here, so such a tile only runs the code after the switch.
		case Block.STEP.AWAKE:
			if (time > 1.0f )
			{
				time        = 0;
				if( block_root.state == 2)
				{
					step = Block.STEP.PLAYER;
				}
				else
				{
						step    = Block.STEP.WAIT;
				}
			}
			break;
		// The sprite hides once delay has passed. The step stays HIDE until BlockRoot.ShowBlock
		// switches it to SHOW.
		case Block.STEP.HIDE:

			if (time > delay)
			{
				mySpriteRenderer.enabled = false;
			}
			break;

		case Block.STEP.SHOW:

			if (time > delay)
			{
				mySpriteRenderer.enabled = true;
				time        = 0;
				step        = Block.STEP.WAIT;
			}
			break;

		// The per-tile test only runs while the root's Move has found the player inside the
		// enemy's box, which spares the tiles of far enemies.
		case Block.STEP.WAIT:
		case Block.STEP.DAMAGE:
			// ブロック本体との当たり判定をチェック
			if(block_root.isCalc == true )
			{
				Vector3 d = Data.playercontroller.pos - transform.position;

				// A cheap box test runs first; a hit also needs a depth gap under 0.5 and a true
				// circular distance under hitsize.
				if( Mathf.Abs(d.x)<Data.hitsize && Mathf.Abs(d.y) < Data.hitsize && Mathf.Abs(d.z) < 0.5f  && d.sqrMagnitude < Data.hitsize*Data.hitsize)
				{
					// NOBREAK, ATTACK, HARD, NORMAL and COIN have no case, so touching them does
					// nothing.
					switch(type)
					{
					case Block.TYPE.FLAT:
					case Block.TYPE.WAKEPOINT:
					case Block.TYPE.BOM:
					case Block.TYPE.DAMAGE_04:
					case Block.TYPE.DAMAGE_03:
					case Block.TYPE.DAMAGE_02:
					case Block.TYPE.DAMAGE_01:
						// With attacktype 0 a bomb hurts the player, an armour tier drops a level,
						// and a plain tile breaks only while the player is attacking.
						HitBlock(0);
						Data.playercontroller.BleakNum ++;
						// The bounce happens once the contacts in this attack reach BleakNumMax +
						// item_HitUp, or at once when not attacking. With 10 and 2, the twelfth
						// contact stops the dash.
						if( (block_root.BleakNumMax + Data.item_HitUp <= Data.playercontroller.BleakNum) 
						    || Data.playercontroller.isAttack == false)
						{
							if( Data.playercontroller.WeaponType == 2 || 
								Data.playercontroller.PowUpType == 4)
							{
								//なにもしない
							}
							else
							{
								// Flags the axis with the larger separation: isHitX for
								// horizontal, isHitY for vertical.
								if(Mathf.Abs(d.x) > Mathf.Abs(d.y) )
								{
									Data.playercontroller.isHitX = -1;
								}
								else
								{
									Data.playercontroller.isHitY = -1;
								}
								// The push is 50 times the tile's movement over the last frame. It
								// is zero for a still enemy; a shift of 0.02 gives a force of 1.
								Vector3 n = transform.position - old_pos;
								n.z=0;
								Data.playercontroller.force_vec = n * 50.0f;	
							}
							
							// Running out of contacts during an attack ends it and gives 100
							// through AddSp.
							if( Data.playercontroller.isAttack == true && 
								(block_root.BleakNumMax + Data.item_HitUp <= Data.playercontroller.BleakNum))
							{

								Data.AddSp(100);
								Data.playercontroller.isAttack = false;
							}
						}
						break;
					}
				}
			}
			break;

		// A broken tile drifts along move_vec. Non-coins reset after 1 s; coins are handled below
		// and reset after 10 s at most.
		case Block.STEP.DEAD:
			transform.position += move_vec * Time.deltaTime;
			if(type == Block.TYPE.COIN)
			{
				Vector3 p = Data.playercontroller.pos - transform.position;
				float len = p.sqrMagnitude;
				// Damping of (1 - 2*dt) per frame, about ×0.967 at 60 fps.
				move_vec = move_vec * (1-2*Time.deltaTime);
				// Setting z velocity to -z pulls the coin back toward the z = 0 plane.
				move_vec.z = -transform.position.z;
				if( time < 1.0f )
				{
					if( colorType==0 )
					{
						// Each frame covers 5% of the gap to the target, so the coin eases from
						// its start size of 2.0 (2.5) toward 1.8 (2.2).
						transform.localScale = new Vector3(1.8f,1.8f,1.8f)*0.05f + transform.localScale*0.95f;
					}
					else
					{
						transform.localScale = new Vector3(2.2f,2.2f,2.2f)*0.05f + transform.localScale*0.95f;
					}
				}
				else
				{
					// Both sides are squared, so this means distance < magnet.
					if( Data.playercontroller.magnet*Data.playercontroller.magnet>len)
					{
						// Recomputed every frame, so the speed depends on frame time: at dt = 1/60
						// it is about 6.7 units/s.
						move_vec = p.normalized*Time.deltaTime*400;
					}
					if(colorType != 0)
					{
						// With the -z pull above, coloured coins settle where -z - 0.3 = 0, that
						// is at z = -0.3, in front of gold ones.
						move_vec.z -= 0.3f;
					}
					// Pickup radius of 0.6, compared squared.
					if( len < 0.36f)// 0.6*0.6 )
					{
						if(colorType == 2)
						{
							Data.effectroot.PlayEff_Bounsu(Data.playercontroller.pos,423);
							int st_up = 1 + Data.sd.item[Data.i_DOT_MP];

							Data.AddMp(st_up);
							Sound.PlaySe("heal",-1);
						}
						else if(colorType == 3)
						{
							Data.effectroot.PlayEff_Bounsu(Data.playercontroller.pos,424);
							int pw_up = 1 + Data.sd.item[Data.i_DOT_HP];

							Data.AddHp(pw_up);

							Sound.PlaySe("heal",-1);
						}
						else if(colorType == 4)
						{
							Data.effectroot.PlayEff_Bounsu(Data.playercontroller.pos,999);
							int sp_num = 200 + Data.sd.item[Data.i_DOT_POW]*100;
							Data.AddSp(sp_num);

							Sound.PlaySe("heal",-1);
						}
						else
						{
							// A gold coin pays the root's CoinNum.
							Data.getgold += block_root.CoinNum;													
							Data.PlayEffectRnd(EFF_MOVE.GOLD_GET,0,transform.position,0,0.2f,Vector3.zero,360,0);
						}
						// The money sound is limited to one per 0.2 s across all coins; purple
						// coins never play it.
						if(colorType != 4 && Data.money_se_interval <= 0.0f)
						{
							Data.money_se_interval = 0.2f;
							Sound.PlaySe("money",-1);
						}							
						Reset();
					}
				}
				if( time > 10.0f)
				{
					Reset();
				}
			}
			else if (time > 1.0f)
			{
				Reset();
			}
			break;

		case Block.STEP.PLAYER2:
			transform.position += move_vec * Time.deltaTime;
			if (time > 1.0f)
			{
				Reset();
			}
			break;

		// Spins at 400°/s while alpha falls as 1 - 2t, so it is clear at 0.5 s, when it resets.
		case Block.STEP.DEADEND:
			transform.eulerAngles += new Vector3(0,0,400*Time.deltaTime);
			mySpriteRenderer.color = new Color(1,1,1,(1-time*2));
			transform.position += move_vec * Time.deltaTime;

			if (time > 0.5f)
			{
				Reset();
			}
			break;
		}
		// Taken after the step logic, so the next frame's contact test sees movement from here,
		// including the parent's motion.
		old_pos = transform.position;
		if(type == Block.TYPE.WAKEPOINT)
		{
			transform.eulerAngles = new Vector3(0,0,Data.MainTime*80.0f);
		}

		// Tiles tinted by BigBlock swell to origin_scale × (2 + Meimetu_fast) while that value is
		// above 0; 0.5 gives 2.5×.
		if(colorType==1)
		{
			if(Data.Meimetu_fast >0)
			{
				transform.localScale = new Vector3(origin_scale.x*(2.0f+Data.Meimetu_fast),origin_scale.y *(2.0f+Data.Meimetu_fast),0);
			}
			else
			{
				transform.localScale = origin_scale;
			}
		}
	}

	/// <summary>
	/// Detaches the tile, sets scale 20.2, clears the rotation, hides and deactivates it, and
	/// clears type, step, time and colorType. setBlock activates it again.
	/// </summary>
	public void Reset()
	{
		transform.parent = null;
		origin_scale = transform.localScale = new Vector3(20.2f,20.2f,1f);
		transform.eulerAngles = new Vector3(0,0,0);
		mySpriteRenderer.enabled    = false ;
		step = Block.STEP.NOACTIVE;
		type        = Block.TYPE.ROOT;
		gameObject.SetActive(false);
		time = 0;
		colorType = 0;
	}
	/// <summary>
	/// Makes this tile a weak point: red, 0.2 closer to the camera, 2.5 times its baseline size.
	/// origin_scale itself is not changed.
	/// </summary>
	public void SetWeak()
	{
		type = Block.TYPE.WAKEPOINT;
		mySpriteRenderer.color = Color.red;
		mySpriteRenderer.sprite = Data.sprites[(int)type];
		transform.position += new Vector3(0,0,-0.2f);
		transform.localScale = new Vector3(origin_scale.x*2.5f,origin_scale.y*2.5f,0);
	}
	/// <summary>
	/// attacktype 0 comes from contact (and BlockBreak2), 1 from line and random breaks, 2 from
	/// BlockBreak. It returns false only when an armour type absorbs the hit, and true in every
	/// other case, even when nothing changed.
	/// </summary>
	public bool HitBlock(int attacktype)	//攻撃して当たった事をブロックに伝える
	{
		//ボム

		if(attacktype == 0 && type == Block.TYPE.BOM)
		{
			Data.playercontroller.damage(0);	
		
		}
		else if(type >= Block.TYPE.DAMAGE_04)
		{
			switch(type)
			{
			case Block.TYPE.NORMAL:
				break;
			case Block.TYPE.DAMAGE_01:
				type = Block.TYPE.NORMAL;
				break;
			case Block.TYPE.DAMAGE_02:
				type = Block.TYPE.DAMAGE_01;
				break;
			case Block.TYPE.DAMAGE_03:
				type = Block.TYPE.DAMAGE_02;
				break;
			case Block.TYPE.DAMAGE_04:
				type = Block.TYPE.DAMAGE_03;
				break;
			}
			mySpriteRenderer.sprite = Data.sprites[(int)type];
			return false;
		}
		else if( attacktype==1 || attacktype==2 || Data.playercontroller.isAttack)
		{
			if(type == Block.TYPE.WAKEPOINT)
			{
				Data.sol.intensity = 0.9f;
				Data.QuakeCamera(0.2f);

				// Breaking a weak point also breaks the tiles along the player's heading.
				block_root.BlockBreakLine(i_pos.x,i_pos.y,6,6);
				block_root.wake_num--;
				Sound.PlaySe("clier",-1);
			}

			// Random scatter of ±3 in x and y and -0.1 to -5 in z (toward the camera), plus 5
			// units along the player's heading.
			move_vec = new Vector3(Random.Range(-3f,3f),Random.Range(-3f,3f),Random.Range(-0.1f,-5f)) + Data.playercontroller.move_vec.normalized*5.0f;
			// The root notices block_num reaching 0 in its own Update and runs the death sequence.
			block_root.block_num --;
			time = 0;
			step = Block.STEP.DEAD;
			// Detached so the debris no longer follows the enemy's movement.
			transform.parent = null;

			colorType = 0;

			// Coin chance in percent. IDs 19, 20, 39 and 40, which StartID can swap in at random,
			// raise it.
			int coin_per=20;

			if(block_root.ID== 19)
			{
				coin_per = 30;
			}
			if(block_root.ID== 20)
			{
				coin_per = 40;
			}
			if(block_root.ID== 39)
			{
				coin_per = 50;
			}
			if(block_root.ID== 40)
			{
				coin_per = 60;
			}
			Data.PlayEffectBlockBlack(transform.position,0f,0.3f,mySpriteRenderer.color);

			if( block_root.isbig !=0)	//大きい場合は更に破片を追加する
			{
				Data.PlayEffectBlockBlack(transform.position,0f,0.3f,mySpriteRenderer.color);
			}

			// With coin_per 20 and item level 5, the chance is 20 + 10 = 30%.
			if(Random.Range(0,100)<(coin_per + Data.sd.item[Data.i_UP_DOT]*2))
			{
				type = Block.TYPE.COIN;
				mySpriteRenderer.sprite = Data.sprites[0];
				transform.eulerAngles = new Vector3(0,0,315);
				move_vec *= 0.3f;

				// Of 1000: 0–99 gives 2 (10%), 100–199 gives 4 (10%), 200–209 gives 3 (1%), and
				// the rest stay gold (79%).
				int ra = Random.Range(0,1000);
				if(ra < 100)			//赤
				{
					colorType = 2;
				}
				else if(ra < 200)		//紫
				{
					colorType = 4;
				}
				else if(ra < 210)		//水色
				{
					colorType = 3;
				}

				// With flag 8394 set to 1, or time scale at 10 or more, a gold coin pays at once
				// and the tile resets without flying.
				if(Data.GetFlag(8394)==1 || Time.timeScale >= 10)
				{
					if( colorType == 0  && colorType == 0)
					{
						Data.getgold += block_root.CoinNum;													

						Reset();
						return true;
					}
				}

				// Purple coins become gold when is_Boss is 1.
				if(Data.eventroot.is_Boss == 1 && colorType == 4)
				{
					colorType = 0;
				}

				if(colorType == 0)
				{
					transform.localScale = new Vector3(2.0f,2.0f,2.0f);
				}
				else
				{
					transform.localScale = new Vector3(2.5f,2.5f,2.5f);
				}


				if(colorType == 2)
				{
					mySpriteRenderer.color = new Color(1,0,0,1);
				}
				else if(colorType == 3)
				{
					mySpriteRenderer.color = new Color(0,1,1,1);
				}
				else if(colorType == 4)
				{
					mySpriteRenderer.color = new Color(1,0,1,1);
				}
				else
				{
					mySpriteRenderer.color = new Color(1,1,0,1);
				}
			}


			// Feedback is limited to once per 0.15 s. The root's material is pushed above 1 and
			// BlockRoot.Update fades it back; the shake direction is set from the player's
			// rotation.
			if(Data.hit_se_interval <= 0.0f )
			{
				block_root.mySpriteRenderer.material.color = new Color(5,5,10,1);
				Data.hit_se_interval = 0.15f;
								
				Sound.PlaySe("hit_normal",-1);
				Data.QuakeCamera(0.15f);
				Data.fCameraQuakeVec = Quaternion.Euler(0,0,Data.player.transform.eulerAngles.z+90.0f)* new Vector3(1,0,0);


			}
			// BlockRoot.Move reads this flag and clears it at its end.
			block_root.isHit  = 1 ;	//当たったフラグ
			Data.AttackTime = 0.5f;
			Data.AttackNum ++;
		}

		return true;
	}
	/// <summary>
	/// Sends any tile not already DEAD into DEAD with random scatter. It gives no coin and does not
	/// change block_num.
	/// </summary>
	public bool BreakBlock()						//リミットで消える時に消えた事をブロックに伝える
	{
		if(step != Block.STEP.DEAD)
		{
			move_vec = new Vector3(Random.Range(-3f,3f),Random.Range(-3f,3f),Random.Range(0f,-5f));
			time = 0;
			colorType = 0;
			step = Block.STEP.DEAD;
		}
		return true;
	}
}
