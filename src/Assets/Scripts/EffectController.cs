/*
 * Runs one sprite effect from setup to teardown. A Set method (SetEffect, SetEffect_color or
 * SetChild) picks the sprite frame range, lifetime and fade times, motion values and EffFlag bits
 * for an EFF_MOVE, then activates the object in STEP.MOVE. Each frame, Update animates the frames,
 * moves, scales and rotates by the enabled flags, and runs hit tests. Player-owned effects break
 * blocks on Data.Enemy entries, enemy-owned ones damage or buff the player, and obstacle effects
 * push or redirect the player. Update fades the effect in over starttime and out over endtime,
 * then calls Reset once time passes lifetime, which restores defaults and deactivates the object.
 */
using System;
using UnityEngine;

public class EffectController : MonoBehaviour
{
	/// <summary>
	/// Sets up a follower spawned for a parent effect with USE_CHILD, copying the parent's
	/// transform and choosing a look from the parent's movetype. It ORs into flag rather than
	/// clearing it, and never sets time or starttime, so it relies on the cleared flag, zero time
	/// and zero starttime left by Reset. The NONE movetype keeps the child out of every
	/// movetype-specific branch in Update.
	/// </summary>
	public void SetChild(EffectController oya)
	{
		this.movetype = EFF_MOVE.NONE;
		Color color = Color.white;
		base.transform.position = oya.gameObject.transform.position;
		base.transform.localScale = oya.gameObject.transform.localScale;
		base.transform.localEulerAngles = oya.gameObject.transform.localEulerAngles;
		// A parent with chip_S of -1 shows an item sprite at a large scale, so its child shrinks
		// to 16% of that scale.
		if (oya.chip_S == -1)
		{
			base.transform.localScale *= 0.16f;
		}
		switch (oya.movetype)
		{
		// NORMAL4 and every movetype without its own case get frames 58 to 63 shrinking by 2 per
		// second; over the 0.4 s life the scale loses 0.8 on x and y.
		case EFF_MOVE.NORMAL4:
		default:
			this.scale_add = new Vector3(-2f, -2f, 0f);
			this.flag |= EffFlag.USE_ADD_SCL;
			color = Color.white;
			this.chip_S = 58;
			this.chip_E = 63;
			this.lifetime = 0.4f;
			this.endtime = 0.3f;
			this.alpha = 1f;
			break;
		case EFF_MOVE.NORMAL1:
		case EFF_MOVE.CHASE2:
			this.scale_add = new Vector3(-2f, -2f, 0f);
			this.flag |= EffFlag.USE_ADD_SCL;
			color = Color.white;
			this.chip_S = 32;
			this.chip_E = 39;
			this.lifetime = 0.4f;
			this.endtime = 0.3f;
			this.alpha = 1f;
			break;
		// NORMAL3 children can hit the player once and then jump to their fade-out; they grow by
		// 0.5 per second for up to 3 s.
		case EFF_MOVE.NORMAL3:
			this.flag |= (EffFlag.USE_HITEND | EffFlag.USE_HIT);
			this.scale_add = new Vector3(0.5f, 0.5f, 0f);
			this.flag |= EffFlag.USE_ADD_SCL;
			color = Color.white;
			this.chip_S = (this.chip_E = 6);
			this.lifetime = 3f;
			this.endtime = 0.3f;
			this.alpha = 1f;
			break;
		case EFF_MOVE.CHASE1:
			// Adds up to ±0.1 of jitter on x and y, and a random factor of 1 to 1.5 on the shrink
			// speed, so a trail of these children does not line up exactly.
			base.transform.position += new Vector3(UnityEngine.Random.Range(-0.1f, 0.1f), UnityEngine.Random.Range(-0.1f, 0.1f), 0f);
			base.transform.localScale = new Vector3(1f, 1f, 1f);
			this.scale_add = new Vector3(-1f, -1f, 0f);
			this.flag |= EffFlag.USE_ADD_SCL;
			this.scale_add *= UnityEngine.Random.Range(1f, 1.5f);
			color = Color.white;
			this.chip_S = 72;
			this.chip_E = 79;
			this.lifetime = (this.endtime = 0.4f);
			this.alpha = 0.8f;
			break;
		// USE_MUL_SCL reads only scale_add.x, so scale is multiplied by 1 + 5·dt each frame, about
		// e^(5·0.5), or roughly 12 times larger, by the end of the 0.5 s life.
		case EFF_MOVE.POINT1:
			this.flag |= EffFlag.USE_HIT;
			this.chip_S = (this.chip_E = 0);
			this.scale_add = new Vector3(5f, 5f, 0f);
			this.flag |= EffFlag.USE_MUL_SCL;
			this.lifetime = 0.5f;
			this.endtime = 0.1f;
			this.alpha = 1f;
			break;
		case EFF_MOVE.POINT2:
			this.flag |= (EffFlag.USE_HITEND | EffFlag.USE_HIT);
			this.lifetime = 4f;
			this.endtime = 0.3f;
			this.chip_S = 32;
			this.chip_E = 39;
			this.alpha = 1f;
			base.transform.localScale = Vector3.one * 1.5f;
			break;
		}
		base.gameObject.SetActive(true);
		this.mySpriteRenderer.enabled = true;
		// chip_S is at least 0 in every branch above, so it is always a valid frame index here;
		// the alpha from the chosen branch is applied at once with no fade-in.
		this.mySpriteRenderer.sprite = Data.eff_sprites[this.chip_S];
		this.step = EffectController.STEP.MOVE;
		color.a = this.alpha;
		this.mySpriteRenderer.color = color;
	}

	/// <summary>
	/// Sets up a block-fragment effect in the colour passed in. It flies off at a random velocity
	/// of up to 10 on each axis plus 3 units along the player's movement direction, then slows
	/// down. Like SetChild, it ORs into flag and relies on the starttime left by Reset.
	/// </summary>
	public void SetEffect_color(Vector3 pos, Vector3 rot, Vector3 scl, Color32 color)
	{
		this.movetype = EFF_MOVE.BLOCK_BLEAK;
		this.pos_add = new Vector3(UnityEngine.Random.Range(-10f, 10f), UnityEngine.Random.Range(-10f, 10f), 0f);
		this.flag |= EffFlag.USE_ADD_POS;
		// If move_vec is zero, normalized gives zero and the fragment keeps only its random
		// velocity.
		this.pos_add += Data.playercontroller.move_vec.normalized * 3f;
		this.chip_S = (this.chip_E = 110);
		this.lifetime = 1f;
		this.endtime = 0.4f;
		this.alpha = 1f;
		base.gameObject.SetActive(true);
		this.mySpriteRenderer.enabled = true;
		if (this.chip_S != -1)
		{
			this.mySpriteRenderer.sprite = Data.eff_sprites[this.chip_S];
		}
		base.transform.position = pos;
		base.transform.localScale = scl;
		base.transform.localEulerAngles = rot;
		this.step = EffectController.STEP.MOVE;
		// A pos_accele of -6 scales the speed by 1 - 6·dt each frame; Update stops the motion once
		// the speed drops below 0.2.
		this.pos_accele = -6f;
		this.flag |= EffFlag.USE_ACCELE;
		// The alpha field is not used here: the passed Color32 keeps its own alpha.
		this.mySpriteRenderer.color = color;
	}

	/// <summary>
	/// Main setup for all other effects. It clears flag, applies the per-movetype settings, then
	/// writes pos, rot and scl to the transform and sets the starting alpha. A pos_add written as
	/// (-k,0,0) and rotated by rot.z travels against the local x axis; for example, with rot.z of
	/// 90, (-2,0,0) becomes (0,-2,0). Cases that change pos, rot or scl do so on the local copies
	/// before they are applied at the end. Fields a case does not set keep their earlier values,
	/// such as alpha after Reset.
	/// </summary>
	public void SetEffect(EFF_MOVE move, int userID, Vector3 pos, Vector3 rot, Vector3 scl)
	{
		this.movetype = move;
		this.flag = EffFlag.NONE;
		// A userID of 100 marks a player-owned effect: it enables the block-breaking hit test,
		// resets the break budget and uses Enemy slot 0 as useID.
		if (userID == 100)
		{
			this.flag |= EffFlag.USE_PLAYER;
			userID = 0;
			this.breakNum = 0;
			this.breakPow = 100;
		}
		this.useID = userID;
		Color color = Color.white;
		switch (move)
		{
		case EFF_MOVE.NORMAL1:
			this.flag |= EffFlag.USE_HIT;
			scl *= 0.7f;
			this.pos_add = new Vector3(-2f, 0f, 0f);
			this.flag |= EffFlag.USE_ADD_POS;
			this.pos_add = Quaternion.Euler(0f, 0f, rot.z) * this.pos_add;
			this.lifetime = 2.5f;
			this.endtime = 0.2f;
			this.chip_S = 32;
			this.chip_E = 39;
			this.alpha = 1f;
			// With time2_max at 0.1, Update asks Data.PlayEffectCld for a child about ten times a
			// second, so roughly 25 over the 2.5 s life.
			this.time2_max = 0.1f;
			this.flag |= EffFlag.USE_CHILD;
			break;
		case EFF_MOVE.NORMAL2:
			this.flag |= EffFlag.USE_HIT;
			scl *= 0.4f;
			this.rotate_add = new Vector3(0f, 0f, 1200f);
			this.flag |= EffFlag.USE_ADD_ROT;
			this.pos_add = new Vector3(-2f, 0f, 0f);
			this.flag |= EffFlag.USE_ADD_POS;
			this.pos_add = Quaternion.Euler(0f, 0f, rot.z) * this.pos_add;
			this.lifetime = 2.5f;
			this.endtime = 0.2f;
			this.chip_S = (this.chip_E = 0);
			this.alpha = 1f;
			break;
		case EFF_MOVE.NORMAL3:
			scl *= 0.7f;
			this.pos_add = new Vector3(-4f, 0f, 0f);
			this.flag |= EffFlag.USE_ADD_POS;
			// The travel direction is random instead of following rot.z. A time2_max of 1000 keeps
			// the child timer from firing, so the child comes from the stage-edge stop in Update.
			this.pos_add = Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(0f, 360f)) * this.pos_add;
			this.lifetime = 2.5f;
			this.endtime = 0.2f;
			this.chip_S = 72;
			this.chip_E = 78;
			this.alpha = 1f;
			this.time2_max = 1000f;
			this.flag |= EffFlag.USE_CHILD;
			break;
		case EFF_MOVE.NORMAL4:
			// USE_HANSHA makes Update flip pos_add at the stage bounds, so this bolt bounces
			// around the stage for its 3.5 s.
			this.flag |= (EffFlag.USE_HANSHA | EffFlag.USE_HIT);
			this.pos_add = new Vector3(-3f, 0f, 0f);
			this.flag |= EffFlag.USE_ADD_POS;
			this.pos_add = Quaternion.Euler(0f, 0f, rot.z) * this.pos_add;
			this.lifetime = 3.5f;
			this.endtime = 0.2f;
			this.chip_S = 58;
			this.chip_E = 63;
			this.alpha = 1f;
			this.time2_max = 0.1f;
			this.flag |= EffFlag.USE_CHILD;
			break;
		case EFF_MOVE.BRAKE1:
		case EFF_MOVE.BRAKE2:
			this.flag |= (EffFlag.USE_HITEND | EffFlag.USE_HIT);
			// The speed decays by about e^(-2t): a speed of 4 falls below 0.2 after about 1.5 s,
			// then stops while the spin continues.
			this.pos_accele = -2f;
			this.flag |= EffFlag.USE_ACCELE;
			this.rotate_add = new Vector3(0f, 0f, 300f);
			this.flag |= EffFlag.USE_ADD_ROT;
			this.pos_add = new Vector3(-4f, 0f, 0f);
			this.flag |= EffFlag.USE_ADD_POS;
			// Spreads the launch direction up to 45 degrees either side of rot.z.
			this.pos_add = Quaternion.Euler(0f, 0f, rot.z + UnityEngine.Random.Range(-45f, 45f)) * this.pos_add;
			this.lifetime = 5f;
			this.endtime = 0.5f;
			this.chip_S = (this.chip_E = 5);
			this.alpha = 1f;
			if (move == EFF_MOVE.BRAKE2)
			{
				this.chip_S = 58;
				this.chip_E = 63;
			}
			break;
		case EFF_MOVE.ACCEL1:
		case EFF_MOVE.ACCEL2:
			this.flag |= (EffFlag.USE_HITEND | EffFlag.USE_HIT);
			// A positive pos_accele has no cap; the speed grows by about e^(2t), so 1 becomes
			// roughly 55 over the 2 s life.
			this.pos_accele = 2f;
			this.flag |= EffFlag.USE_ACCELE;
			this.pos_add = new Vector3(-1f, 0f, 0f);
			this.flag |= EffFlag.USE_ADD_POS;
			this.pos_add = Quaternion.Euler(0f, 0f, rot.z) * this.pos_add;
			this.scale_add = new Vector3(1f, -0.5f, 0f);
			this.flag |= EffFlag.USE_ADD_SCL;
			this.lifetime = 2f;
			this.endtime = 0.5f;
			this.chip_S = (this.chip_E = 8);
			this.alpha = 1f;
			break;
		case EFF_MOVE.ACCEL3:
			this.flag |= (EffFlag.USE_HITEND | EffFlag.USE_HIT);
			this.pos_accele = 2f;
			this.flag |= EffFlag.USE_ACCELE;
			this.pos_add = new Vector3(-1f, 0f, 0f);
			this.flag |= EffFlag.USE_ADD_POS;
			this.pos_add = Quaternion.Euler(0f, 0f, rot.z) * this.pos_add;
			this.scale_add = new Vector3(2f, 0f, 0f);
			this.flag |= EffFlag.USE_ADD_SCL;
			this.lifetime = 2f;
			this.endtime = 0.5f;
			this.chip_S = (this.chip_E = 7);
			this.alpha = 1f;
			break;
		case EFF_MOVE.LASER1:
			this.flag |= EffFlag.USE_HIT;
			scl.y *= 0.5f;
			this.scale_add = new Vector3(6f, -0.3f, 0f);
			this.flag |= EffFlag.USE_ADD_SCL;
			this.pos_add = new Vector3(-3f, 0f, 0f);
			this.flag |= EffFlag.USE_ADD_POS;
			this.pos_add = Quaternion.Euler(0f, 0f, rot.z) * this.pos_add;
			this.lifetime = 2f;
			this.endtime = 0.4f;
			// While time is below starttime, the effect fades in and the hit test in Update is
			// skipped, so this beam cannot hurt during its first 0.4 s.
			this.starttime = 0.4f;
			this.chip_S = (this.chip_E = 4);
			this.alpha = 1f;
			break;
		case EFF_MOVE.LASER2:
			this.flag |= EffFlag.USE_HIT;
			scl.y *= 0.5f;
			this.pos_accele = -2f;
			this.flag |= EffFlag.USE_ACCELE;
			// rot.z is randomised before pos_add is rotated, so the drift direction and the sprite
			// angle both use the random value.
			rot.z = UnityEngine.Random.Range(0f, 360f);
			this.scale_add = new Vector3(6f, -0.1f, 0f);
			this.flag |= EffFlag.USE_ADD_SCL;
			this.pos_add = new Vector3(0f, 2f, 0f);
			this.flag |= EffFlag.USE_ADD_POS;
			this.pos_add = Quaternion.Euler(0f, 0f, rot.z) * this.pos_add;
			this.lifetime = 3f;
			this.endtime = 0.4f;
			this.starttime = 2f;
			this.chip_S = (this.chip_E = 4);
			this.alpha = 1f;
			break;
		case EFF_MOVE.LASER3:
			// There is no USE_ADD_POS, so USE_ACCELE in Update slows scale_add instead: 30 falls
			// below 0.2 after about ln(150)/6, or 0.84 s, and then the growth stops.
			pos += Quaternion.Euler(0f, 0f, rot.z) * new Vector3(-2f, 0f, 0f);
			this.flag |= EffFlag.USE_HIT;
			this.pos_accele = -6f;
			this.flag |= EffFlag.USE_ACCELE;
			this.scale_add = new Vector3(30f, 0f, 0f);
			this.flag |= EffFlag.USE_ADD_SCL;
			this.lifetime = 1.5f;
			this.endtime = 0.4f;
			this.starttime = 0.2f;
			this.chip_S = (this.chip_E = 3);
			break;
		case EFF_MOVE.LASER4:
			pos += Quaternion.Euler(0f, 0f, rot.z) * new Vector3(-1.5f, 0f, 0f);
			this.flag |= EffFlag.USE_HIT;
			this.pos_accele = -6f;
			this.flag |= EffFlag.USE_ACCELE;
			this.scale_add = new Vector3(15f, 0f, 0f);
			this.flag |= EffFlag.USE_ADD_SCL;
			this.lifetime = 1.5f;
			this.endtime = 0.4f;
			this.starttime = 0.2f;
			this.chip_S = (this.chip_E = 2);
			this.alpha = 1f;
			break;
		case EFF_MOVE.CHASE1:
			this.flag |= EffFlag.USE_HIT;
			scl.y *= 0.5f;
			scl.x *= 0.8f;
			this.pos_add = new Vector3(4f, 0f, 0f);
			// USE_TARGET steers toward target_pos, here the player's position at spawn time; z
			// values are zeroed so the steering stays in the 2D plane.
			this.flag |= (EffFlag.USE_TARGET | EffFlag.USE_ADD_POS);
			this.pos_add = Quaternion.Euler(0f, 0f, rot.z) * this.pos_add;
			this.lifetime = 2f;
			this.endtime = 0.1f;
			this.chip_S = (this.chip_E = 11);
			this.alpha = 1f;
			this.time2_max = 0.1f;
			this.flag |= EffFlag.USE_CHILD;
			this.target_pos = Data.playercontroller.pos;
			this.target_pos.z = (this.pos_add.z = 0f);
			break;
		case EFF_MOVE.CHASE2:
			this.flag |= EffFlag.USE_HIT;
			scl.y *= 0.6f;
			scl.x *= 0.6f;
			this.pos_add = new Vector3(3f, 0f, 0f);
			this.flag |= (EffFlag.USE_TARGET | EffFlag.USE_ADD_POS);
			this.pos_add = Quaternion.Euler(0f, 0f, rot.z) * this.pos_add;
			this.lifetime = 3f;
			this.endtime = 0.1f;
			this.chip_S = (this.chip_E = 10);
			this.alpha = 1f;
			this.time2_max = 0.1f;
			this.flag |= EffFlag.USE_CHILD;
			this.target_pos = Data.playercontroller.pos;
			this.target_pos.z = (this.pos_add.z = 0f);
			break;
		case EFF_MOVE.BREATH1:
		case EFF_MOVE.BREATH2:
		case EFF_MOVE.BREATH3:
			this.flag |= EffFlag.USE_HIT;
			scl *= 0.5f;
			this.scale_add = new Vector3(4f, 4f, 0f);
			this.flag |= EffFlag.USE_ADD_SCL;
			this.pos_add = new Vector3(-4f, 0f, 0f);
			this.flag |= EffFlag.USE_ADD_POS;
			this.pos_add = Quaternion.Euler(0f, 0f, rot.z) * this.pos_add;
			this.chip_S = 41;
			this.chip_E = 46;
			this.lifetime = 0.5f;
			this.endtime = 0.2f;
			this.alpha = 1f;
			// rot.z is randomised after pos_add has been rotated, so the puff still travels along
			// the incoming direction while its sprite angle varies.
			rot.z = UnityEngine.Random.Range(0f, 360f);
			pos += new Vector3(UnityEngine.Random.Range(-0.1f, 0.1f), UnityEngine.Random.Range(-0.1f, 0.1f), 0f);
			if (move == EFF_MOVE.BREATH2)
			{
				this.pos_add *= 0.3f;
				this.scale_add *= 0.2f;
				this.alpha = 0.75f;
				this.lifetime = 1.5f;
				color = new Color32(128, byte.MaxValue, 128, byte.MaxValue);
				this.chip_S = 64;
				this.chip_E = 69;
			}
			if (move == EFF_MOVE.BREATH3)
			{
				scl *= 0.5f;
				this.pos_add *= 0.7f;
				this.scale_add *= 0.6f;
				color = new Color32(206, 169, 114, byte.MaxValue);
				this.chip_S = 64;
				this.chip_E = 69;
			}
			break;
		case EFF_MOVE.POINT1:
		case EFF_MOVE.POINT2:
			// Spawns at a random point inset 0.5 from the stage bounds, ignoring the pos passed
			// in.
			pos = new Vector3(UnityEngine.Random.Range(Data.STAGE_LEFT + 0.5f, Data.STAGE_RIGHT - 0.5f), UnityEngine.Random.Range(Data.STAGE_UP - 0.5f, Data.STAGE_DOWN + 0.5f), 0f);
			this.chip_S = (this.chip_E = 20);
			this.scale_add = new Vector3(-2f, 0f, 0f);
			// USE_MUL_SCL with x = -2 scales by 1 - 2·dt each frame, leaving about e^-2, or 13%,
			// of the doubled scale after 1 s. time2_max of 0.9 then spawns one child, built by
			// SetChild from this movetype, near the end.
			this.flag |= EffFlag.USE_MUL_SCL;
			color = new Color32(byte.MaxValue, 0, 0, 0);
			this.lifetime = 1f;
			this.endtime = 0.4f;
			this.starttime = 0.2f;
			this.alpha = 0.8f;
			rot = Vector3.zero;
			scl *= 2f;
			this.time2_max = 0.9f;
			this.flag |= EffFlag.USE_CHILD;
			break;
		case EFF_MOVE.AURA:
		case EFF_MOVE.RING2:
			this.flag |= (EffFlag.USE_ATTACTH | EffFlag.USE_HIT);
			if (move == EFF_MOVE.RING2)
			{
				this.chip_S = (this.chip_E = 12);
				this.alpha = 0.75f;
			}
			else
			{
				color = new Color32(byte.MaxValue, 128, 128, 0);
				this.chip_S = (this.chip_E = 23);
			}
			this.scale_add = new Vector3(1.35f, 0f, 0f);
			this.flag |= EffFlag.USE_MUL_SCL;
			this.lifetime = 1.2f;
			this.endtime = 0.2f;
			rot = Vector3.zero;
			// Sizes the ring from the owning enemy's width, so Data.Enemy[useID] must be set when
			// this is called; USE_ATTACTH then keeps it on that enemy each frame.
			scl = new Vector3(Data.Enemy[useID].size.x, Data.Enemy[useID].size.x, 1f) * 0.8f * scl.x;
			break;
		case EFF_MOVE.RING1:
			this.flag |= EffFlag.USE_HIT;
			this.chip_S = (this.chip_E = 13);
			this.scale_add = new Vector3(5f, 5f, 0f);
			this.flag |= EffFlag.USE_ADD_SCL;
			this.lifetime = 0.6f;
			this.endtime = 0.2f;
			this.alpha = 1f;
			break;
		case EFF_MOVE.SWORD_ATTACK:
			scl.y *= 1.5f;
			this.flag |= (EffFlag.USE_HITEND | EffFlag.USE_HIT);
			this.pos_accele = -4f;
			this.flag |= EffFlag.USE_ACCELE;
			this.pos_add = new Vector3(-14f, 0f, 0f);
			this.flag |= EffFlag.USE_ADD_POS;
			this.pos_add = Quaternion.Euler(0f, 0f, rot.z) * this.pos_add;
			this.scale_add = new Vector3(-0.6f, 4f, 0f);
			this.flag |= EffFlag.USE_ADD_SCL;
			this.lifetime = 0.4f;
			this.endtime = 0.2f;
			this.chip_S = (this.chip_E = 8);
			this.alpha = 1f;
			// breakPow scales how many blocks a player-owned effect may break per enemy; 150
			// allows 1.5 times the base budget.
			this.breakPow = 150;
			break;
		case EFF_MOVE.HEAVY_ATTACK:
			this.flag |= EffFlag.USE_HIT;
			this.chip_S = (this.chip_E = 1);
			// A negative scale mirrors the sprite, and the random x and y angles tilt it out of
			// the plane.
			scl *= -1f;
			rot.x = UnityEngine.Random.Range(-90f, 90f);
			rot.y = UnityEngine.Random.Range(-90f, 90f);
			rot.z = UnityEngine.Random.Range(-90f, 90f);
			this.rotate_add = new Vector3(0f, 0f, 1500f);
			this.flag |= EffFlag.USE_ADD_ROT;
			this.scale_add = new Vector3(15f, 15f, 0f);
			this.flag |= EffFlag.USE_ADD_SCL;
			this.lifetime = 0.5f;
			this.endtime = 0.2f;
			this.alpha = 1f;
			this.breakPow = 100;
			break;
		case EFF_MOVE.SPEAR_ATTACK:
			scl.y *= 0.8f;
			this.flag |= (EffFlag.USE_HITEND | EffFlag.USE_HIT);
			this.pos_accele = 3f;
			this.flag |= EffFlag.USE_ACCELE;
			this.pos_add = new Vector3(-6f, 0f, 0f);
			this.flag |= EffFlag.USE_ADD_POS;
			this.pos_add = Quaternion.Euler(0f, 0f, rot.z) * this.pos_add;
			this.scale_add = new Vector3(3f, -2f, 0f);
			this.flag |= EffFlag.USE_ADD_SCL;
			this.lifetime = 0.3f;
			this.endtime = 0.2f;
			this.chip_S = (this.chip_E = 8);
			this.alpha = 1f;
			this.breakPow = 100;
			break;
		case EFF_MOVE.SWORD_THROW:
			rot.z += UnityEngine.Random.Range(-90f, 90f);
			this.flag |= EffFlag.USE_HIT;
			scl *= 4f;
			this.pos_add = new Vector3(4f, 0f, 0f);
			this.flag |= (EffFlag.USE_TARGET | EffFlag.USE_ADD_POS);
			this.pos_add = Quaternion.Euler(0f, 0f, rot.z) * this.pos_add;
			this.lifetime = 1.5f;
			this.endtime = 0.1f;
			this.alpha = 1f;
			this.time2_max = 0.1f;
			this.flag |= EffFlag.USE_CHILD;
			this.target_pos = Data.PlayerTarget;
			this.target_pos.z = (this.pos_add.z = 0f);
			rot.z += 225f;
			// A chip_S of -1 stops Update from animating frames and from overwriting the equipped
			// item's sprite. USE_TARGET then turns the throw once toward the player target after
			// 0.3 s. The extra 225 degrees is kept as a fixed offset between the sprite angle and
			// the travel direction.
			this.chip_S = -1;
			this.mySpriteRenderer.material = Data.ui.material_hutuu;
			this.mySpriteRenderer.sprite = Data.item_sprites[Data.sd.equip[0]];
			break;
		case EFF_MOVE.HEAVY_THROW:
			this.flag |= (EffFlag.USE_HITEND | EffFlag.USE_HIT);
			scl *= 4f;
			this.rotate_add = new Vector3(0f, 0f, 600f);
			this.flag |= EffFlag.USE_ADD_ROT;
			this.pos_add = new Vector3(-4f, 0f, 0f);
			this.flag |= EffFlag.USE_ADD_POS;
			this.pos_add = Quaternion.Euler(0f, 0f, rot.z) * this.pos_add;
			this.lifetime = 5f;
			this.endtime = 0.5f;
			this.alpha = 1f;
			rot.z = UnityEngine.Random.Range(0f, 360f);
			this.chip_S = -1;
			this.mySpriteRenderer.sprite = Data.item_sprites[Data.sd.equip[0]];
			break;
		case EFF_MOVE.SPEAR_THROW:
			break;
		case EFF_MOVE.BORNUS_GARD:
		case EFF_MOVE.BORNUS_POWER:
		case EFF_MOVE.BORNUS_SPEED:
		case EFF_MOVE.BORNUS_SKILL:
		case EFF_MOVE.BORNUS_HEART:
			this.mySpriteRenderer.material = Data.ui.material_hutuu;
			// These pickups bounce inside the stage and slow down. starttime of 1 makes them fade
			// in and stay uncollectable for the first second, and the hit in Update grants the
			// matching bonus and jumps to the fade-out.
			this.flag |= (EffFlag.USE_HITEND | EffFlag.USE_HIT | EffFlag.USE_HANSHA);
			this.pos_accele = -2f;
			this.flag |= EffFlag.USE_ACCELE;
			this.pos_add = new Vector3(-4f, 0f, 0f);
			this.flag |= EffFlag.USE_ADD_POS;
			this.pos_add = Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(0f, 360f)) * this.pos_add;
			this.lifetime = 5f;
			this.starttime = 1f;
			this.endtime = 0.5f;
			this.alpha = 1f;
			if (move == EFF_MOVE.BORNUS_POWER)
			{
				this.chip_S = (this.chip_E = 103);
			}
			if (move == EFF_MOVE.BORNUS_GARD)
			{
				this.chip_S = (this.chip_E = 104);
			}
			if (move == EFF_MOVE.BORNUS_SPEED)
			{
				this.chip_S = (this.chip_E = 105);
			}
			if (move == EFF_MOVE.BORNUS_SKILL)
			{
				this.chip_S = (this.chip_E = 106);
			}
			if (move == EFF_MOVE.BORNUS_HEART)
			{
				this.chip_S = (this.chip_E = 107);
			}
			break;
		case EFF_MOVE.PLAYER_MAG00:
			// Rewrites movetype, so both the hit logic and the children made by SetChild treat
			// this effect as NORMAL1.
			this.movetype = EFF_MOVE.NORMAL1;
			this.flag |= EffFlag.USE_HIT;
			scl *= 1f;
			this.pos_add = new Vector3(-5f, 0f, 0f);
			this.flag |= EffFlag.USE_ADD_POS;
			this.pos_add = Quaternion.Euler(0f, 0f, rot.z) * this.pos_add;
			this.lifetime = 2.5f;
			this.endtime = 0.2f;
			this.chip_S = 32;
			this.chip_E = 39;
			this.alpha = 1f;
			this.time2_max = 0.06f;
			this.flag |= EffFlag.USE_CHILD;
			this.breakPow = 200;
			break;
		case EFF_MOVE.PLAYER_MAG01:
			scl.y *= 0.5f;
			scl *= 0.6f;
			this.flag |= EffFlag.USE_HIT;
			this.pos_add = new Vector3(-5f, 0f, 0f);
			this.flag |= EffFlag.USE_ADD_POS;
			this.pos_add = Quaternion.Euler(0f, 0f, rot.z) * this.pos_add;
			this.lifetime = 1f;
			this.endtime = 0.2f;
			this.chip_S = (this.chip_E = 0);
			this.alpha = 1f;
			this.breakPow = 50;
			break;
		case EFF_MOVE.PLAYER_MAG02:
			this.flag |= EffFlag.USE_HIT;
			scl.y *= 0.5f;
			this.scale_add = new Vector3(16f, -0.6f, 0f);
			this.flag |= EffFlag.USE_ADD_SCL;
			this.pos_add = new Vector3(-8f, 0f, 0f);
			this.flag |= EffFlag.USE_ADD_POS;
			this.pos_add = Quaternion.Euler(0f, 0f, rot.z) * this.pos_add;
			this.lifetime = 1f;
			this.endtime = 0.4f;
			this.starttime = 0.4f;
			this.chip_S = (this.chip_E = 16);
			this.alpha = 1f;
			break;
		case EFF_MOVE.PLAYER_MAG03:
			this.flag |= EffFlag.USE_HIT;
			scl *= 0.5f;
			this.scale_add = new Vector3(4f, 4f, 0f);
			this.flag |= EffFlag.USE_ADD_SCL;
			// Uses the halved scl.x, so larger effects start further back; for example, scl.x of
			// 0.5 gives a pos_add x of -4.5.
			this.pos_add = new Vector3(-4f - scl.x, 0f, 0f);
			this.flag |= EffFlag.USE_ADD_POS;
			this.pos_add = Quaternion.Euler(0f, 0f, rot.z) * this.pos_add;
			this.chip_S = 41;
			this.chip_E = 46;
			this.lifetime = 0.5f;
			this.endtime = 0.2f;
			this.alpha = 1f;
			rot.z = UnityEngine.Random.Range(0f, 360f);
			pos += new Vector3(UnityEngine.Random.Range(-0.1f, 0.1f), UnityEngine.Random.Range(-0.1f, 0.1f), 0f);
			this.breakPow = 20;
			break;
		case EFF_MOVE.PLAYER_MAG04:
			// Treated as CHASE1 from here on, so its children are CHASE1 followers.
			this.movetype = EFF_MOVE.CHASE1;
			this.flag |= EffFlag.USE_HIT;
			scl.y *= 0.75f;
			scl.x *= 1f;
			this.pos_add = new Vector3(6f, 0f, 0f);
			this.flag |= (EffFlag.USE_TARGET | EffFlag.USE_ADD_POS);
			this.pos_add = Quaternion.Euler(0f, 0f, rot.z) * this.pos_add;
			this.lifetime = 2f;
			this.endtime = 0.1f;
			this.chip_S = (this.chip_E = 11);
			this.alpha = 1f;
			this.time2_max = 0.05f;
			this.flag |= EffFlag.USE_CHILD;
			this.target_pos = Data.PlayerTarget;
			this.target_pos.z = (this.pos_add.z = 0f);
			break;
		case EFF_MOVE.ENEMY_AURA:
			this.chip_S = (this.chip_E = 24);
			this.flag |= EffFlag.USE_ATTACTH;
			this.scale_add = new Vector3(-2f, 0f, 0f);
			this.flag |= EffFlag.USE_MUL_SCL;
			color = new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, 0);
			this.lifetime = 1f;
			this.endtime = 0.4f;
			this.starttime = 0.2f;
			this.alpha = 0.8f;
			rot = Vector3.zero;
			// Has no USE_HIT, so it is purely visual; the scale is seven times the enemy size.
			scl = Data.Enemy[useID].size * 7f;
			break;
		case EFF_MOVE.TYAKUTI:
			this.scale_add = new Vector3(1f, 1f, 0f);
			this.flag |= EffFlag.USE_ADD_SCL;
			this.scale_add *= UnityEngine.Random.Range(1.5f, 2.2f);
			this.pos_add = new Vector3(UnityEngine.Random.Range(-1.2f, -0.5f), 0f, 0f);
			this.flag |= EffFlag.USE_ADD_POS;
			this.pos_add = Quaternion.Euler(0f, 0f, rot.z) * this.pos_add;
			color = new Color32(220, 210, 170, byte.MaxValue);
			this.chip_S = 64;
			this.chip_E = 69;
			// lifetime equals endtime, so the fade-out starts on the first frame and the dust
			// fades steadily for its whole life.
			this.lifetime = (this.endtime = UnityEngine.Random.Range(0.8f, 1.2f));
			this.alpha = 1f;
			break;
		case EFF_MOVE.ATTACK:
			this.lifetime = 1f;
			this.endtime = 0.1f;
			this.chip_S = (this.chip_E = 13);
			this.alpha = 0.5f;
			break;
		case EFF_MOVE.DASH_KEMURI:
			this.scale_add = new Vector3(0.5f, 0.5f, 0f);
			this.flag |= EffFlag.USE_ADD_SCL;
			this.scale_add *= UnityEngine.Random.Range(1.5f, 3f);
			color = new Color32(220, 210, 170, byte.MaxValue);
			this.chip_S = 64;
			this.chip_E = 69;
			this.lifetime = (this.endtime = 0.3f);
			this.alpha = 1f;
			break;
		case EFF_MOVE.HIT_WALL:
			this.scale_add = new Vector3(5f, 5f, 0f);
			this.flag |= EffFlag.USE_ADD_SCL;
			this.lifetime = 0.25f;
			this.endtime = 0.25f;
			this.chip_S = (this.chip_E = 19);
			this.alpha = 1f;
			break;
		case EFF_MOVE.CHAGE:
			this.scale_add = new Vector3(-20f, -20f, 0f);
			this.flag |= EffFlag.USE_ADD_SCL;
			this.lifetime = 0.5f;
			this.endtime = 0.5f;
			this.chip_S = (this.chip_E = 13);
			this.alpha = 1f;
			break;
		case EFF_MOVE.TAP:
			this.scale_add = new Vector3(2f, 2f, 0f);
			this.flag |= EffFlag.USE_ADD_SCL;
			this.lifetime = 0.25f;
			this.endtime = 0.25f;
			this.chip_S = (this.chip_E = 20);
			this.alpha = 1f;
			// Parented to the camera with world position kept, so it stays fixed on screen as the
			// camera moves.
			base.transform.SetParent(Camera.main.transform, true);
			break;
		case EFF_MOVE.ARROW:
		case EFF_MOVE.ARROW2:
			scl.x = 1f;
			this.starttime = 0f;
			this.lifetime = 0.2f;
			// With endtime 0, the fade-out branch in Update can never run, since it needs time
			// above lifetime - 0 but not above lifetime, so its division by endtime is never
			// reached.
			this.endtime = 0f;
			this.chip_S = (this.chip_E = 31);
			this.alpha = 0.2f;
			break;
		case EFF_MOVE.GOLD_GET:
			this.lifetime = 1f;
			this.endtime = 0.1f;
			this.chip_S = 48;
			this.chip_E = 57;
			this.alpha = 1f;
			// The initial pos_add aims at a point above and right of the camera; Update recomputes
			// it every frame.
			this.target_pos = Camera.main.transform.position + new Vector3(1.6f, 3.6f, 0f);
			this.pos_add = this.target_pos - pos;
			this.flag |= EffFlag.USE_ADD_POS;
			this.target_pos.z = (this.pos_add.z = 0f);
			base.transform.SetParent(Camera.main.transform, true);
			break;
		case EFF_MOVE.GEM_GET:
			this.lifetime = 1f;
			this.endtime = 0.1f;
			this.chip_S = (this.chip_E = 41);
			this.alpha = 1f;
			this.target_pos = Camera.main.transform.position + new Vector3(-1.6f, 3.6f, 0f);
			this.pos_add = this.target_pos - pos;
			this.flag |= EffFlag.USE_ADD_POS;
			this.target_pos.z = (this.pos_add.z = 0f);
			base.transform.SetParent(Camera.main.transform, true);
			break;
		case EFF_MOVE.ENCOUNT:
			this.scale_add = new Vector3(25f, 25f, 0f);
			this.flag |= EffFlag.USE_ADD_SCL;
			this.scale_add *= UnityEngine.Random.Range(1.2f, 1.6f);
			this.lifetime = 2f;
			this.endtime = 0.5f;
			this.starttime = 0.5f;
			this.chip_S = (this.chip_E = 25);
			this.alpha = 0.6f;
			// Placed 10 units in front of the camera along z, so it covers the view.
			pos = Camera.main.transform.position;
			pos.z += 10f;
			base.transform.SetParent(Camera.main.transform, true);
			break;
		case EFF_MOVE.ENCOUNT_END:
			this.scale_add = new Vector3(-30f, -30f, 0f);
			this.flag |= EffFlag.USE_ADD_SCL;
			this.lifetime = 1.5f;
			this.endtime = 1f;
			this.chip_S = (this.chip_E = 22);
			this.alpha = 1f;
			pos = Camera.main.transform.position;
			pos.z += 10f;
			base.transform.SetParent(Camera.main.transform, true);
			break;
		case EFF_MOVE.STONE:
		case EFF_MOVE.STONE_HARD:
		case EFF_MOVE.WOOD:
		case EFF_MOVE.KINOKO_FIT:
		case EFF_MOVE.KINOKO_JUMP:
		case EFF_MOVE.SABOTEN:
		case EFF_MOVE.MAHOUJIN:
		case EFF_MOVE.MAHOUJIN_DOWN:
		case EFF_MOVE.YAJIRUSI:
		case EFF_MOVE.YAJIRUSI_DOWN:
		case EFF_MOVE.POD_2:
		case EFF_MOVE.POD_1:
			this.mySpriteRenderer.material = Data.ui.material_hutuu;
			if (move == EFF_MOVE.STONE)
			{
				if (UnityEngine.Random.Range(0, 2) == 0)
				{
					this.chip_S = (this.chip_E = 80);
				}
				else
				{
					this.chip_S = (this.chip_E = 81);
				}
			}
			if (move == EFF_MOVE.STONE_HARD)
			{
				if (UnityEngine.Random.Range(0, 2) == 0)
				{
					this.chip_S = (this.chip_E = 82);
				}
				else
				{
					this.chip_S = (this.chip_E = 83);
				}
			}
			if (move == EFF_MOVE.WOOD)
			{
				this.chip_S = (this.chip_E = 84);
			}
			if (move == EFF_MOVE.KINOKO_FIT)
			{
				this.chip_S = (this.chip_E = 86);
			}
			if (move == EFF_MOVE.KINOKO_JUMP)
			{
				this.chip_S = (this.chip_E = 87);
			}
			if (move == EFF_MOVE.SABOTEN)
			{
				this.chip_S = (this.chip_E = 88);
			}
			if (move == EFF_MOVE.POD_2)
			{
				this.chip_S = (this.chip_E = 90);
			}
			if (move == EFF_MOVE.POD_1)
			{
				this.chip_S = (this.chip_E = 91);
			}
			if (move == EFF_MOVE.MAHOUJIN)
			{
				this.chip_S = (this.chip_E = 92);
			}
			if (move == EFF_MOVE.MAHOUJIN_DOWN)
			{
				this.chip_S = (this.chip_E = 93);
			}
			if (move == EFF_MOVE.YAJIRUSI)
			{
				this.chip_S = (this.chip_E = 94);
			}
			if (move == EFF_MOVE.YAJIRUSI_DOWN)
			{
				this.chip_S = (this.chip_E = 95);
			}
			// Shrinks to 60% for every obstacle except STONE_HARD and WOOD.
			if (move != EFF_MOVE.STONE_HARD && move != EFF_MOVE.WOOD)
			{
				scl *= 0.6f;
			}
			this.flag |= EffFlag.USE_OBJ;
			// A lifetime of 9998 keeps obstacles alive: Update sends time back to starttime once
			// it reaches 5000, so they last until DelEffect starts their fade.
			this.lifetime = 9998f;
			this.endtime = 0.5f;
			this.starttime = 1f;
			this.alpha = 1f;
			break;
		}
		base.gameObject.SetActive(true);
		this.mySpriteRenderer.enabled = true;
		// chip_S is -1 only for the thrown-item cases, which have already set the item sprite.
		if (this.chip_S != -1)
		{
			this.mySpriteRenderer.sprite = Data.eff_sprites[this.chip_S];
		}
		base.transform.position = pos;
		base.transform.localScale = scl;
		base.transform.localEulerAngles = rot;
		this.step = EffectController.STEP.MOVE;
		// A non-zero starttime starts the sprite fully transparent so that Update can fade it in;
		// otherwise the configured alpha shows at once.
		if (this.starttime == 0f)
		{
			color.a = this.alpha;
		}
		else
		{
			color.a = 0f;
		}
		this.mySpriteRenderer.color = color;
	}

	/// <summary>
	/// Parents the effect to tr1, keeping its world position while reparenting, then snaps it to
	/// tr1's origin.
	/// </summary>
	public void SetTransform(Transform tr1, Transform tr2)
	{
		base.transform.SetParent(tr1, true);
		base.transform.localPosition = Vector3.zero;
	}

	public void SetUserID(int userID)
	{
		this.useID = userID;
	}

	/// <summary>
	/// True when any bit of checkFlag is set in flag.
	/// </summary>
	private bool FlagC(EffFlag checkFlag)
	{
		return (this.flag & checkFlag) != EffFlag.NONE;
	}

	/// <summary>
	/// Advances one effect each frame. The child timer runs in every step, while motion, hit tests
	/// and fades run only in STEP.MOVE, in a fixed order: motion, bounds, following, homing, hit
	/// tests, then the lifetime check. The lifetime check must come last so that a hit that jumps
	/// time to the fade-out start is faded or reset in the same frame.
	/// </summary>
	private void Update()
	{
		this.time += Time.deltaTime;
		if (this.chip_S != -1)
		{
			// Plays the inclusive range from chip_S to chip_E at 30 frames per second, looping.
			// For example, with chip_S 32, chip_E 39 and time 0.5: (int)15 % 8 = 7, giving frame
			// 39.
			int frame = this.chip_S + (int)(this.time * 30f) % (this.chip_E - this.chip_S + 1);
			this.mySpriteRenderer.sprite = Data.eff_sprites[frame];
		}
		if (this.FlagC(EffFlag.USE_CHILD))
		{
			this.time2 += Time.deltaTime;
			// time2 counts toward time2_max and restarts after each spawn; Data.PlayEffectCld
			// receives this effect as the parent for SetChild.
			if (this.time2 > this.time2_max)
			{
				Data.PlayEffectCld(this);
				this.time2 = 0f;
			}
		}
		switch (this.step)
		{
		case EffectController.STEP.NOACTIVE:
			break;
		case EffectController.STEP.DELAY:
			// Keeps the renderer hidden until delay has passed, then restarts time at 0 so the
			// lifetime counts from when the effect appears.
			if (this.time > this.delay)
			{
				this.mySpriteRenderer.enabled = true;
				this.time = 0f;
				this.step = EffectController.STEP.MOVE;
			}
			break;
		case EffectController.STEP.MOVE:
			if (this.FlagC(EffFlag.USE_ADD_SCL))
			{
				base.transform.localScale += this.scale_add * Time.deltaTime;
			}
			if (this.FlagC(EffFlag.USE_ADD_POS))
			{
				base.transform.position += this.pos_add * Time.deltaTime;
			}
			if (this.FlagC(EffFlag.USE_ADD_ROT))
			{
				base.transform.eulerAngles += this.rotate_add * Time.deltaTime;
			}
			if (this.FlagC(EffFlag.USE_MUL_SCL))
			{
				// Grows or shrinks by a rate relative to the current size, using only scale_add.x;
				// a negative x above -1/dt shrinks the scale without flipping it.
				base.transform.localScale *= 1f + this.scale_add.x * Time.deltaTime;
			}
			if (this.FlagC(EffFlag.USE_ACCELE))
			{
				// Acceleration applies to pos_add when the effect moves, and otherwise to
				// scale_add. Only a slowing effect stops: once the squared size drops below 0.04,
				// a speed of 0.2, the vector is zeroed and USE_ACCELE is cleared.
				if (this.FlagC(EffFlag.USE_ADD_POS))
				{
					this.pos_add *= 1f + this.pos_accele * Time.deltaTime;
					if (this.pos_accele < 0f && this.pos_add.sqrMagnitude < 0.04f)
					{
						this.pos_add = Vector3.zero;
						this.flag &= ~EffFlag.USE_ACCELE;
					}
				}
				else if (this.FlagC(EffFlag.USE_ADD_SCL))
				{
					this.scale_add *= 1f + this.pos_accele * Time.deltaTime;
					if (this.pos_accele < 0f && this.scale_add.sqrMagnitude < 0.04f)
					{
						this.scale_add = Vector3.zero;
						this.flag &= ~EffFlag.USE_ACCELE;
					}
				}
			}
			if (this.FlagC(EffFlag.USE_HANSHA))
			{
				Vector3 position = base.transform.position;
				int signX = 1;
				int signY = 1;
				// Clamps the effect 0.2 inside each stage edge and negates the matching velocity
				// component. The round trip through Vector2 also sets pos_add.z to zero.
				if (position.y > Data.STAGE_UP - 0.2f)
				{
					signY = -1;
					position.y = Data.STAGE_UP - 0.2f;
				}
				if (position.y < Data.STAGE_DOWN + 0.2f)
				{
					signY = -1;
					position.y = Data.STAGE_DOWN + 0.2f;
				}
				if (position.x > Data.STAGE_RIGHT - 0.2f)
				{
					signX = -1;
					position.x = Data.STAGE_RIGHT - 0.2f;
				}
				if (position.x < Data.STAGE_LEFT + 0.2f)
				{
					signX = -1;
					position.x = Data.STAGE_LEFT + 0.2f;
				}
				if (signX == -1 || signY == -1)
				{
					Vector2 velocity = this.pos_add;
					velocity.x *= signX;
					velocity.y *= signY;
					this.pos_add = velocity;
					base.transform.position = position;
				}
			}
			// A NORMAL3 shot that reaches the stage edge stops, jumps to its fade-out, spawns
			// exactly one child there and clears USE_CHILD so that the spawn cannot repeat.
			if (this.movetype == EFF_MOVE.NORMAL3 && this.FlagC(EffFlag.USE_CHILD))
			{
				Vector3 position = base.transform.position;
				bool hitEdge = false;
				if (position.y > Data.STAGE_UP - 0.2f)
				{
					hitEdge = true;
					position.y = Data.STAGE_UP - 0.2f;
				}
				if (position.y < Data.STAGE_DOWN + 0.2f)
				{
					hitEdge = true;
					position.y = Data.STAGE_DOWN + 0.2f;
				}
				if (position.x > Data.STAGE_RIGHT - 0.2f)
				{
					hitEdge = true;
					position.x = Data.STAGE_RIGHT - 0.2f;
				}
				if (position.x < Data.STAGE_LEFT + 0.2f)
				{
					hitEdge = true;
					position.x = Data.STAGE_LEFT + 0.2f;
				}
				if (hitEdge)
				{
					this.pos_add = Vector3.zero;
					this.time = this.lifetime - this.endtime;
					Data.PlayEffectCld(this);
					this.flag &= ~EffFlag.USE_CHILD;
					base.transform.position = position;
				}
			}
			// The Unity null check skips following once the owning enemy or its GameObject has
			// been destroyed; the effect then stays where it last was.
			if (this.FlagC(EffFlag.USE_ATTACTH) && Data.Enemy[this.useID] && Data.Enemy[this.useID].gameObject)
			{
				base.transform.position = Data.Enemy[this.useID].gameObject.transform.position;
			}
			if (this.movetype == EFF_MOVE.GOLD_GET || this.movetype == EFF_MOVE.GEM_GET)
			{
				// The screen offset is scaled by the camera distance, where z / -4 is 1 at z = -4,
				// and the speed grows with distance and age. For example, a distance of 2 at time
				// 0.5 gives 4·2·0.5 + 1 = 5 units per second.
				this.target_pos = Camera.main.transform.position + new Vector3((this.movetype == EFF_MOVE.GEM_GET) ? -1.6f : 1.6f, 3.6f, 0f) * (Camera.main.transform.position.z / -4f);
				Vector3 toTarget = this.target_pos - base.transform.position;
				toTarget.z = 0f;
				float distance = toTarget.magnitude;
				this.pos_add = toTarget.normalized * (4f * distance * this.time + 1f);
			}
			if (this.FlagC(EffFlag.USE_TARGET))
			{
				if (this.chip_S != -1)
				{
					Vector3 toTarget = this.target_pos - base.transform.position;
					float targetAngle = Mathf.Atan2(toTarget.y, toTarget.x) * Mathf.Rad2Deg;
					// The blend factor 25·dt·time grows with age, so a young effect turns slowly
					// and an older one snaps toward the target. pos_add keeps its speed and only
					// changes direction; homing stops within 1 unit of the target.
					float angle = Mathf.LerpAngle(base.transform.eulerAngles.z, targetAngle, 5f * Time.deltaTime * 5f * this.time);
					base.transform.eulerAngles = new Vector3(0f, 0f, angle);
					this.pos_add = Quaternion.Euler(0f, 0f, angle) * new Vector3(this.pos_add.magnitude, 0f, 0f);
					if (toTarget.sqrMagnitude < 1f)
					{
						this.flag &= ~EffFlag.USE_TARGET;
					}
				}
				else if (this.time > 0.3f)
				{
					Vector3 toTarget = this.target_pos - base.transform.position;
					float angle = Mathf.Atan2(toTarget.y, toTarget.x) * Mathf.Rad2Deg;
					base.transform.eulerAngles = new Vector3(0f, 0f, angle + 225f);
					this.pos_add = Quaternion.Euler(0f, 0f, angle) * new Vector3(this.pos_add.magnitude, 0f, 0f) * 2f;
					this.flag &= ~EffFlag.USE_TARGET;
				}
			}
			// In STATE.EVENT_1, no hit tests run.
			if (Data.is_state != STATE.EVENT_1)
			{
				if (this.FlagC(EffFlag.USE_PLAYER))
				{
					if (this.FlagC(EffFlag.USE_HIT))
					{
						// Player-owned effects retarget Data.PlayerTarget every frame. The hit
						// size comes from the world x scale and is cut to 30% for thrown items.
						this.target_pos = Data.PlayerTarget;
						float hitRadius = 0.1f + base.transform.lossyScale.x * 0.35f;
						if (this.chip_S == -1)
						{
							hitRadius *= 0.3f;
						}
						for (int i = 0; i < Data.nEnemyCountMAX; i++)
						{
							if (Data.Enemy[i] != null)
							{
								// The break budget per enemy is BleakNumMax·breakPow/100 + 10 in
								// integer maths; for example, 20·150/100 + 10 = 40. breakNum
								// totals blocks broken across every enemy, and each BlockBreak
								// call receives only the budget that remains.
								int breakLimit = Data.Enemy[i].BleakNumMax * this.breakPow / 100 + 10;
								if (breakLimit > this.breakNum)
								{
									Vector3 offset = base.transform.position - Data.Enemy[i].gameObject.transform.position;
									// A box test against the enemy's size widened by the effect
									// radius decides whether BlockBreak is worth calling.
									if (Mathf.Abs(offset.x) < hitRadius + Data.Enemy[i].size.x * 0.6f && Mathf.Abs(offset.y) < hitRadius + Data.Enemy[i].size.y * 0.6f)
									{
										this.breakNum += Data.Enemy[i].BlockBreak(base.transform.position, hitRadius, breakLimit - this.breakNum);
									}
								}
							}
						}
					}
				}
				else if (this.FlagC(EffFlag.USE_HIT) && this.time >= this.starttime)
				{
					// An enemy effect whose owner is gone loses its hit, since damage is read from
					// that owner. While muteki_time is above zero, the hit is held and retried on
					// later frames.
					if (!Data.Enemy[this.useID])
					{
						this.flag &= ~EffFlag.USE_HIT;
					}
					else if (Data.playercontroller.muteki_time <= 0f)
					{
						if (this.movetype >= EFF_MOVE.LASER1 && this.movetype <= EFF_MOVE.LASER4)
						{
							// Lasers hit along a segment on their local x axis, with half-length
							// of 0.3 times localScale.x; the player is hit when its distance to
							// the segment is below 0.1 + 0.7 times the world y scale.
							Vector2 v = Quaternion.Euler(0f, 0f, base.transform.eulerAngles.z) * new Vector3(base.transform.localScale.x * 0.3f, 0f, 0f);
							if (0.1f + base.transform.lossyScale.y * 0.7f > Data.LineDistance((Vector2)base.transform.position + v, (Vector2)base.transform.position - v, Data.playercontroller.pos))
							{
								Data.playercontroller.damage(Data.Enemy[this.useID].DamageNum);
								this.flag &= ~EffFlag.USE_HIT;
							}
						}
						else
						{
							float hitRadius = 0.1f + base.transform.lossyScale.x * 0.35f;
							Vector3 toPlayer = Data.playercontroller.pos - base.transform.position;
							// The cheap box test with a z limit of 1 runs before the exact circle
							// test.
							if (Mathf.Abs(toPlayer.x) < hitRadius && Mathf.Abs(toPlayer.y) < hitRadius && Mathf.Abs(toPlayer.z) < 1f && toPlayer.sqrMagnitude < hitRadius * hitRadius)
							{
								if (this.movetype == EFF_MOVE.BORNUS_GARD)
								{
									Data.effectroot.PlayEff_Bounsu(Data.playercontroller.pos, 422);
									Data.playercontroller.PowUpTime = 5f;
									Data.playercontroller.PowUpType = 1;
									Data.effectroot.PlayEff_Attack(Data.playercontroller.gameObject, 5f);
								}
								else if (this.movetype == EFF_MOVE.BORNUS_POWER)
								{
									Data.effectroot.PlayEff_Bounsu(Data.playercontroller.pos, 420);
									Data.playercontroller.PowUpTime = 5f;
									Data.playercontroller.PowUpType = 2;
									Data.effectroot.PlayEff_Attack(Data.playercontroller.gameObject, 5f);
								}
								else if (this.movetype == EFF_MOVE.BORNUS_SPEED)
								{
									Data.effectroot.PlayEff_Bounsu(Data.playercontroller.pos, 421);
									Data.playercontroller.PowUpTime = 5f;
									Data.playercontroller.PowUpType = 3;
									Data.effectroot.PlayEff_Attack(Data.playercontroller.gameObject, 5f);
								}
								else if (this.movetype != EFF_MOVE.BORNUS_SKILL)
								{
									if (this.movetype == EFF_MOVE.BORNUS_HEART)
									{
										Data.effectroot.PlayEff_Bounsu(Data.playercontroller.pos, 423);
										Data.AddHp(10);
									}
									else
									{
										Data.playercontroller.damage(Data.Enemy[this.useID].DamageNum);
										// Camera shake follows the projectile's travel direction;
										// a stopped projectile leaves the previous shake vector
										// unchanged.
										if (this.pos_add.normalized != Vector3.zero)
										{
											Data.fCameraQuakeVec = this.pos_add.normalized;
										}
									}
								}
								if (this.FlagC(EffFlag.USE_HITEND))
								{
									this.time = this.lifetime - this.endtime;
								}
								// Clearing USE_HIT limits each enemy effect to one successful hit.
								this.flag &= ~EffFlag.USE_HIT;
							}
						}
					}
				}
			}
			// Obstacles react only between starttime and the start of their fade-out, using a
			// square test with half-width 0.1 + 0.4 times the world x scale.
			if (this.FlagC(EffFlag.USE_OBJ) && this.time >= this.starttime && this.time < this.lifetime - this.endtime)
			{
				float hitRadius = 0.1f + base.transform.lossyScale.x * 0.4f;
				Vector3 toPlayer = Data.playercontroller.pos - base.transform.position;
				if (Mathf.Abs(toPlayer.x) < hitRadius && Mathf.Abs(toPlayer.y) < hitRadius && Mathf.Abs(toPlayer.z) < 1f)
				{
					switch (this.movetype)
					{
					case EFF_MOVE.STONE:
					case EFF_MOVE.STONE_HARD:
					case EFF_MOVE.WOOD:
					case EFF_MOVE.KINOKO_FIT:
					case EFF_MOVE.SABOTEN:
					case EFF_MOVE.POD_2:
					case EFF_MOVE.POD_1:
					{
						// Marks the axis the player mostly overlaps on, then pushes the player
						// 0.25 units straight away from the obstacle.
						if (Mathf.Abs(toPlayer.x) > Mathf.Abs(toPlayer.y))
						{
							Data.playercontroller.isHitX = -1;
						}
						else
						{
							Data.playercontroller.isHitY = -1;
						}
						Vector3 pushDir = (Data.playercontroller.pos - base.transform.position).normalized;
						pushDir.z = 0f;
						Data.player.transform.position += pushDir * 0.25f;
						if (this.movetype == EFF_MOVE.SABOTEN)
						{
							Data.playercontroller.damage(0);
							this.flag &= ~EffFlag.USE_HIT;
						}
						if (this.movetype == EFF_MOVE.KINOKO_FIT)
						{
							// Bounces the player away at 1.25 times their current speed through
							// force_vec; their move_vec ends the frame at zero.
							Data.playercontroller.force_vec = pushDir.normalized * Data.playercontroller.move_vec.magnitude * 1.25f;
							Data.playercontroller.move_vec = Data.playercontroller.move_vec * 0.5f;
						}
						// POD_1, POD_2 and STONE break on contact by jumping to their fade-out.
						if (this.movetype == EFF_MOVE.POD_2 || this.movetype == EFF_MOVE.POD_1)
						{
							this.time = this.lifetime - this.endtime;
						}
						if (this.movetype == EFF_MOVE.STONE)
						{
							this.time = this.lifetime - this.endtime;
						}
						if (this.movetype == EFF_MOVE.KINOKO_FIT)
						{
							Data.playercontroller.move_vec = Vector3.zero;
						}
						break;
					}
					case EFF_MOVE.MAHOUJIN:
					case EFF_MOVE.MAHOUJIN_DOWN:
					case EFF_MOVE.YAJIRUSI:
					case EFF_MOVE.YAJIRUSI_DOWN:
						if (this.movetype == EFF_MOVE.MAHOUJIN)
						{
							// Pads rewrite the player's velocity: full speed along the current
							// direction, 30% of it, a fixed 15 along the pad's facing plus 180
							// degrees, or a stop. Resetting time each frame keeps a touched pad
							// from ageing.
							Data.playercontroller.move_vec = Data.playercontroller.move_vec.normalized * Data.playercontroller.speed;
						}
						if (this.movetype == EFF_MOVE.MAHOUJIN_DOWN)
						{
							Data.playercontroller.move_vec *= 0.3f;
						}
						if (this.movetype == EFF_MOVE.YAJIRUSI)
						{
							Data.playercontroller.move_vec = Quaternion.Euler(0f, 0f, base.transform.localEulerAngles.z + 180f) * new Vector3(15f, 0f, 0f);
						}
						if (this.movetype == EFF_MOVE.YAJIRUSI_DOWN)
						{
							Data.playercontroller.move_vec = Vector3.zero;
						}
						this.time = 0f;
						break;
					}
				}
				// Keeps long-lived obstacles below their 9998 lifetime. After a DelEffect, time
				// sits at lifetime - endtime, which fails this range test, so the fade-out can
				// proceed.
				if (this.time >= 5000f && this.time < this.lifetime - this.endtime)
				{
					this.time = this.starttime;
				}
			}
			// The fade-out scales alpha by the remaining fraction; for example, with lifetime 2.5,
			// endtime 0.2 and time 2.4, alpha becomes half. The fade-in scales it by time /
			// starttime.
			if (this.time > this.lifetime)
			{
				this.Reset();
			}
			else if (this.time > this.lifetime - this.endtime)
			{
				this.mySpriteRenderer.color = new Color(this.mySpriteRenderer.color.r, this.mySpriteRenderer.color.g, this.mySpriteRenderer.color.b, this.alpha * (this.lifetime - this.time) / this.endtime);
			}
			else if (this.time < this.starttime)
			{
				this.mySpriteRenderer.color = new Color(this.mySpriteRenderer.color.r, this.mySpriteRenderer.color.g, this.mySpriteRenderer.color.b, this.alpha * this.time / this.starttime);
			}
			break;
		case EffectController.STEP.DEAD:
			// The DEAD step drifts by move_vec and resets after one second.
			base.transform.position += this.move_vec * Time.deltaTime;
			if (this.time > 1f)
			{
				this.Reset();
			}
			break;
		}
	}

	/// <summary>
	/// Ends an effect early by moving time to the start of its fade-out; it has no effect on an
	/// effect that is already fading.
	/// </summary>
	public void DelEffect()
	{
		if (this.time < this.lifetime - this.endtime)
		{
			this.time = this.lifetime - this.endtime;
		}
	}

	/// <summary>
	/// Returns the effect to its idle state: no parent, no flags, zeroed timers, large scale, frame
	/// 0, the default material, and the object deactivated. It fetches the SpriteRenderer on first
	/// use, which the Set methods need.
	/// </summary>
	public void Reset()
	{
		if (this.mySpriteRenderer == null)
		{
			this.mySpriteRenderer = base.GetComponent<SpriteRenderer>();
			this.mySpriteRenderer.enabled = false;
		}
		base.transform.localScale = new Vector3(20f, 20f, 1f);
		base.transform.eulerAngles = new Vector3(0f, 0f, 0f);
		this.time = 0f;
		base.transform.parent = null;
		this.chip_S = 0;
		this.alpha = 1f;
		this.lifetime = 1f;
		this.endtime = 0.5f;
		this.starttime = 0f;
		this.time2 = 0f;
		this.flag = EffFlag.NONE;
		base.gameObject.SetActive(false);
		this.mySpriteRenderer.enabled = false;
		this.mySpriteRenderer.sprite = Data.eff_sprites[0];
		this.mySpriteRenderer.material = Data.ui.material_kasan;
	}

	public void Active(bool isactive)
	{
		base.gameObject.SetActive(isactive);
	}

	/// <summary>
	/// Index into Data.Enemy of the owning enemy, used for damage, following and size.
	/// </summary>
	public int useID;

	/// <summary>
	/// Blocks broken so far by a player-owned effect, counted against the per-enemy limit in
	/// Update.
	/// </summary>
	public int breakNum;

	/// <summary>
	/// The EFF_MOVE chosen at setup. It can differ from the one requested, as with the PLAYER_MAG
	/// cases, and SetChild reads it from the parent.
	/// </summary>
	public EFF_MOVE movetype = EFF_MOVE.NONE;

	public int breakPow = 100;

	/// <summary>
	/// First frame index into Data.eff_sprites; -1 means the sprite is set elsewhere and is not
	/// animated.
	/// </summary>
	public int chip_S;

	/// <summary>
	/// Last frame index, inclusive; must not be below chip_S, or the frame modulus breaks.
	/// </summary>
	public int chip_E;

	public SpriteRenderer mySpriteRenderer;

	public EffectController.STEP step = EffectController.STEP.NOACTIVE;

	/// <summary>
	/// Seconds since the effect started moving; hits and obstacles move it forward to skip to the
	/// fade-out.
	/// </summary>
	public float time;

	/// <summary>
	/// Seconds since the last child spawn; compared with time2_max.
	/// </summary>
	public float time2;

	public float delay;

	/// <summary>
	/// Total life in seconds; the last endtime seconds fade out and the first starttime seconds
	/// fade in.
	/// </summary>
	private float lifetime = 1f;

	private float endtime = 1f;

	private float starttime = 1f;

	private float alpha = 1f;

	/// <summary>
	/// EffFlag bits chosen at setup that select which motion and hit code Update runs; some are
	/// cleared in Update once used.
	/// </summary>
	private EffFlag flag;

	private float time2_max;

	/// <summary>
	/// Relative change per second applied to pos_add, or to scale_add when the effect does not
	/// move; negative values slow down and stop at a speed of 0.2.
	/// </summary>
	private float pos_accele;

	private Vector3 target_pos = Vector3.zero;

	private Vector3 scale_add = Vector3.zero;

	private Vector3 rotate_add = Vector3.zero;

	/// <summary>
	/// Velocity in world units per second, applied while USE_ADD_POS is set.
	/// </summary>
	private Vector3 pos_add = Vector3.zero;

	private Vector3 move_vec = Vector3.zero;

	private Color color_to;

	/// <summary>
	/// NOACTIVE does nothing in Update; DELAY waits for delay; MOVE runs the effect; DEAD drifts
	/// and then resets.
	/// </summary>
	public enum STEP
	{
		NOACTIVE = -1,
		DELAY,
		MOVE,
		DEAD
	}
}
