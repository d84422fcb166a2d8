// 演出用エフェクトの呼び出し口（エフェクトは Data のプールの EffectController で出す）
using UnityEngine;
using System.Collections;

/// <summary>
/// Each method passes one game event to a Data effect call; the aura instead repeats a charge
/// effect given the object's transform, and the break effect runs Data's burst as a coroutine of
/// this object.
/// </summary>
public class EffectRoot : MonoBehaviour
{
	//戦闘クリア
	public void PlayEff_Clear()
	{
		Data.PlayEffectRnd(EFF_MOVE.ENCOUNT_END, 0, Vector3.zero, 0f, 30f, Vector3.zero);
	}

	//ボーナス取得（no はアイコンの番号）
	public void PlayEff_Bounsu(Vector3 pos, int no)
	{
		Data.PlayEffectDot(no == 423 ? EFF_MOVE.GEM_GET : EFF_MOVE.HIT_WALL, 0, pos, 0f, 2f);
	}

	//強化中のオーラ（time 秒）
	public void PlayEff_Attack(GameObject obj, float time)
	{
		StartCoroutine(Aura(obj.transform, time));
	}

	IEnumerator Aura(Transform tr, float time)
	{
		// For time 2 this emits at 0, 0.5, 1 and 1.5 seconds, and stops early once the object is
		// destroyed.
		for (float t = 0f; t < time && tr != null; t += 0.5f)
		{
			Data.PlayEffectAtt(EFF_MOVE.CHAGE, 0, tr.position, 0f, 3f, tr);
			yield return new WaitForSeconds(0.5f);
		}
	}

	//ダメージを受けた
	public void PlayEff_Damage(Vector3 pos)
	{
		Data.PlayEffectDot(EFF_MOVE.HIT_WALL, 0, pos, 0f, 1f);
	}

	//敵を破壊した
	public void PlayEff_Break(Vector3 pos)
	{
		StartCoroutine(Data.EffectSetRnd(EFF_MOVE.TYAKUTI, 0, pos, 0f, 1f, Vector3.one, 180f, 0.5f, 8, 0f, 0f));
	}
}
