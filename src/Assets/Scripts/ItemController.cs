/*
 * Draws one item slot: a base frame, an icon, and a gauge whose sprite, fill and draw order come
 * from the item's owned count in Data.sd.item and the thresholds in Data.EQ_EXP. SetItem has to
 * run first, because it caches the Button and Image references every other method relies on.
 * SetGage and SetGage2 animate the fill through iTween, which reports values back through
 * UpdateBar. SetItem can also store this slot in the shared Data.now_item.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemController : MonoBehaviour
{
	private Button b_base;		//ボタン

	private Image i_base;		//ベース
	private Image i_icon;		//アイコン
	private Image i_gage;		//熟練度ゲージ
	public int item_no;			//itemID
	
	void Awake()
	{
	}
	
	void Update()
	{
	}
	
	public void Button_Active(bool active)
	{
		b_base.interactable = active;
		if (active)
		{
			i_icon.color = Color.white;
			i_gage.color = Color.white;
		}
		else
		{
			i_icon.color = Color.gray;
			i_gage.color = Color.white;
		}
	}
	
	public void SetBaseSprite(int no)
	{
		i_base.sprite = Data.item_sprites[no];
	}

	public void SetItem(int itemID,int type = 0)		//0.売値付き		////1.売値なし			//2.売値付きだけど値段は違う
	{
		//i_baseを取得してなかったら取得する
		if (i_base == null)
		{
			// i_base is null only before the first call, so the component and child lookups run
			// once, and item_no is zeroed only then.
			b_base = GetComponent<Button>();
			i_base = GetComponent<Image>();
			i_gage = transform.FindChild("gauge").GetComponent<Image>();
			i_icon = transform.FindChild("icon").GetComponent<Image>();
			item_no = 0;
		}

		i_gage.color = Color.white;
		i_base.color = Color.white;
		
		//指定したアイテムをアイコンにセットする
		if (itemID != -1)
		{
			// Passing -1 redraws whatever item is already shown, which is item 0 if none was set
			// yet.
			item_no = itemID;
		}

		i_icon.sprite = Data.item_sprites[item_no];

		//デフォルトではベースは零度
		i_base.sprite = Data.item_sprites[0];

		//所持数を調べる
		byte num = Data.sd.item[item_no];
		if (type == 0 || type == 2)
		{
			int v = 0;

			i_gage.enabled = true;
		
			// Items below i_STR1 walk the running sums of EQ_EXP: a count below a sum picks stage
			// v, and a count exactly on it picks v+1. If the first entries were 3 and 5, a count
			// of 0 gives v 0, and counts of 3 and 4 both give v 1. A count past all five sums
			// leaves v at 5.
			if (item_no < Data.i_STR1)
			{
				byte f = 0;
				for (; v < 5; v++)
				{
					f += Data.EQ_EXP [v];

					//武器の鍛練値
					if (num < f)
					{
						i_gage.sprite = Data.item_sprites[v];
						break;
					}
					if (num == f)
					{
						i_gage.sprite = Data.item_sprites[v + 1];
						v++;
						break;
					}
				}

			} else {
				//武器以外は1～10まで上がる
				v = num;
				i_gage.sprite = Data.item_sprites [1];
			}//ここまで武器の鍛練値

			// Stage 0 greys the item out as not obtained, but a count of exactly 1 is still shown.
			// For items at or above i_STR1, v is the count itself, so only a count of 0 is hidden.
			if (v == 0 && Data.sd.item [item_no] != 1)
			{
				//入手出来なかったのでアイテムが選択出来なくする処理を入れる。
				if (b_base != null)
				{
					b_base.interactable = false;			//押せなくする
				}

				i_icon.color = new Color(0, 0, 0);			//真っ暗にする
				i_base.color = new Color(0.6f, 0.6f, 0.6f);	//真っ暗にする
				i_gage.enabled = false;						//鍛錬値を出さない

				i_icon.gameObject.SetActive(true);
				i_gage.gameObject.SetActive(false);

			} else {
				if (b_base != null)
				{
					b_base.interactable = true;
				}
				i_icon.color = Color.white;
				i_base.color = Color.white;
				
				i_gage.enabled = true;

				i_icon.gameObject.SetActive(true);
				i_gage.gameObject.SetActive(true);
			}
			
			
			
			if (Data.csv_item [item_no].TYPE == 100)
			{
				b_base.interactable = true;			//Info専用の処理
			}
		}

		if (type == 1)
		{
			if (b_base != null)
			{
				b_base.interactable = false;			//押せなくする
			}
				
			i_base.sprite = Data.item_sprites[0];
			i_icon.color = Color.white;
			i_gage.enabled = false;					//鍛錬値を出さない
		}
		
		//ゲージの処理を行う
		i_gage.fillAmount = GetGageFloat (num);
		
		
		//超越化
		if (item_no >= Data.i_STR1)
		{
			// At or above i_STR1, the fill from GetGageFloat is replaced: empty at a count of 0,
			// full otherwise.
			if (num == 0)
			{
				i_gage.fillAmount = 0;
			} else {
				i_gage.fillAmount = 1;
			}
			
			if (type != 1)
			{
				// The frame follows the ones digit for counts 1 to 9 and the tens digit for 10 to
				// 99. So a count of 23 takes sprite 39 and a gauge sprite of 6 + 3 = 9, while a
				// count of 5 takes sprite 59 and hides the gauge.
				if (num == 1 || num / 10 == 1)
				{
					i_base.sprite = Data.item_sprites[38];
				}
				if (num == 2 || num / 10 == 2)
				{
					i_base.sprite = Data.item_sprites[39];
				}
				if (num == 3 || num / 10 == 3)
				{
					i_base.sprite = Data.item_sprites[40];
				}
				if (num == 4 || num / 10 == 4)
				{
					i_base.sprite = Data.item_sprites[41];
				}
				if (num == 5 || num / 10 == 5)
				{
					i_base.sprite = Data.item_sprites[59];
				}
				if (num == 6 || num / 10 == 6)
				{
					i_base.sprite = Data.item_sprites[60];
				}
				if (num == 7 || num / 10 == 7)
				{
					i_base.sprite = Data.item_sprites[61];
				}
				if (num == 8 || num / 10 == 8)
				{
					i_base.sprite = Data.item_sprites[62];
				}
				if (num == 9 || num / 10 == 9)
				{
					i_base.sprite = Data.item_sprites[80];
				}

				//10以上は10になる
				if (num >= 10)
				{
					i_gage.sprite = Data.item_sprites[6 + (num % 10)];
				} else {
					i_gage.enabled = false;
				}
			}
			
			i_gage.transform.SetSiblingIndex(1);
		} else {
			bool at_cap = false;
			
			// An item of a listed TYPE is capped once its count reaches EQ_EXP2 at 1 plus the
			// count of its matching limit item (i_LB_WS for TYPE 0, i_LB_WB for TYPE 1, and so
			// on). Any other TYPE never caps.
			if (Data.csv_item [item_no].TYPE == 0 && Data.sd.item [item_no] >= Data.EQ_EXP2 [1 + Data.sd.item [Data.i_LB_WS]])
			{
				at_cap = true;
			}
			if (Data.csv_item [item_no].TYPE == 1 && Data.sd.item [item_no] >= Data.EQ_EXP2 [1 + Data.sd.item [Data.i_LB_WB]])
			{
				at_cap = true;
			}
			if (Data.csv_item [item_no].TYPE == 2 && Data.sd.item [item_no] >= Data.EQ_EXP2 [1 + Data.sd.item [Data.i_LB_WL]])
			{
				at_cap = true;
			}
			if (Data.csv_item [item_no].TYPE == 3 && Data.sd.item [item_no] >= Data.EQ_EXP2 [1 + Data.sd.item [Data.i_LB_WR]])
			{
				at_cap = true;
			}
			if (Data.csv_item [item_no].TYPE == 10 && Data.sd.item [item_no] >= Data.EQ_EXP2 [1 + Data.sd.item [Data.i_LB_A1]])
			{
				at_cap = true;
			}
			if (Data.csv_item [item_no].TYPE == 11 && Data.sd.item [item_no] >= Data.EQ_EXP2 [1 + Data.sd.item [Data.i_LB_A2]])
			{
				at_cap = true;
			}
			if (Data.csv_item [item_no].TYPE == 20 && Data.sd.item [item_no] >= Data.EQ_EXP2 [1 + Data.sd.item [Data.i_LB_H1]])
			{
				at_cap = true;
			}
			if (Data.csv_item [item_no].TYPE == 21 && Data.sd.item [item_no] >= Data.EQ_EXP2 [1 + Data.sd.item [Data.i_LB_H2]])
			{
				at_cap = true;
			}

			// A count of exactly 1 gets its own gauge sprite and a full fill, and skips the
			// equipped check.
			if (Data.sd.item [item_no] == 1)
			{
				i_gage.sprite = Data.item_sprites [19];
				i_gage.fillAmount = 1;
				//手動でSortする
				i_gage.transform.SetSiblingIndex (1);
				
			} else {
				
				//初期装備をつけていたら優先的に表示する
				bool equipped = false;
				if (type == 0)
				{
					// Only rows of type 0 check the three equip slots. A match also stores this
					// slot in Data.now_item, so the last matching slot drawn wins.
					if (item_no == Data.sd.equip [0] || item_no == Data.sd.equip [1] || item_no == Data.sd.equip [2])
					{
						i_gage.sprite = Data.item_sprites [20];
						
						i_gage.transform.SetSiblingIndex (1);
						Data.now_item = this;
							
						equipped = true;
					}
				}
				
				if (!equipped)
				{
					i_gage.transform.SetSiblingIndex (0);
				}
			}

			if (at_cap)
			{
				i_gage.fillAmount = 1;
				i_base.sprite = Data.item_sprites [16];
			}
		}
	}

	public void SetGage(byte to)
	{
		// The slot rises 40 units over 0.4 s, fills toward the target from 0.4 to 1.2 s, then
		// drops back from 1.2 to 1.6 s; the delays are what chain the three tweens.
		iTween.MoveAdd(gameObject, iTween.Hash("y", 40.0f, "time", 0.4f, "easetype", iTween.EaseType.easeInOutQuad));

		iTween.ValueTo(gameObject, 
		               iTween.Hash("from", i_gage.fillAmount, "to", GetGageFloat(to), "delay",0.4f, "time", 0.8f, "onupdate", "UpdateBar", "easetype", iTween.EaseType.easeInOutQuad));

		iTween.MoveAdd(gameObject, iTween.Hash("y", -40.0f, "time", 0.4f, "delay",1.2f, "easetype", iTween.EaseType.easeInOutQuad));
	}

	public void SetGage2()
	{
		iTween.MoveAdd(gameObject, iTween.Hash("y", 40.0f, "time", 0.4f, "easetype", iTween.EaseType.easeInOutQuad));
		
		iTween.ValueTo(gameObject, 
		               iTween.Hash("from", i_gage.fillAmount, "to", 1, "delay",0.4f, "time", 0.8f, "onupdate", "UpdateBar", "easetype", iTween.EaseType.easeInOutQuad));
		
		iTween.MoveAdd(gameObject, iTween.Hash("y", -40.0f, "time", 0.4f, "delay",1.2f, "easetype", iTween.EaseType.easeInOutQuad));
	}

	public void SetGage3()
	{
		iTween.ShakePosition(gameObject, iTween.Hash("y", 40, "time", 0.6f));
	}

	public void SetGage4()
	{
	}

	/// <summary>
	/// iTween calls this each frame of the fill tween through the onupdate name, so its name and
	/// its public float parameter must stay as they are.
	/// </summary>
	public void UpdateBar(float value)
	{
		i_gage.fillAmount = value;
	}

	public void UpdateBase()
	{
		byte num = Data.sd.item [item_no];

		byte f = 0;
		// Unlike SetItem, this checks only the first four sums and only the below-a-sum case, so a
		// count at or past their total leaves the sprite unchanged.
		for (int i = 0; i < 4; i++)
		{
			f += Data.EQ_EXP [i];
			
			//武器の鍛練値
			if (num < f)
			{
				i_gage.sprite = Data.item_sprites[i];
				break;
			}
		}
	}


	/// <summary>
	/// Returns 0.25 plus 0.75 times the progress within the band that holds num. If EQ_EXP[0] were
	/// 4, a count of 2 gives 0.25 + 0.75 × 2/4 = 0.625. A count of 0 gives 0.25, a count past all
	/// five bands gives 0, and a band of width 0 is skipped without a division.
	/// </summary>
	private float GetGageFloat(byte num)
	{
		//装備無し
		if (num <= 0)
		{
			return 0.25f;
		}

		byte f = 0;
		for (int i = 0; i < 5; i++)
		{
			//i+1の段階を表示中
			if (num < f + Data.EQ_EXP [i])
			{
				return (float)(num - f) / (float)(Data.EQ_EXP [i]) * 0.75f + 0.25f;
			}
			
			f += Data.EQ_EXP [i];
		}
		
		return 0;
	}
}
