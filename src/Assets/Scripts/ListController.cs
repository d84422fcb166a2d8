/*
 * Fills in and handles one row of a town list, chosen by the type passed to SetList: 0 is a shop
 * item, 1 a town event choice, 2 a reward board goal. SetTown has to set TownNo and TownNum before
 * shop rows are drawn or clicked, since they index the purchase counts in Data.sd.TownShop. Those
 * counts drive the limit, the price and the sold-out state. The Type field also serves as row
 * state: a board goal moves from 2 to 3 when met and to 4 once claimed, and QuestListButton acts
 * on that value.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListController : MonoBehaviour
{
	private Image i_base;		//ベース

	private Image i_coin;		//コインアイテム:0～4 コインアイテムの利用欄
	private Text t_text;		//テキストが違うように見えてわかりにくいので
	private Text t_text2;		//テキストが違うように見えてわかりにくいので

	private ItemController item_controller;	//ItemController
	private Button b_list;		//Button

	private int No;				//店ならSHOPDATAの配列位置 タウンイベントならEVENTDATAの配列位置
	private int Type;			//0 : 店らしい : 1 : イベントらしい 

	private int TownNo;			//TownNO選択
	private int TownNum;		//TownNum選択

	// Use this for initialization
	void Start ()
	{
	}
	
	public void SetTown(int no,int num)
	{
		TownNo = no;
		TownNum = num;
	}

	// Update is called once per frame
	void Update ()
	{
	
	}
	


	//リストをセットする
	public void SetList(int no , int type)
	{
		// Type is reset on every call, so rebuilding a claimed board row re-evaluates it from the
		// saved counters.
		No = no;
		Type = type;

		if (i_base == null)
		{
			b_list = GetComponent<Button>();
			i_base = GetComponent<Image>();
			i_coin = transform.FindChild("coin").GetComponent<Image>();
			t_text = transform.FindChild("Text1").GetComponent<Text>();
			t_text2 = transform.FindChild("Text2").GetComponent<Text>();
			item_controller = transform.FindChild("item_list").GetComponent<ItemController>();
		}
				
				
		if (type == 0)
		{
			string messa = "";

			// TYPE below 10 gets no prefix, 10 to 29 the armour prefix, 30 to 99 the material
			// prefix, and 100 or more stays empty.
			if (Data.csv_item [No].TYPE < 10)
			{
				messa = "";
			} else if (Data.csv_item [No].TYPE < 30)
			{
				messa = "防具：";
			} else if (Data.csv_item [No].TYPE < 100)
			{
				messa = "素材：";
			}


			if (Data.csv_item [No].TYPE < 30)
			{
				if (Data.csv_item [No].TYPE < 10)
				{
					messa += Data.csv_item [No].NAME + "：" + Data.SkillName(Data.csv_item [No].ETC) + "\n";
				} else {
					messa += Data.csv_item [No].NAME + "\n";
				}
				
				if (Data.csv_item [No].STR != 0)
				{
					messa += "STR:" + (Data.csv_item [No].STR * 10) + "  ";
				} 
				if (Data.csv_item [No].DEF != 0)
				{
					messa += "DEF:" + (Data.csv_item [No].DEF * 5) + "  ";
				}
				if (Data.csv_item [No].SPD != 0)
				{
					messa += "SPD:" + (Data.csv_item [No].SPD * 5) + "  ";
				}
			} else {
				messa += Data.csv_item [No].NAME;
				// Stored names mark their line breaks as nn.
				messa = messa.Replace ("nn", "\n");
			}
			
			t_text.text = messa;
			item_controller.SetItem (No, 1);
			b_list.onClick.AddListener(ShopListButton);			//ボタンの挙動


			i_coin.gameObject.SetActive(true);
			i_base.sprite = Data.ui.window_sprites[1];
			
			UpdateItem ();
			
			return;
		}
		//ここまで店アイテム欄のセット処理（TYPE0）
		
		
		
		//ここからタウンイベントボタンの処理
		if (type == 1)
		{
			//t_text => 選択肢
			//t_text2 => 成功率
			
			string messa = Data.csv_ev [No].mess;
			messa = messa.Replace ("nn","\n");
			
			string[] lines = messa.Split(new char[] { '\n' });
			
			// The first line is the choice. A second line goes to t_text2, pushed down two lines
			// so it sits below the choice, and any further lines are dropped.
			t_text.text = lines[0];
			if(lines.Length >= 2)
			{
				t_text.text += "\n";
				t_text2.text = "\n\n" + lines[1];
				t_text2.fontSize = 18;
				t_text2.color = new Color (0.7f, 0.7f, 0.7f, 1.0f);
			} else {
				
				t_text2.text = "";
			}
			
			//クリック挙動
			b_list.onClick.AddListener(QuestListButton);

			i_coin.gameObject.SetActive(false);
			i_base.sprite = Data.ui.window_sprites[1];
			
			//List UI
			Vector3 mp = t_text.gameObject.transform.position;
			// Event rows hide the item icon, so the text shifts 100 units left into that space.
			mp.x -= 100;
			t_text.gameObject.transform.position = mp;

			item_controller.gameObject.SetActive(false);

			return;
		}
		
		
		
		//ここから称号ボード処理
		if (type == 2)
		{
			string messa = "";
			
			if (no == 0)
			{
				//探検モードでの踏破数
				int num =  30 +(int)(Mathf.Pow ((float)Data.sd.quest_touha, 1.18f)*40);
				
				// The target grows with each claim as 30 + (int)(quest_touha^1.18 × 40): 30 before
				// the first claim, 70 after it.
				if (num <= Data.sd.move_num)
				{
					//前提条件を満たしていた
					Type = 3;
				}
				
				if (Type == 3)
				{
					messa = "マップを踏破したら\n色々な素材をあげるわ（達成！）";
				} else {
					messa = "マップを" + (num - Data.sd.move_num) + "マス踏破したら\n色々な素材をあげるわ";
				}

				item_controller.SetItem (437, 1);

			} else if (no == 1)
			{
				// This goal and goals 2 and 4 grow linearly: 8 more upgrades per claim, then 1, 3,
				// 5 dungeons, then 1, 4, 7 crystals.
				int num = ((Data.sd.quest_lvup + 1) * 8);
				
				if (num <= Data.sd.lvup_num)
				{
					//前提条件を満たしていた
					Type = 3;
				}
				
				if (Type == 3)
				{
					messa = "装備を極めたら\nご褒美をあげるよ（達成！）";
				} else {
					messa = "装備をあと" + (num - (int)Data.sd.lvup_num) + "個極めたら\nご褒美をあげるよ";
				}
				
				item_controller.SetItem (439, 1);

			} else if (no == 2)
			{
				int num = 1 + Data.sd.quest_dungeon * 2;
				
				if (num <= Data.sd.dungeon_num)
				{
					//前提条件を満たしていた
					Type = 3;
				}
				
				if (Type == 3)
				{
					messa = "ダンジョンを攻略したら\n熟練速度を上げてやる（達成！）";
				} else {
					messa = "ダンジョン攻略を" + (num - (int)Data.sd.dungeon_num) + "回したら\n熟練速度を上げてやる";
				}
				
				item_controller.SetItem (440, 1);

			} else if (no == 3)
			{
				// The target runs 5, 35, 89 as the claim count goes 0, 1, 2, because 2^1.5 × 30
				// truncates to 84.
				int num = 5 + (int)(Mathf.Pow(Data.sd.quest_batlle,1.5f) * 30);
				
				if (num <= Data.sd.break_num)
				{
					//前提条件を満たしていた
					Type = 3;
				}
				
				if (Type == 3)
				{
					messa = "魔獣を討伐したら\n懸賞金を出そう（達成！）";
				} else {
					messa = "魔獣を" + (num - Data.sd.break_num) + "体討伐したら\n懸賞金を出そう";
				}

				item_controller.SetItem (438, 1);
				
			} else if (no == 4)
			{
				int num = Data.sd.quest_crystal * 3 + 1;
				
				if (num <= Data.sd.crystal_num)
				{
					//前提条件を満たしていた
					Type = 3;
				}
				
				if (Type == 3)
				{
					messa = "黒水晶を破壊したら\n装備の限界を開放しよう（達成！）";
				} else {
					messa = "黒水晶を" + (num - Data.sd.crystal_num) + "個破壊したら\n装備の限界を開放しよう";
				}
				
				item_controller.SetItem (433, 1);
			}
			
			if (Type == 3)
			{
				t_text.color = Color.white;
			} else {
				t_text.color = new Color (0.4f, 0.7f, 0.8f, 1.0f);
			}
			
			t_text.text = messa;
			
			//成功率は消す
			t_text2.text = "";
			
			//クリック挙動
			b_list.onClick.AddListener(QuestListButton);
			
			//List UI
			i_coin.gameObject.SetActive(false);
			i_base.sprite = Data.ui.window_sprites[0];
			
			return;
		}
		
	}

	public void ShopListButton()
	{
		// The price is read before the purchase count rises, so the buyer pays the amount the row
		// showed.
		uint gold = CalcGold ();
		int buy_limit = 1;


		//アイテムだったら買える数を制限する(貴重品があるかどうか)
		if (Data.csv_item[No].TYPE >= 30)
		{
			// Items of TYPE 30 or more have a limit of 0 at 99 owned. Otherwise the limit is 4 or
			// 2, depending on a flag indexed from the map cell's layer2_old value. Equipment can
			// be bought only while none is owned.
			int zone = Data.mapdata.layer2_old.Get (Data.PosX, Data.PosY) - 448;

			if(Data.sd.item[No] >= 99)
			{
				buy_limit = 0;
			} else {
				//貴重品館連かどうか
				if(Data.GetFlag(8192 + zone + 100) == 1)
				{
					//貴重品関連だった
					buy_limit = 4;
				} else {

					//貴重品関連では無かった
					buy_limit = 2;
				}
			}

		} else {

			//アイテムが0だったら1個持てる
			if (Data.sd.item[No] != 0)
			{
				buy_limit = 0;
			}
		}

		// Sold out is checked before funds, so a sold-out row shows its message without playing
		// the no sound.
		if (Data.sd.TownShop [TownNo, TownNum] >= buy_limit)
		{
			Data.ui.SetMessage("売り切れです", -1);
			
		} else if (Data.sd.gold < gold)
		{
			Sound.PlaySe ("no");
			
			Data.ui.SetMessage("お金が足りません", -1);
		} else {
			
			Sound.PlaySe ("bye");
			
			//購入処理を行う
			Data.sd.gold -= gold;
			Data.ui.SetCoin ();
			Data.GetItem (No);
			Data.sd.TownShop[TownNo, TownNum]++;

			Data.ui.SetMessage("買いました", -1);
			
			Data.save ();

			Data.ui.ChackTownImage ();
		}
		
		//更新する
		Data.ui.UpdateListALL ();
	}
	
	
	public void QuestListButton()
	{
		//同一シーン内で二回クリックしないようにしている
		if (Type == 4)
		{
		} else if (Type == 3)
		{
			// Setting Type to 4 first makes further clicks on this row do nothing until SetList
			// rebuilds it.
			Type = 4;
			
			if (No == 0)
			{
				// The reward cycles through the eight items 209 to 216, picked before the counter
				// rises.
				int item_num =  209 + Data.sd.quest_touha % 8;
				
				Data.sd.quest_touha ++;
				Data.sd.item [item_num] ++;
				
				//メッセージを設定
				t_text.text = Data.ItemGetMess (item_num);
				item_controller.SetItem(item_num, 1);

			} else if (No == 1)
			{
				Data.sd.quest_lvup ++;
				
				// The counter rises first, so the first claim uses n = 1: (40 + 4 + (int)2^2.4) ×
				// 20 = (44 + 5) × 20 = 980 gold.
				int num = Data.sd.quest_lvup;
				num = (40 + num * 4 + (int)Mathf.Pow(1 + num,2.4f)) * 20;
				Data.sd.gold += (uint)num;
				Data.ui.SetCoin ();
				
				t_text.text = "お金を" + num + "入手した";

			} else if (No == 2)
			{
				// The reward counts down through eight items from i_UP_H2, picked before the
				// counter rises.
				int item_num = Data.i_UP_H2 - Data.sd.quest_dungeon % 8;
				
				Data.sd.quest_dungeon ++;
				Data.sd.item[item_num] ++;

				//メッセージを設定
				t_text.text = Data.ItemGetMess(item_num);
				item_controller.SetItem(item_num, 1);

			} else if (No == 3)
			{
				Data.sd.quest_batlle ++;
				
				int num = Data.sd.quest_batlle;
				// With n = 1 after the increment: (15 + 4 + (int)2^2.3) × 20 = (19 + 4) × 20 =
				// 460.
				num = (15 + num * 4 + (int)Mathf.Pow(1 + num, 2.3f)) * 20;
				Data.sd.gold += (uint)num;
				Data.ui.SetCoin ();
				
				t_text.text = "お金を" + num + "入手した";

			} else if (No == 4)
			{
				Data.sd.quest_crystal ++;
				// Here the counter rises before the pick, so the first claim gives i_LB_WS + 1,
				// and the eighth wraps back to i_LB_WS.
				int item_num = Data.i_LB_WS + Data.sd.quest_crystal % 8;
				
				
				Data.sd.item[item_num] ++;
				
				//メッセージを設定
				t_text.text = Data.ItemGetMess(item_num);
				item_controller.SetItem(item_num, 1);

			}
			
			iTween.ShakeScale (gameObject, iTween.Hash(
				"x",0.5f,
				"y", 0.5f,
				"time", 0.25f)
			                   );

			Data.ui.SetMessage("達成した！！", -1);
			Sound.PlaySe ("item_get");
			
			Data.save ();
			
			Data.ui.ChackTownImage ();
			
			t_text.color = new Color (0.75f, 1, 1, 1.0f);
			
			return;
			
			
		} else if (Type == 2)
		{
			//メッセージを出す
			Data.ui.SetMessage("足りない", -1);
			return;
		} else {
			
			// Event rows, and any Type not handled above, advance only when the next event entry's
			// X_CHIP is -1.
			if (Data.csv_ev [No + 1].X_CHIP == -1)
			{
				Data.eventroot.NextEvent(No);
			}
		}
	}

	public void UpdateItem()
	{
		uint num = CalcGold ();
		int buy_limit = 1;

		//アイテムだったら買える数を制限する(貴重品があるかどうか)
		if (Data.csv_item[No].TYPE >= 30)
		{
			// This mirrors the limit in ShopListButton, so the label agrees with what a click
			// would allow.
			int zone = Data.mapdata.layer2_old.Get (Data.PosX, Data.PosY) - 448;
			
			//貴重品館連かどうか
			if(Data.GetFlag(8192 + zone + 100) == 1)
			{
				//貴重品関連だった
				buy_limit = 4;
			} else {
				
				//貴重品関連では無かった
				buy_limit = 2;
			}
			//99個持っていたら買えない
			if(Data.sd.item[No] >= 99)
			{
				buy_limit = 0;
			}
		} else {
			
			//アイテムが0だったら1個持てる
			if (Data.sd.item[No] != 0)
			{
				buy_limit = 0;
			}
		}

		//売り切れか値段を表す表記
		if (Data.sd.TownShop[TownNo, TownNum] >= buy_limit)
		{
			t_text2.text = "SouldOut";
		} else {
			t_text2.text = num.ToString();
		}
		
		if (Data.sd.TownShop[TownNo, TownNum] >= buy_limit)
		{
			t_text2.color = Color.gray;
			t_text.color = Color.gray;
		} else {
			//ゴールドを持っているかどうか
			if (Data.sd.gold < num)
			{
				// A red price with a grey name marks a row that is in stock but costs more than
				// the gold held.
				t_text2.color = Color.red;
				
				t_text.color = Color.gray;
			} else {
				t_text2.color = Color.white;
				
				t_text.color = new Color (0.9f, 0.9f, 0.9f);
			}
		}


		
		// For items at or above i_STR1 that are still in stock, the frame shows how many more may
		// be bought, using the same sprites ItemController uses for tier digits. With the limit at
		// most 4 here, only the first four cases can match while the count is zero or more.
		if (Data.sd.TownShop [TownNo, TownNum] < buy_limit && No >= Data.i_STR1)
		{
			//下地を作る処理
			//何個以上買えるか知る
			int remaining = buy_limit - Data.sd.TownShop[TownNo, TownNum];
			
			if(remaining == 1)
			{
				item_controller.SetBaseSprite(38);
			}
			if(remaining == 2)
			{
				item_controller.SetBaseSprite(39);
				
			}
			if(remaining == 3)
			{
				item_controller.SetBaseSprite(40);
				
			}
			if(remaining == 4)
			{
				item_controller.SetBaseSprite(41);
				
			}
			
			if(remaining == 5)
			{
				item_controller.SetBaseSprite(59);
				
			}
			if(remaining == 6)
			{
				item_controller.SetBaseSprite(60);
				
			}
			if(remaining == 7)
			{
				item_controller.SetBaseSprite(61);
				
			}
			if(remaining == 8)
			{
				item_controller.SetBaseSprite(62);
				
			}
			if(remaining == 9)
			{
				item_controller.SetBaseSprite(80);				
			}
		} else {
			item_controller.SetBaseSprite(0);
		}
		

		i_coin.sprite = Data.ui.ui_sprites[0];
	}
	
	public uint CalcGold()
	{
		uint num = Data.csv_item [No].GOLD;
		
		// Above 100, the list price is multiplied by purchases + 1 and cut 5% per SHOP1 owned. 200
		// with two bought and SHOP1 at 2 gives 600, then 600 × 90 / 100 = 540.
		if (Data.csv_item [No].GOLD > 100)
		{
			//具体的に買っている数に応じて清算する
			if (Data.sd.TownShop [TownNo, TownNum] > 0)
			{
				num *= (uint)(Data.sd.TownShop [TownNo, TownNum] + 1);
			}
			
			//商人の心得所持で計算
			if (Data.sd.item [Data.i_SHOP1] > 0)
			{
				num = (uint)((int)num * (100 - (Data.sd.item [Data.i_SHOP1] * 5))) / 100;
			}
			
		} else {
			//買っている回数によって増幅する
			num = (uint)Mathf.Pow (1 + TownNo + Data.sd.etc [0] * 15, 2) * 12;

			// In this branch GOLD is ignored. For TownNo 0 with etc[0] at 0 the price starts at 1²
			// × 12 = 12, and one purchase adds (1 + 3)² × 16 = 256, for 268.
			if (Data.sd.TownShop [TownNo, TownNum] > 0)
			{
				num += (uint)Mathf.Pow (1 + TownNo + Data.sd.etc [0] * 15 + Data.sd.TownShop [TownNo, TownNum] * 3, 2) * 16 ;
			}
			
			// Slots 0 and 1 cost ×1.1, slots 2 and 3 ×0.9, and later slots ×0.7, truncated; 268 in
			// slot 4 becomes 187.
			if (TownNum < 2)
			{
				num = (uint)((float)num * 1.1f);
				
			} else if (TownNum < 4)
			{
				num = (uint)((float)num * 0.9f);
			} else {
				num = (uint)((float)num * 0.7f);
			}
			
			//イベントコイン持ちだったら
			if (Data.sd.etc [0] != 0)
			{
				num *= 2;
			}
			
			//商人で計算
			if (Data.sd.item [Data.i_SHOP2] > 0)
			{
				num = (uint)((int)num * (100 - (Data.sd.item [Data.i_SHOP2] * 5))) / 100;
			}
			
			//ここから桁欠ける処理
			if (num > 100000)
			{
				// Rounds down to the leading digits: 123456 becomes 120000, 12345 becomes 12000,
				// and 1234 becomes 1200, while 1000 or less stays exact.
				num = (num / 10000) * 10000;
			} else if (num > 10000)
			{
				num = (num / 1000) * 1000;
			} else if (num > 1000)
			{
				num = (num / 100) * 100;
			}
		}
		
		
		return num;
	}
}
