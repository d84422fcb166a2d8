/*
 * Runs the game's on-screen interface: the pull-up equipment and item panel, a shop or quest list
 * built from prefabs, a town button bar that slides in from the side, a slide-out sub menu, the
 * HP, SP and MP readouts, and a message window that fades or stretches each text in over time.
 * Every slide or fade goes through iTwe, which has iTween tween one float and call named methods
 * on this object: an Update* method each frame and a Complete* method at the end. Opening a panel
 * sets domovewin and OpenMenu. CloseWindow tweens the panel away, and CompleteMenuMove or
 * CompleteListMove then clears domovewin and opens whatever menu MenuNo_next holds, which is how
 * one menu switches to another. SetMessage only stores nextMessage and resets counters; Update
 * then advances MessageCount each frame to fade the old text out, swap the new text and layout in,
 * and fade it back in. Game state is read from and written to the static Data class throughout.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;
using System.Linq;


public class UIController : MonoBehaviour
{
	//UI要素
	[Header("基本ゲームオブジェ")]
	[SerializeField]
	private GameObject
		menu_UP;
	[SerializeField]
	private GameObject
		menu_DOWN;	//下メニュー
	[SerializeField]
	private GameObject
		main_menu;	//メニュー画面
	[SerializeField]
	private GameObject
		list_menu;	//リスト
	[SerializeField]
	private GameObject
		list_base;	//リストベース
	[SerializeField]
	private GameObject
		town_base;	//街メニュー
	[SerializeField]
	private GameObject
		menu_base_move;	//上メニューオブジェ
	[SerializeField]
	private Button
		sub_menu_base;
	[SerializeField]
	private Button
		sub_menu_item;
	[SerializeField]
	private Button
		sub_menu_soul;
	[SerializeField]
	private Button
		sub_menu_option;
	[SerializeField]
	private Image
		menu_back;	//画面を暗くする

	//UI要素
	[Header("装飾系")]
	[SerializeField]
	private  Image backLine0;		//背景装飾
	[SerializeField]
	private  Image backLine1;		//背景装飾
	[SerializeField]
	private  Text Stamina_Text;		//HP画像
	[SerializeField]
	private  Slider HP_Bar;			//HPバー
	[SerializeField]
	private  Slider HP_Bar_Back;	//HPバー(裏)
	[SerializeField]
	private  Image HP_Bar_Back_image;	//HPバー(裏)の色変更用
	[SerializeField]
	private  Text coinText;			//ゴールド表記
	[SerializeField]
	private  Text gemText;			//ジェムText
	[SerializeField]
	private  Slider SP_Bar;			//SPバー

	//UI要素
	[Header("メッセージ系")]
	[SerializeField]
	private  Text message;	//メッセージ表示画像
	[SerializeField]
	private  Image meswindow;	//メッセージウインドウ
	[SerializeField]
	private  ItemController item_mess;	//メッセージ系アイテム表示
	[SerializeField]
	public Sprite[] window_sprites;	//ウインドウの種類
	[SerializeField]
	public Sprite[] ui_sprites;	//ボタンの種類
	[SerializeField]
	private  Image face_image;	//顔表示画像
	[SerializeField]
	private  Image event_back;	//イベント背景

	//UI要素
	[Header("ボタン系")]
	[SerializeField]
	private Button
		zoom_button;	//左上のボタン
	[SerializeField]
	private Button
		shop_button;	//ショップボタン
	[SerializeField]
	private Button
		talk_button;	//トークボタン
	[SerializeField]
	private Button
		inn_button;		//宿屋ボタン
	[SerializeField]
	private Button
		sword_button;	//剣ボタン
	[SerializeField]
	private Button
		armor_button;	//鎧ボタン
	[SerializeField]
	private Button
		helm_button;	//兜ボタン
	[SerializeField]
	private ItemController item_sword;	//アイテム表示
	[SerializeField]
	private ItemController item_armor;	//アイテム表示
	[SerializeField]
	private ItemController item_helm;	//アイテム表示
	[SerializeField]
	private Button
		YES_button;	//YESボタン
	[SerializeField]
	private Button
		NO_button;	//NOボタン
	[SerializeField]
	private Button
		Left_button;	//Lボタン
	[SerializeField]
	private Button
		Right_button;	//Rボタン
	[SerializeField]
	private GameObject ListPrefab;//リスト表示
	[SerializeField]
	private Text
		status_message;	//メニュー表示
	[SerializeField]
	private Text
		banner_message;	//バナーメッセージ表示
	[SerializeField]
	public Material material_hutuu;	//上下左右点滅
	[SerializeField]
	public Material material_kasan;	//加算点滅

	/// <summary>
	/// Number of filled entries at the front of list_list; only those entries are live and get
	/// destroyed when the list closes.
	/// </summary>
	int listnum = 0;
	/// <summary>
	/// Rows instantiated from ListPrefab for the shop or talk list; Start allocates 32 slots.
	/// </summary>
	ListController[] list_list;
	/// <summary>
	/// Every ItemController under main_menu, collected once in Start; slot index follows the order
	/// GetComponentsInChildren returns them in.
	/// </summary>
	ItemController[] item_list;
	Image i_Arrow;
	Image i_Inn;
	Image i_Shop;
	Image i_Bar;
	RectTransform menu_pos;
	RectTransform mess_pos;
	RectTransform text_pos;
	RectTransform list_pos;
	RectTransform town_pos;
	RectTransform status_pos;

	RectTransform etc_pos;
	RectTransform menu_up_pos;
	RectTransform menu_down_pos;

	/// <summary>
	/// Menu to open once the current one has finished closing: -1 means none; -2 closes while
	/// keeping the current message; 10 is the shop, 11 the talk list; any other value is passed to
	/// ButtonEquip.
	/// </summary>
	public int MenuNo_next = -1;
	/// <summary>
	/// True while a panel slide is running; most button handlers return at once while it is set,
	/// and CompleteMenuMove and CompleteListMove clear it.
	/// </summary>
	bool domovewin;
	/// <summary>
	/// 1 while the main menu or a list is open or opening, 0 when closed; CloseWindow does nothing
	/// unless it is 1.
	/// </summary>
	int OpenMenu;
	/// <summary>
	/// Panel on screen: 0 to 2 are the weapon, armour and helm grids, 3 items, 4 the paged view, 10
	/// the shop, 11 the talk list (menu 5 is changed to 11 once its list is built).
	/// </summary>
	int MenuNo;
	int OpenTown;
	/// <summary>
	/// Sub menu state: 0 hidden, 1 sliding in, 2 shown, 3 sliding out; SubMenuButton and
	/// CloseEtcMove start the moves, and CompleteEtcMove turns 1 into 2 and 3 into 0.
	/// </summary>
	int OpenEtcMenu;
	/// <summary>
	/// Rate at which Update advances MessageCount per second; at 4 each phase from 0 to 1 takes
	/// 0.25 s, at 2 it takes 0.5 s.
	/// </summary>
	float MessageSpeed = 4.0f;
	/// <summary>
	/// Seconds Update waits before it advances the message again; set to 1.5 while a face portrait
	/// fades in.
	/// </summary>
	float Messagedelay;
	/// <summary>
	/// Message animation clock: below 1 the old text fades or shrinks, crossing 1 applies
	/// nextMessage, from 1 to 2 the new text appears, and at 2 or more it is fully shown; Update
	/// only advances it while it is below 500.
	/// </summary>
	float MessageCount;
	/// <summary>
	/// Text to apply when MessageCount passes 1; "end" hides the window, and null means the pending
	/// text has already been applied.
	/// </summary>
	string nextMessage;
	/// <summary>
	/// Code given with the last SetMessage call; negative values choose one of the text-only
	/// layouts, 0 the centre dialogue, and positive values an item icon.
	/// </summary>
	int ItemMessage;
	/// <summary>
	/// While false, Update does nothing at all; SetMessage clears it when it starts the dimming
	/// fade, and CompleteMenuBack sets it again when a fade ends at non-zero alpha.
	/// </summary>
	bool EventStert = true;
	public bool MessageSlow;	//フキダシバグ対策
	/// <summary>
	/// Face number requested for the next message; 0 gives the speech-bubble layout, 100 resets to
	/// no face, and SetMessage(null) sets -1.
	/// </summary>
	public int nestFace;
	/// <summary>
	/// Face currently shown; SetMessage sets -2 when it resets the window for a field message, and
	/// Update copies nestFace into it once a portrait is loaded.
	/// </summary>
	public int Face;

	/// <summary>
	/// Vertical offset added to the centred message window layouts.
	/// </summary>
	int event_y = 75;
	/// <summary>
	/// Item whose stat bonuses SetStatusWin shows in brackets; 0 shows no bonus.
	/// </summary>
	int clickItem;
	/// <summary>
	/// Page 0 to 4 of the menu 4 item view, wrapped by btn_LR.
	/// </summary>
	int page;

	/// <summary>
	/// One-bit carry per equipment type; UpdateEquip uses it so an odd bonus count is split across
	/// calls instead of being rounded away.
	/// </summary>
	int UP_WS;
	int UP_WB;
	int UP_WL;
	int UP_WR;
	int UP_A1;
	int UP_A2;
	int UP_H1;
	int UP_H2;

	// Use this for initialization
	void Start ()
	{
		// Caches every RectTransform and Image the tween callbacks write through, so Start must
		// run before any button handler or tween fires.
		menu_pos = main_menu.GetComponent<RectTransform>();
		mess_pos = meswindow.gameObject.GetComponent<RectTransform>();
		text_pos = message.gameObject.GetComponent<RectTransform>();
		etc_pos = menu_base_move.GetComponent<RectTransform>();
		menu_up_pos = menu_UP.GetComponent<RectTransform>();
		menu_down_pos = menu_DOWN.GetComponent<RectTransform>();
		town_pos = town_base.GetComponent<RectTransform>();
		status_pos = status_message.GetComponent<RectTransform>();
		list_pos = list_base.GetComponent<RectTransform>();
		// At most 32 list rows can exist at once.
		list_list = new ListController[32];
		listnum = 0;
		item_list = main_menu.GetComponentsInChildren<ItemController>();
		i_Shop = shop_button.gameObject.GetComponent<Image>();
		i_Bar = talk_button.gameObject.GetComponent<Image>();
		i_Arrow = zoom_button.gameObject.GetComponent<Image>();
		i_Inn = inn_button.gameObject.GetComponent<Image>();
		main_menu.SetActive(false);
		// Parks the top and bottom menus at -500 and +550, the same resting spots UpDownMenu_out
		// returns them to.
		menu_up_pos.anchoredPosition = new Vector2(0.0f, -500.0f);
		menu_down_pos.anchoredPosition = new Vector2(0.0f, +550.0f);
		banner_message.text = String.Empty;
	}

	//いろんなボタンを上下させる
	public void UpDownMenu()
	{
		// Each tween starts from the current position, so a slide that is cut short carries on
		// from where it is; the top menu takes 1 s to reach -800, and the bottom menu takes 0.5 s
		// to reach 915.
		iTwe(menu_up_pos.anchoredPosition.y, -500.0f - 300.0f
			, 1.0f, iTween.EaseType.easeInOutQuad, "UpdateUpMenu", "CompleteUpMenu");
		iTwe(menu_down_pos.anchoredPosition.y, 550.0f + 365.0f
			, 0.5f, iTween.EaseType.easeInOutQuad, "UpdateDownMenu", "CompleteDownMenu");
	}

	//いろんなボタンを上下させる
	public void UpDownMenu_out()
	{
		iTwe(menu_up_pos.anchoredPosition.y, -500.0f
			, 1.0f, iTween.EaseType.easeInOutQuad, "UpdateUpMenu", "CompleteUpMenu");
		iTwe(menu_down_pos.anchoredPosition.y, +550.0f
			, 0.5f, iTween.EaseType.easeInOutQuad, "UpdateDownMenu", "CompleteDownMenu");
	}

	/// <summary>
	/// iTween onupdate callback; only y changes, x stays 0.
	/// </summary>
	void UpdateUpMenu(float value)
	{
		menu_up_pos.anchoredPosition = new Vector2(0.0f, value);
	}

	void UpdateDownMenu(float value)
	{
		menu_down_pos.anchoredPosition = new Vector2(0.0f, value);
	}

	//簡易メッセージを設定(フィールドのみ)
	public void SetUnderMessage_off()
	{
		banner_message.text = String.Empty;
	}

	//簡易メッセージを設定(フィールドのみ)
	public void SetUnderMessage(string mess)
	{
		// The text also goes through the normal message window using the -3 top-bar layout.
		SetMessage(mess, -3);
		string[] line = banner_message.text.Split(new char[] { '\n' });
		if (line.Length > 1) {
			banner_message.text = line[1]+"\n";
		}else{
			banner_message.text = "\n";
		}
		if (line.Length > 2) {
			banner_message.text += line[2] + "\n";
		}else{
			banner_message.text += "\n";
		}
		banner_message.text += mess;
	}

	//ゲーム音量調整ボタンクリック
	public void btn_volume ()
	{
		//音量調整
		if (Data.GetFlag (8392) == 0) {
			// Flag 8392 holds the current setting; when it is 0, this press turns the sound down
			// and sets the flag, and the next press undoes both.
			Sound.VolumeDown ();
			SetMessage ("無音にしました", -3);
			Data.SetFlag (8392);
		} else {
			//音量調整
			Sound.VolumeUp ();
			SetMessage ("音を元に戻しました", -3);
			Data.ResetFlag (8392);
		}
	}

	//ゲーム画面調整ボタンクリック
	public void btn_zoom ()
	{
		//解像度調整
		if (Data.GetFlag (8393) == 0) {
			// Flag 8393 switches the camera depth between DEF_CAM_MAX and DEF_CAM_MAX + 20.
			Data.SetFlag (8393);
			Data.DEF_CAM_Z = Data.DEF_CAM_MAX + 20;
		} else {
			Data.ResetFlag (8393);
			Data.DEF_CAM_Z = Data.DEF_CAM_MAX;
		}
	}

	//コンフィグを開く
	public void SubMenuButton ()
	{
		//バトルスタート中・終了中は何もしない
		if (Data.is_state == STATE.BATTLE || Data.is_state == STATE.BATTLE_END || Data.is_state == STATE.BATTLE_START || Data.is_state == STATE.EVENT_1)
			return;
		//最終アニメ中は何もしない
		if (domovewin)
			return;

		// Clears any queued menu so that the completion of CloseWindow reopens nothing.
		MenuNo_next = -1;
		CloseWindow ();

		// Only acts when the sub menu is fully hidden (0) or fully shown (2); while it is sliding,
		// a press only plays the sound. It slides to y -220 to show and to 500 to hide.
		if (OpenEtcMenu == 0) {
			OpenEtcMenu = 1;
			iTwe (etc_pos.anchoredPosition.y, -220.0f
				, 0.3f, iTween.EaseType.easeInOutQuad, "UpdateEtcMove", "CompleteEtcMove");
			sub_menu_item.gameObject.SetActive (true);
			sub_menu_soul.gameObject.SetActive (true);
			sub_menu_option.gameObject.SetActive (true);
		} else if (OpenEtcMenu == 2) {
			// The buttons stay active but stop taking input during the slide out; CompleteEtcMove
			// deactivates them when the slide ends.
			OpenEtcMenu = 3;
			iTwe (etc_pos.anchoredPosition.y, 500.0f
				, 0.3f, iTween.EaseType.easeInOutQuad, "UpdateEtcMove", "CompleteEtcMove");
			sub_menu_item.interactable = false;
			sub_menu_soul.interactable = false;
			sub_menu_option.interactable = false;
		}
		Sound.PlaySe ("menu");
	}

	/// <summary>
	/// The sub menu moves only vertically, at a fixed x of 410.
	/// </summary>
	private void UpdateEtcMove (float value)
	{
		etc_pos.anchoredPosition = new Vector2 (410.0f, value);
	}

	/// <summary>
	/// The buttons become interactable only after the slide in has finished, so a tap in mid-slide
	/// does nothing.
	/// </summary>
	private void CompleteEtcMove ()
	{
		if (OpenEtcMenu == 1) {
			sub_menu_item.interactable = true;
			sub_menu_soul.interactable = true;
			sub_menu_option.interactable = true;
			OpenEtcMenu = 2;
		}
		if (OpenEtcMenu == 3) {
			sub_menu_item.gameObject.SetActive (false);
			sub_menu_soul.gameObject.SetActive (false);
			sub_menu_option.gameObject.SetActive (false);
			OpenEtcMenu = 0;
		}
	}

	//サブメニューを閉じる
	public void CloseEtcMove ()
	{
		// SetMessage calls this every time, so any new message also closes the sub menu. A sub
		// menu that is still sliding in is turned around, and its hidden target here is 420.
		if (OpenEtcMenu != 0) {
			OpenEtcMenu = 3;
			iTwe (etc_pos.anchoredPosition.y, 420.0f
				, 0.3f, iTween.EaseType.easeInOutQuad, "UpdateEtcMove", "CompleteEtcMove");
			sub_menu_item.interactable = false;
			sub_menu_soul.interactable = false;
			sub_menu_option.interactable = false;
		}
	}

	//リスト表示
	public void CreateList (int no)
	{
	}

	/// <summary>
	/// Closes whichever panel is open; it returns without doing anything when OpenMenu is 0.
	/// </summary>
	public void CloseWindow ()
	{
		//LRボタンを消す
		SetLR (false);
		if (OpenMenu == 1) {
			domovewin = true;
			// The shop, talk and system menus live on list_base and the rest on main_menu; both
			// slide down to -1400, and their Complete callbacks finish the close.
			if (MenuNo == 10 || MenuNo == 11 || MenuNo == 5) {
				//リストを下げる
				iTwe (list_pos.anchoredPosition.y, -1400.0f
					, 0.3f, iTween.EaseType.easeInOutQuad, "UpdateListMove", "CompleteListMove");
				OpenMenu = 0;
			} else {
				//メニューを下げる
				iTwe (menu_pos.anchoredPosition.y, -1400.0f
					, 0.3f, iTween.EaseType.easeInOutQuad, "UpdateMenuMove", "CompleteMenuMove");
				OpenMenu = 0;
			}
			//1の時からの継続ではない場合はメッセージ、マップ入り口、アイコンもなくす
			//アイコンに関しては別の所で消す
			if (MenuNo_next != -2) {
				// A value of -2 in MenuNo_next leaves the current message on screen.
				Data.ui.SetMessage (null, 0);
			}//街入口を表示
			// When no other menu is queued, the map is shown again and the dimming fades from 1 to
			// 0. When a menu is queued, the map and the dimming stay as they are so the next menu
			// opens over them.
			if (MenuNo_next == -1 || MenuNo_next == -2) {
				Data.map.SetActive (true);
				iTwe (1.0f, 0.0f
					, 0.3f, iTween.EaseType.linear, "UpdateMenuBack", "CompleteMenuBack");
				MenuNo_next = -1;
			}
		} else {
			//何もしない
		}
	}

	/// <summary>
	/// Has two roles: paging the menu 4 item view, or, in field state 0, jumping the player between
	/// unlocked warp events.
	/// </summary>
	public void btn_LR (int number)
	{
		if (MenuNo == 4 && OpenMenu == 1) {
			//右ボタン
			if (number == 1) {
				// Pages wrap from 0 to 4: right from 4 goes to 0, left from 0 goes to 4.
				page = page + 1;
				if (page > 4) {
					page = 0;
				}
			} else {
				page = page - 1;
				if (page < 0) {
					page = 4;
				}
			}
			//メッセージ更新
			if (page == 0) {
				SetMessage ("素材を確認します", -3);
			} else {
				SetMessage ("ソウルを確認します　page:" + page, -3);
			}

			int i;
			//表示リストの開始
			int item_e = 64 - 24;
			// Each page gives a starting item id and a slot count. Page 2, for example, shows 40
			// items, ids 293 to 332; page 4 adds 120 to the default 253, giving 53 items from 373.
			int first_item = 64 + 189;
			//切り詰め

			if (page == 0) {
				// Page 0 fills its first 4 slots with i_HP1 to i_HP1+3, then slots 4 to 47 with
				// i_STR1 onward, the same layout ButtonEquip uses for menus 3 and 4.
				first_item = Data.i_STR1;
				item_e = 64 - 16;
			}
			if (page == 1) {
				first_item = 64 + 189;
				item_e = 64 - 24;
			}
			if (page == 2) {
				first_item = 64 + 229;
				item_e = 64 - 24;
			}
			if (page == 3) {
				first_item = 64 + 269;
				item_e = 64 - 24;
			}
			if (page == 4) {
				first_item += 120;
				item_e = 64 - 11;
			}

			if (page == 0) {
				for (i = 0; i < 4; i++) {
					item_list [i].gameObject.SetActive (true);
					item_list [i].SetItem (Data.i_HP1 + i);
				}
				for (; i < item_e; i++) {
					item_list [i].gameObject.SetActive (true);
					item_list [i].SetItem (first_item + i - 4);
				}

			} else { 
				for (i = 0; i < item_e; i++) {
					item_list [i].gameObject.SetActive (true);
					item_list [i].SetItem (first_item + i);
				}
			}
			// Slots past the page's count are hidden; i carries on from the fill loop.
			for (;i<item_list.Length;i++) {
				item_list [i].gameObject.SetActive (false);
			}
				// Snaps the menu to y 100 and bounces it back to 20 so the page change can be
				// seen.
				menu_pos.anchoredPosition = new Vector2(0.0f, 100.0f);
				iTwe (menu_pos.anchoredPosition.y, +20.0f
				, 0.225f, iTween.EaseType.easeOutBounce, "UpdateMenuMove", "CompleteMenuMove");
		} else if (Data.is_state == 0) {
			//次イベントを探す
			bool isEvent = false;
			int flagnum = 0;
			int setnum = 0;
			// First pass: counts the 'W' events whose map flag (X_CHIP + Y_PER * MAP_X) is set,
			// and records the index among them of the one at the player's position; setnum stays 0
			// if none matches.
			for (int i = 0; i < Data.csv_ev.Length; i++)
			{
				if (Data.csv_ev [i].TYPE == 'W' && Data.GetFlag (Data.csv_ev [i].X_CHIP + Data.csv_ev [i].Y_PER * Data.MAP_X) == 1) {
					//現在地のイベントか
					if (Data.csv_ev [i].X_CHIP == Data.PosX && Data.csv_ev [i].Y_PER == Data.PosY) {
						setnum = flagnum;
					}
					flagnum++;
				}				
			}

			//右ボタン
			if (number == 1) {
				// Steps the index and wraps it. With 3 unlocked points and the player on index 2,
				// a right press gives 3, which wraps to 0.
				setnum++;
				if (setnum >= flagnum) {
					setnum = 0;
				}
			} else {
				setnum--;
				if (setnum < 0) {
					setnum = flagnum - 1;
				}
			}
			// A jump needs at least two unlocked points; with fewer, a message is shown instead.
			if (flagnum >= 2) {
				flagnum = 0;
				// Second pass walks the same filtered order to find the setnum-th point.
				for (int i = 0; i < Data.csv_ev.Length; i++)
				{
					if (Data.csv_ev [i].TYPE == 'W' && Data.GetFlag (Data.csv_ev [i].X_CHIP + Data.csv_ev [i].Y_PER * Data.MAP_X) == 1) {
						if (setnum == flagnum) {
							Data.PosX = Data.csv_ev [i].X_CHIP;
							Data.PosY = Data.csv_ev [i].Y_PER;
							Data.ui.SetMessage (Data.csv_ev [i].mess, -1);
							isEvent = true;
							break;
						}
						flagnum++;
					}				
				}
				if (isEvent) {
					Sound.PlaySe ("clier");
					Data.sol.intensity = 1.0f;
					// Map rows run downward, so y is negated in world space; the camera keeps z
					// -50 and is offset by DEF_CAM_Y.
					Data.player.transform.position = new Vector3 (Data.PosX * Data.CHIP_SIZE, Data.PosY * -Data.CHIP_SIZE, 0);
					Camera.main.gameObject.transform.position = new Vector3 (Data.PosX * Data.CHIP_SIZE, Data.PosY * -Data.CHIP_SIZE + Data.DEF_CAM_Y, -50);
				}	
			} else {
				Data.ui.SetMessage ("今は作動しない", -1);
			}
		}
	}

	public void SetLR (bool bl)
	{
		Right_button.gameObject.SetActive (bl);
		Left_button.gameObject.SetActive (bl);
	}

	//ズーム・街に戻る
	public void ZoomCamera ()
	{
		// What this does depends on state: in the field it runs DirectEvent(7) unless the player
		// is in a shop or quest or mapx_cp is -1; in a menu it closes the menu; in battle it runs
		// DirectEvent(1) if any enemies remain.
		if (domovewin)
			return;

		if (Data.is_state == 0) {
			if (Data.is_shop || Data.is_quest || Data.sd.mapx_cp == -1) {
				SetMessage ("今は利用できない", -1);
			} else {
				SetLR (false);
				Data.eventroot.DirectEvent (7);
			}
		}else if (Data.is_state == STATE.MENU_1) {
			CloseWindow ();
			Data.map.SetActive (true);
			iTwe (1.0f, 0.0f
				, 0.3f, iTween.EaseType.linear, "UpdateMenuBack", "CompleteMenuBack");
		} else if (Data.is_state == STATE.BATTLE) {
			if (Data.nEnemyCount == 0)
				return;
			Data.eventroot.DirectEvent (1);
		}
	}

	// ショップボタンをクリック
	public void ShopButton ()
	{
		//EVENTはダメ
		if (Data.is_state == STATE.EVENT_1) {
			return;
		}
		//最終アニメ中は何もしない
		if (domovewin)
			return;
		//店のない場所では何もしない
		if (Data.eventroot.GetTownEvent (0) == -1)
			return;

		// The screen is dimmed only when the shop opens from the field with nothing queued; a
		// chained reopen keeps the dimming already there. A town event id of -1 has already
		// returned, since it means there is no shop here.
		if (Data.is_state == 0 && MenuNo_next == -1) {
			menu_back.gameObject.SetActive (true);
			menu_back.color = new Color32 (60, 60, 60, 0);
			iTwe (0.0f, 1.0f
				, 0.3f, iTween.EaseType.linear, "UpdateMenuBack", "CompleteMenuBack");
		}
		CloseEtcMove ();

		// Builds one list row for each object id in the town event's OBJ array. SetTown records
		// the town number and the slot index, and SetList shows the item in mode 0.
		if (OpenMenu == 0) {
			MenuNo = 10;
			domovewin = true;
			SetMessage ("アイテムを買うことができます", -3);
			int town_ev = Data.eventroot.GetTownEvent (0);
			listnum = 0;
			if (town_ev != -1) {
				for (int i = 0; i < Data.csv_ev [town_ev].OBJ.Length; i++) {
					GameObject entry = Instantiate (ListPrefab);
					list_list [listnum] = entry.GetComponent<ListController> ();
					//店情報登録
					list_list [listnum].SetTown (Data.csv_ev [town_ev].NO, i);
					//武器を表示
					list_list [listnum].SetList (Data.csv_ev [town_ev].OBJ [i], 0);
					// worldPositionStays is false, so each row keeps the local layout of the
					// prefab under list_menu.
					entry.transform.SetParent (list_menu.transform, false);
					listnum += 1;
				}
				list_base.SetActive (true);
				Data.is_state = STATE.MENU_1;
				iTwe (list_pos.anchoredPosition.y, +20.0f
					, 0.3f, iTween.EaseType.easeInOutQuad, "UpdateListMove", "CompleteListMove");
				OpenMenu = 1;
			}
		}else {
			// While another menu is open, this press queues the shop to open after it closes; a
			// press while the shop itself is open just closes it.
			if (MenuNo != 10) {
				MenuNo_next = 10;
			}else{
				MenuNo_next = -1;
			}
			CloseWindow ();
		}
		Sound.PlaySe ("menu");
	}

	//リスト更新
	public void UpdateListALL ()
	{
		// Only the first listnum entries are live rows.
		for (int i = 0; i < listnum; i++) {
			list_list [i].UpdateItem ();
		}
	}

	// 酒場ボタンをクリック
	public void TalKButton ()
	{
		//LRボタンを消す
		SetLR (false);

		//EVENTはダメ
		if (Data.is_state == STATE.EVENT_1) {
			return;
		}
		//最終アニメ中は何もしない
		if (domovewin)
			return;

		// Same dimming rule as ShopButton: only when opening from the field with nothing queued.
		if (Data.is_state == 0 && MenuNo_next == -1) {
			menu_back.gameObject.SetActive (true);
			menu_back.color = new Color32 (60, 60, 60, 0);
			iTwe (0.0f, 1.0f
				, 0.3f, iTween.EaseType.linear, "UpdateMenuBack", "CompleteMenuBack");
		}
		CloseEtcMove ();

		if (OpenMenu == 0) {
			listnum = 0;
			int i;
			// One row, in mode 1, for each csv_ev index for which GetTalkEvent returns true.
			for (i = 0; i < Data.csv_ev.Length; i++) {
				if (Data.eventroot.GetTalkEvent (i)) {
					GameObject entry = Instantiate (ListPrefab);
					list_list [listnum] = entry.GetComponent<ListController> ();
					//現状では利用しない
					list_list [listnum].SetTown (Data.csv_ev [i].NO, listnum);
					list_list [listnum].SetList (i, 1);
					entry.transform.SetParent (list_menu.transform, false);
					listnum += 1;
				}
			}
			// If no talk event applies, falls back to rows in mode 2 for the first five indices.
			// An index is skipped once its counter reaches its cap: 0 touha at 24, 1 lvup at 24, 2
			// dungeon at 12, 4 crystal at 8. Index 3 has no cap.
			if (listnum == 0) {
				for (i = 0; i < 5; i++) {
					if (i == 0 && Data.sd.quest_touha >= 24)
						continue;
					if (i == 1 && Data.sd.quest_lvup >= 24)
						continue;
					if (i == 2 && Data.sd.quest_dungeon >= 12)
						continue;
					if (i == 4 && Data.sd.quest_crystal >= 8)
						continue;
					GameObject entry = Instantiate (ListPrefab);
					list_list [listnum] = entry.GetComponent<ListController> ();
					//現状では利用しない
					list_list [listnum].SetTown (Data.csv_ev [i].NO, listnum);
					list_list [listnum].SetList (i, 2);
					entry.transform.SetParent (list_menu.transform, false);
					listnum += 1;
				}	
			}
			// With no rows at all, the list does not open and OpenMenu stays 0.
			if (listnum != 0) {
				list_base.SetActive (true);
				Data.is_state = STATE.MENU_1;
				iTwe (list_pos.anchoredPosition.y, +20.0f
					, 0.3f, iTween.EaseType.easeInOutQuad, "UpdateListMove", "CompleteListMove");
				OpenMenu = 1;
				MenuNo = 11;
				domovewin = true;
				SetMessage ("クエストを確認できます", -3);
			}
		} else {
			// Same queueing as the shop: another menu queues 11, and a second press while 11 is
			// open closes it.
			if (MenuNo != 11) {
				MenuNo_next = 11;
			} else {
				MenuNo_next = -1;
			}
			CloseWindow ();
		}
		Sound.PlaySe ("menu");
	}

	//宿屋ボタン
	public void InnButton ()
	{
		//バトル中はバースト
		if (Data.is_state == STATE.BATTLE) {
			// In battle this button triggers a burst instead of the inn: a 4 s power-up, type 4,
			// with the SP bar draining to 0 over that time.
			Data.sol.intensity = 1.0f;
			Data.effectroot.PlayEff_Bounsu (Data.playercontroller.pos, 421);
			Data.playercontroller.skill_time = Data.playercontroller.PowUpTime = 4.0f;
			Data.playercontroller.PowUpType = 4;
			Data.effectroot.PlayEff_Attack(Data.playercontroller.gameObject, Data.playercontroller.PowUpTime - 0.6f);
			Data.sd.sp_skill = 0;
			iTwe (SP_Bar.value, 0.0f, Data.playercontroller.skill_time, iTween.EaseType.linear, "UpdateSpBar");
			// Sends the player toward len at twice its normal speed.
			Data.playercontroller.move_vec = (Data.playercontroller.len - Data.playercontroller.pos).normalized * Data.playercontroller.speed * 2.0f;
			Data.playercontroller.BleakNum = 0;
			Sound.PlaySe ("powup");
			Sound.PlaySe ("hit_crithical");
			Data.ui.SetMessage ("バースト：" + (Data.playercontroller.PowUpTime).ToString ("f1") + "秒間　無敵になった", -1);
			// Closing the town bar ends the burst branch, so the inn logic below never runs in
			// battle.
			TownClose ();
			return;
		}
		if (Data.is_state == STATE.EVENT_1)
			return;
		//最終アニメ中は何もしない
		if (domovewin)
			return;

		// Any open panel closes with nothing queued before InnEvent runs.
		if (OpenMenu == 1) {
			MenuNo_next = -1;
			CloseWindow ();
		}
		Data.eventroot.InnEvent ();
	}

	/// <summary>
	/// Picks sprite 9 when something can be bought and sprite 11 when nothing can.
	/// </summary>
	public void ChangeShopImage (bool ok)
	{
		if (ok) {
			i_Shop.sprite = Data.ui.ui_sprites [9];
		} else {
			i_Shop.sprite = Data.ui.ui_sprites [11];
		}
	}

	/// <summary>
	/// Picks sprite 8 when a quest reward is ready and sprite 10 otherwise.
	/// </summary>
	public void ChangeBarImage (bool ok)
	{
		if (ok) {
			i_Bar.sprite = Data.ui.ui_sprites [8];
		} else {
			i_Bar.sprite = Data.ui.ui_sprites [10];
		}
	}

	public void ChackTownImage ()
	{
		// The shop icon is lit when any stock slot has been bought fewer times than its limit;
		// this is only checked while the player is in a shop.
		bool isOK = false;
		if (Data.is_shop) {
			isOK = false;
			int town_ev = Data.eventroot.GetTownEvent (0);
			if (town_ev != -1) {
				for (int i = 0; i < Data.csv_ev [town_ev].OBJ.Length; i++) {
					//購入可能数と照会
					int buy_limit = 1;
					// Equipment (TYPE below 30) can be bought once, and not at all if already
					// owned. A material can be bought 0 times if 99 are held, 4 times if the zone
					// flag is set, and 2 times otherwise.
					if (Data.csv_item [Data.csv_ev [town_ev].OBJ [i]].TYPE >= 30) {
						//素材アイテムの購入制限はマップ上のイベントから指定する
						//レアは採掘上ごとに１回の購入制限を設ける
						int zone = Data.mapdata.layer2_old.Get (Data.PosX, Data.PosY) - 448;
						// The zone comes from the layer2_old tile at the player's position minus
						// 448, and is read through flag 8192 + zone + 100.
						if (Data.sd.item [Data.csv_ev [town_ev].OBJ [i]] >= 99) {
							buy_limit = 0;
						} else if (Data.GetFlag (8192 + zone + 100) == 1) {
							buy_limit = 4;
						} else {
							buy_limit = 2;
						}
					} else {
						if (Data.sd.item [Data.csv_ev [town_ev].OBJ [i]] != 0) {
							buy_limit = 0;
						}
					}
					// TownShop[town, slot] counts the purchases made in this town's slot.
					if (Data.sd.TownShop [Data.csv_ev [town_ev].NO, i] < buy_limit) {
						isOK = true;
						break;
					}
				}
			}
			ChangeShopImage (isOK);
		}

		// The bar icon is lit when any of five quest thresholds is met. Each cast truncates toward
		// zero.
		isOK = false;
		// Steps needed for touha n: 30 + n^1.18 × 40, so 30 at n=0 and 70 at n=1; this is capped
		// at 24 completions.
		int required = 30 + (int)(Mathf.Pow (Data.sd.quest_touha, 1.18f) * 40.0f);
		if (required <= Data.sd.move_num && Data.sd.quest_touha < 24) {
			isOK = true;
		}
		// Level-ups needed: 8 × (n+1).
		required = (Data.sd.quest_lvup + 1) * 8;
		if (required <= Data.sd.lvup_num && Data.sd.quest_lvup < 24) {
			isOK = true;
		}
		// Dungeons needed: 1 + 2n.
		required = 1 + Data.sd.quest_dungeon * 2;
		if (required <= Data.sd.dungeon_num && Data.sd.quest_dungeon < 12) {
			isOK = true;
		}
		// Kills needed: 5 + n^1.5 × 30, so 5 at n=0 and 245 at n=4; unlike the other four, this
		// one has no cap.
		required = 5 + (int)(Mathf.Pow (Data.sd.quest_batlle, 1.5f) * 30.0f);
		if (required <= Data.sd.break_num) {
			isOK = true;
		}
		// Crystals needed: 3n + 1, so 1 at n=0 and 4 at n=1.
		required = (Data.sd.quest_crystal + 1) * 3 - 2;
		if (required <= Data.sd.crystal_num && Data.sd.quest_crystal < 8) {
			isOK = true;
		}
		ChangeBarImage (isOK);
	}

	//街メニューを出す処理
	public void TownOpen ()
	{
		// The inn button's sprite shows the context: 1 in battle, 5, 6 or 12 for bonus types 1, 2
		// or 3, and 4 otherwise.
		if (Data.is_state == STATE.BATTLE_START || Data.is_state == STATE.BATTLE) {
			i_Inn.sprite = Data.ui.ui_sprites [1];
		} else if (Data.is_bonus == 1) {
			i_Inn.sprite = Data.ui.ui_sprites [5];
		} else if (Data.is_bonus == 2) {
			i_Inn.sprite = Data.ui.ui_sprites [6];
		} else if (Data.is_bonus == 3) {
			i_Inn.sprite = Data.ui.ui_sprites [12];
		} else {
			i_Inn.sprite = Data.ui.ui_sprites [4];
		}
		// In a shop or quest town the bar slides out to x -78; elsewhere, including battle, it
		// stops at -396.
		if (Data.is_state == STATE.BATTLE_START || Data.is_state == STATE.BATTLE) {
			iTwe (town_pos.anchoredPosition.x, -396.0f
				, 0.25f, iTween.EaseType.easeInOutQuad, "UpdateTownMove", "CompleteTownMove");
		}else if (Data.is_shop || Data.is_quest) {
			iTwe (town_pos.anchoredPosition.x, -78.0f
				, 0.25f, iTween.EaseType.easeInOutQuad, "UpdateTownMove", "CompleteTownMove");
		}else{
			iTwe (town_pos.anchoredPosition.x, -396.0f
				, 0.25f, iTween.EaseType.easeInOutQuad, "UpdateTownMove", "CompleteTownMove");
		}
					
		ChackTownImage ();
		// The hint or arrival message is shown only when the bar was closed before; nGideNum below
		// 5 gives the longer hint.
		if (OpenTown == 0) {
			if (Data.is_shop || Data.is_quest) {//買物・クエスト
				if (Data.nGideNum < 5) {
					Data.ui.SetMessage ("買物・会話・休憩ができます", -3);
				} else {
				    SetMessage ("街に着きました", -1);
				}
			}
			OpenTown = 1;
			town_base.SetActive (true);
		} else {
			//何もしない
		}
	}

	//街メニューを消す処理
	public void TownClose ()
	{
		// Slides the bar out of view to x -600; it does nothing if the bar is already closed.
		if (OpenTown == 1) {
			OpenTown = 0;
			iTwe (town_pos.anchoredPosition.x, -600.0f
				, 0.25f, iTween.EaseType.easeInOutQuad, "UpdateTownMove", "CompleteTownMove");
		} else {
			//何もしない
		}
	}

	//YESイベント
	public void ButtonYES ()
	{
		// Clears the message and restores the default speed before forwarding the answer.
		SetMessage (null, 0);
		MessageSpeed = 4.0f;
		// Both buttons are disabled at once, so only one answer goes out per prompt; Update
		// enables them again the next time a -2 prompt text is applied.
		NO_button.interactable = false;
		YES_button.interactable = false;
		Data.eventroot.YESEvent ();
	}

	//NOイベント
	public void ButtonNO ()
	{
		SetMessage (null, 0);
		MessageSpeed = 4.0f;
		NO_button.interactable = false;
		YES_button.interactable = false;
		Data.eventroot.NOEvent ();
	}

	/// <summary>
	/// The NO button's active state stands for a YES/NO prompt being on screen.
	/// </summary>
	public bool isYesNo ()
	{
		return NO_button.gameObject.activeSelf;
	}

	//装備アイテム変更
	public void ButtonEquip (int number)
	{
		// Resets the bracketed stat bonus until an item is picked.
		clickItem = 0;

		float i_tween = 0.3f;

		//LRボタンを消す
		SetLR (false);

		//最終アニメ中は何もしない
		if (domovewin)
			return;

		//フィールドのみ
		if (Data.is_state == 0 && MenuNo_next == -1) {
			// Dims only when opening from the field with no menu queued.
			menu_back.gameObject.SetActive (true);
			menu_back.color = new Color32 (60, 60, 60, 0);
			iTwe (0.0f, 1.0f
				, 0.3f, iTween.EaseType.linear, "UpdateMenuBack", "CompleteMenuBack");
		}
		// A panel can be opened from closed only in field state 0. The weapon, armour and helm
		// grids (0 to 2) show the status window, and the others hide it.
		if (OpenMenu == 0) {
			if (Data.is_state != 0) {
				return;
			}
			if (number < 3) {
				SetStatusWin ();
			} else {
				status_message.gameObject.SetActive (false);
			}
			MenuNo = number;
			domovewin = true;
			CloseEtcMove ();
			Data.is_state = STATE.MENU_1;
			// Menu 5 uses the list base, so main_menu is not raised for it.
			if (MenuNo != 5) {
				//メニューを上げる
				main_menu.SetActive (true);
				iTwe (menu_pos.anchoredPosition.y, +20.0f
					, i_tween, iTween.EaseType.easeInOutQuad, "UpdateMenuMove", "CompleteMenuMove");
			}
			OpenMenu = 1;
		} else if (MenuNo == number) {
			// Pressing the button of the menu already open closes it.
			MenuNo_next = -1;
			CloseWindow ();
		} else {
			// Coming from a list or a full-width menu, the current panel is closed first and this
			// one is queued. Switching among the equipment grids 0 to 2 swaps their contents in
			// place with a short bounce.
			if (MenuNo == 10 || MenuNo == 11 || MenuNo == 3 || MenuNo == 4 || MenuNo == 5) {
				MenuNo_next = number;
				CloseWindow ();
			} else {
				MenuNo = number;
				//左側にメニューを配置
				menu_pos.anchoredPosition = new Vector2 (130.0f, 100.0f);
				//メニューを上げる
				iTwe (menu_pos.anchoredPosition.y, +20.0f
					, i_tween * 0.75f, iTween.EaseType.easeOutBounce, "UpdateMenuMove", "CompleteMenuMove");
			}
		}

		// Fills the item slots for the chosen menu; i carries over to the final loop, which hides
		// the slots left over.
		if (OpenMenu != 0) {
			int i = 0;
			Data.now_item = null;
			if (number == 0) {
				//アイテム取得
				for (; i < 64; i++) {
					item_list [i].gameObject.SetActive (true);
					// Weapon grid of 64 slots: id = i/4 + (1 + i%4) × 21, so each row of four
					// slots holds the same offset in four weapon blocks spaced 21 apart. For
					// example, i=5 gives 1 + 2×21 = 43.
					item_list [i].SetItem ((i / 4) + (1 + (i % 4)) * 21);
				}
				SetMessage ("武器を変更します", -3);
				//選択武器
				clickItem = Data.sd.equip [0];
				SetStatusWin ();
			} else if (number == 1 || number == 2) {
				//アイテム取得
				for (; i < 32; i++) {
					item_list [i].gameObject.SetActive (true);
					if (number == 1) {
						// Armour uses blocks 5 and 6: i=3 gives 1 + 6×21 = 127.
						item_list [i].SetItem ((i / 2) + (5 + (i % 2)) * 21);
					} else {
						// Helm uses blocks 7 and 8: i=0 gives 147.
						item_list [i].SetItem ((i / 2) + (7 + (i % 2)) * 21);
					}
				}
				if (number == 1) {
					SetMessage ("鎧を変更します", -3);
					//選択武器
					clickItem = Data.sd.equip [1];
					SetStatusWin ();
				} else {
					SetMessage ("兜を変更します", -3);
					//選択武器
					clickItem = Data.sd.equip [2];
					SetStatusWin ();
				}
			} else if (number == 3) {
				//アイテム取得
				for (i = 0; i < 4; i++) {
					// 4 HP items, then i_STR1 onward up to slot 47.
					item_list [i].gameObject.SetActive (true);
					item_list [i].SetItem (Data.i_HP1 + i);
				}
				for (; i < 64 - 16; i++) {
					item_list [i].gameObject.SetActive (true);
					item_list [i].SetItem (Data.i_STR1 + i - 4);
				}
				SetMessage ("アイテムを確認します", -3);
			} else if (number == 4) {
				// The paged view always opens on page 0, with the L and R buttons shown.
				page = 0;
				SetLR (true);
				//アイテム取得
				for (i = 0; i < 4; i++) {
					item_list [i].gameObject.SetActive (true);
					item_list [i].SetItem (Data.i_HP1 + i);
				}
				for (; i < 64 - 16; i++) {
					item_list [i].gameObject.SetActive (true);
					item_list [i].SetItem (Data.i_STR1 + i - 4);
				}
				SetMessage ("アイテムを確認します", -3);
			} else if (number == 5) {
				SetMessage ("システムメニューを表示します", -3);

				if (Data.is_state == 0 && MenuNo_next == -1) {
					menu_back.gameObject.SetActive (true);
					menu_back.color = new Color32 (80, 80, 80, 0);
					iTwe (0.0f, 1.0f
						, 0.3f, iTween.EaseType.linear, "UpdateMenuBack", "CompleteMenuBack");
				}
				// MenuNo becomes 11 so that closing goes through the list path in CloseWindow.
				MenuNo = 11;
				domovewin = true;
				listnum = 0;
				int ev;
				// GetTalkEvent is checked with the player's position set to 0,0 for the length of
				// the loop, and the real position is restored afterward.
				int bakx = Data.PosX;
				int baky = Data.PosY;
				Data.PosX = 0;
				Data.PosY = 0;
				for (ev = 0; ev < Data.csv_ev.Length; ev++) {
					if (Data.eventroot.GetTalkEvent (ev)) {
						GameObject entry = Instantiate (ListPrefab);
						list_list [listnum] = entry.GetComponent<ListController> ();
						//現状では利用しない
						list_list [listnum].SetTown (Data.csv_ev [ev].NO, listnum);
						list_list [listnum].SetList (ev, 1);
						entry.transform.SetParent (list_menu.transform, false);
						listnum += 1;
					}
				}
				Data.PosX = bakx;
				Data.PosY = baky;

				// For menu 5 the loop above leaves i at 0, so the final loop hides every item
				// slot.
				if (listnum != 0) {
					list_base.SetActive (true);
					Data.is_state = STATE.MENU_1;
					iTwe (list_pos.anchoredPosition.y, +20.0f
						, 0.3f, iTween.EaseType.easeInOutQuad, "UpdateListMove", "CompleteListMove");
					OpenMenu = 1;
				} else {
					//項目がなければ開きかけたメニューを閉じる
					MenuNo_next = -1;
					CloseWindow ();
				}
			}
			// Hides all slots past the last one filled.
			for (; i < item_list.Length; i++) {
				item_list [i].gameObject.SetActive (false);
			}
		}
		Sound.PlaySe ("menu");
	}

	//アイテムをクリック
	public void OnClickItem (int number)
	{
		//何もない場所は除く
		if (Data.csv_item [item_list [number].item_no].TYPE == 100) {
		} else {
			// Slots whose item TYPE is 100 do nothing. Materials (30 and above) only show their
			// name, with "nn" replaced by a full-width colon. Anything else is equipped.
			if (Data.csv_item [item_list [number].item_no].TYPE >= 30) {
				//素材アイテムはメッセージを書き換えるのみ
				string mess = Data.csv_item [item_list [number].item_no].NAME;
				mess = mess.Replace ("nn", "：");
				SetMessage (mess, -3);
			} else {
				//装備武器の指定、メッセージを書き換える(種類によって表示を変えるかもしれない)
				Data.playercontroller.Equip (item_list [number].item_no);
				// The clicked item is shown by name and becomes the item whose bonuses the status
				// window shows in brackets.
				SetMessage (Data.csv_item [item_list [number].item_no].NAME, -3);
				clickItem = item_list [number].item_no;//ステータス表示用
				// An owned count of 1 is raised to 2 when the item is equipped.
				if (Data.sd.item [item_list [number].item_no] == 1) {
					Data.sd.item [item_list [number].item_no] = 2;
				}
				// Refreshes the equipment icons, the MP colour and the HP bar before the status
				// window is redrawn.
				SetEquip ();
				//ステータス表示
				SetStatusWin ();
				//previus
				if (Data.now_item != null) {
					// The previously highlighted slot is cleared before the clicked slot is set
					// again, and the save comes last so it includes the new equipment.
					Data.now_item.SetItem (-1);
				}
				//アイテム登録
				item_list [number].SetItem (item_list [number].item_no);
				//セーブ
				Data.save ();

			}
		}
	}

	//メニュー動く
	void UpdateMenuMove (float value)
	{
		// Menus 3 and above are centred at x 0, and the equipment grids sit at x 130. The status
		// window follows the tween at a fixed x of 178, 370 below it: value 20 puts it at -350.
		if (MenuNo >= 3) {
			menu_pos.anchoredPosition = new Vector2 (0.00f, value);
			// Same status offset in both branches.
			status_pos.anchoredPosition = new Vector2 (178.0f, value - 380.0f + 10.0f);
		} else {
			menu_pos.anchoredPosition = new Vector2 (130.0f, value);
			status_pos.anchoredPosition = new Vector2 (178.0f, value - 380.0f + 10.0f);
		}
	}

	//リスト動く
	void UpdateListMove (float value)
	{
		list_pos.anchoredPosition = new Vector2 (0.0f, value);
	}

	//街メニュー動く
	void UpdateTownMove (float value)
	{
		// The town bar moves only horizontally, at a fixed y of -655.
		town_pos.anchoredPosition = new Vector2 (value, -655.0f);
	}

	void UpdateMenuBack (float value)
	{
		// Only alpha is tweened; the colour set by the caller is kept.
		menu_back.color = new Color (menu_back.color.r, menu_back.color.g, menu_back.color.b, value);
	}

	void CompleteMenuBack ()
	{
		// A fade that ends at 0 hides the dimmer. One that ends above 0 sets EventStert again, so
		// a message queued during the fade starts animating only after the fade is done.
		if (menu_back.color.a <= 0.0f) {
			menu_back.gameObject.SetActive (false);
		} else {
			// This is what lets Update run again after SetMessage paused it.
			EventStert = true;
		}
	}

	void UpdateFace (float value)
	{
		face_image.color = new Color (1.0f, 1.0f, 1.0f, value);
	}

	void CompleteFace ()
	{
	}

	//イベント背景
	void UpdateEventBack (float value)
	{
		event_back.color = new Color (1.0f, 1.0f, 1.0f, value);
	}

	void CompleteEventBack ()
	{
		// The event background is deactivated once fully faded out.
		if (event_back.color.a <= 0) {
			event_back.gameObject.SetActive (false);
		}
	}

	void CompleteListMove ()
	{
		// Runs when a list slide ends, in either direction; the panel can take input again from
		// here.
		domovewin = false;
		// OpenMenu 0 means the list has just closed.
		if (OpenMenu == 0) {
			//メニューを消す
			if (Data.is_state != STATE.EVENT_1) {
				// The game goes back to the field unless an event is running.
				Data.is_state = STATE.FIELD;
			}
			list_base.SetActive (false);
			// The rows are destroyed and listnum reset before the chained menu below runs, because
			// it reuses list_list from index 0.
			for (int i = 0; i < listnum; i++) {
				Destroy (list_list [i].gameObject);
			}
			listnum = 0;
			// Opens whichever menu was queued by the press that triggered the close.
			if (MenuNo_next == 10) {
				ShopButton ();
			}else if (MenuNo_next == 11) {
				TalKButton ();
			} else if (MenuNo_next != -1) {
				ButtonEquip (MenuNo_next);
			}
			MenuNo_next = -1;

			// Checked again because the chained call may have opened another menu; the arrow,
			// dimmer and status window are reset only if nothing reopened.
			if (OpenMenu == 0) {
				i_Arrow.sprite = Data.ui.ui_sprites [3];
				menu_back.gameObject.SetActive (false);
				status_message.gameObject.SetActive (false);
			}
		} else {
			//矢印を変更
			i_Arrow.sprite = Data.ui.ui_sprites [2];
			// On open, the arrow button switches to the close sprite (2) and the map is hidden
			// behind the list.
			Data.map.SetActive (false);
		}
	}

	//移動メニュー終了時
	void CompleteMenuMove ()
	{
		// Same close and chain logic as CompleteListMove, but for main_menu; it has no rows to
		// destroy.
		domovewin = false;
		if (OpenMenu == 0) {
			//メニューを消す
			main_menu.SetActive (false);
			if (Data.is_state != STATE.EVENT_1) {
				Data.is_state = STATE.FIELD;
			}
			// Opens the queued menu after main_menu has been deactivated and the state restored to
			// field.
			if (MenuNo_next == 10) {
				ShopButton ();
			}else if (MenuNo_next == 11) {
				TalKButton ();
			} else if (MenuNo_next != -1) {
				ButtonEquip (MenuNo_next);
			}
			MenuNo_next = -1;

			if (OpenMenu == 0) {
				i_Arrow.sprite = Data.ui.ui_sprites [3];
				menu_back.gameObject.SetActive (false);
				status_message.gameObject.SetActive (false);
			}
		} else {
			//矢印を変更
			i_Arrow.sprite = Data.ui.ui_sprites [2];
			Data.map.SetActive (false);
		}
	}

	//移動街メニュー終了時
	void CompleteTownMove ()
	{
		// Runs when a town bar slide ends; on close it deactivates main_menu.
		if (OpenTown == 0) {
			//メニューを消す
			main_menu.SetActive (false);
		}
	}

	//HPバーイベント
	void UpdateHpBar (float value)
	{
		// The back bar image's colour marks the direction. Red, set for damage, means the back bar
		// drains after the front bar has snapped down. Any other colour means the front bar rises
		// to meet the back bar, which is a heal.
		if (HP_Bar_Back_image.color != Color.red) {
			HP_Bar.value = value;
		} else {
			HP_Bar_Back.value = value;
		}
	}

	//SPバーイベント
	void UpdateSpBar (float value)
	{
		SP_Bar.value = value;
	}

	//矢印を変更
	public void SetArrowImage (int no)
	{
		i_Arrow.sprite = Data.ui.ui_sprites [no];
	}

	//HPバーを変区
	public void SetHpBar (int no = 0)
	{
		// Ratio of current to maximum HP. The no argument picks the mode: 0 snaps both bars, above
		// 0 animates the front bar over 0.6 s, and below 0 animates the back bar over 0.6 s.
		float v = (float)Data.sd.hp / (float)Data.sd.maxhp;
		if (no == 0) {
			HP_Bar_Back.value = v;
			HP_Bar.value = v;
		} else if (no > 0) {
			HP_Bar_Back.value = v;
			// Heal: the back bar jumps to the new value first, so the front bar rises into it.
			iTwe (HP_Bar.value, v, 0.6f, iTween.EaseType.easeInOutQuad, "UpdateHpBar");
			HP_Bar_Back_image.color = Color.white;
		} else {
			HP_Bar.value = v;
			// Damage: the front bar drops at once, and the red back bar trails behind it.
			iTwe (HP_Bar_Back.value, v, 0.6f, iTween.EaseType.easeInOutQuad, "UpdateHpBar");
			HP_Bar_Back_image.color = Color.red;
		}
		Stamina_Text.text = Data.sd.hp + "/" + Data.sd.maxhp;
		// The number turns red below 15% of max: with maxhp 200, 29 is red and 30 is white.
		if (Data.sd.hp < Data.sd.maxhp * 0.15f)
			Stamina_Text.color = Color.red;
		else
			Stamina_Text.color = Color.white;
	}

	//ゴールド更新
	public void SetCoin ()
	{
		// Gold is shown as a plain number.
		coinText.text = "" + Data.sd.gold;
	}

	//MP更新
	public void SetGem ()
	{
		// The MP text turns red when current MP is below the cost of the equipped weapon's skill,
		// given by its ETC.
		gemText.text = Data.sd.mp + "/" + Data.sd.maxmp;
		//必要MPがたりない
		if (Data.sd.mp < Data.SkillCost (Data.csv_item [Data.sd.equip [0]].ETC))
			gemText.color = Color.red;
		else
			gemText.color = Color.white;
	}

	//SPバーを変更
	public void SetSpBar ()
	{
		// Scales sp_skill down by 10000, so 5000 sets the slider to 0.5.
		SP_Bar.value = Data.sd.sp_skill / 10000.0f;
	}

	//装備画像を変更
	public void SetEquip ()
	{
		// Mode 2 draws each equipped item in its HUD slot, then the MP colour and HP bar are
		// refreshed to match the new equipment.
		item_sword.SetItem (Data.sd.equip [0], 2);
		item_armor.SetItem (Data.sd.equip [1], 2);
		item_helm.SetItem (Data.sd.equip [2], 2);
		SetGem ();
		SetHpBar (0);
	}

	//装備経験値更新
	public void UpdateEquip (byte to)
	{
		//最初に最大値を求める
		for (int i = 0; i < 3; i++) {
			// Before anything is added, records for each slot the first of five tiers whose
			// EQ_EXP2 value is still above the slot's value; if none is, e0[i] keeps its old
			// value.
			for (byte j = 0; j < 5; j++) {
				if (Data.sd.item [Data.sd.equip [i]] < Data.EQ_EXP2 [j]) {
					Data.e0 [i] = j;
					break;
				}
			}		
		}
		// The weapon gains to + 1, and armour and helm gain to/2 + 1 each. With to = 3, that is 4,
		// 2 and 2.
		Data.sd.item [Data.sd.equip [0]] += (byte)(to + 1);
		Data.sd.item [Data.sd.equip [1]] += (byte)(to / 2 + 1);
		Data.sd.item [Data.sd.equip [2]] += (byte)(to / 2 + 1);

		// Only the carry bit of the equipped type changes: an odd bonus count flips it, and an
		// even one leaves it as it is.
		if (Data.csv_item [Data.sd.equip [0]].TYPE == 0) {
			UP_WS = (UP_WS + (Data.sd.item [Data.i_UP_WS]) % 2) % 2;
		}
		if (Data.csv_item [Data.sd.equip [0]].TYPE == 1) {
			UP_WB = (UP_WB + (Data.sd.item [Data.i_UP_WB]) % 2) % 2;
		}
		if (Data.csv_item [Data.sd.equip [0]].TYPE == 2) {
			UP_WL = (UP_WL + (Data.sd.item [Data.i_UP_WL]) % 2) % 2;
		}
		if (Data.csv_item [Data.sd.equip [0]].TYPE == 3) {
			UP_WR = (UP_WR + (Data.sd.item [Data.i_UP_WR]) % 2) % 2;
		}
		if (Data.csv_item [Data.sd.equip [1]].TYPE == 10) {
			UP_A1 = (UP_A1 + (Data.sd.item [Data.i_UP_A1]) % 2) % 2;
		}
		if (Data.csv_item [Data.sd.equip [1]].TYPE == 11) {
			UP_A2 = (UP_A2 + (Data.sd.item [Data.i_UP_A2]) % 2) % 2;
		}
		if (Data.csv_item [Data.sd.equip [2]].TYPE == 20) {
			UP_H1 = (UP_H1 + (Data.sd.item [Data.i_UP_H1]) % 2) % 2;
		}
		if (Data.csv_item [Data.sd.equip [2]].TYPE == 21) {
			UP_H2 = (UP_H2 + (Data.sd.item [Data.i_UP_H2]) % 2) % 2;
		}

		//武器取得量調整
		if (Data.csv_item [Data.sd.equip [0]].TYPE == 0) {
			// Adds half the bonus count plus the carry bit. With a bonus of 3, successive calls
			// add 2 and then 1, so each call averages 1.5.
			Data.sd.item [Data.sd.equip [0]] += (byte)((Data.sd.item [Data.i_UP_WS] / 2) + UP_WS);
		}
		if (Data.csv_item [Data.sd.equip [0]].TYPE == 1) {
			Data.sd.item [Data.sd.equip [0]] += (byte)((Data.sd.item [Data.i_UP_WB] / 2) + UP_WB);
		}
		if (Data.csv_item [Data.sd.equip [0]].TYPE == 2) {
			Data.sd.item [Data.sd.equip [0]] += (byte)((Data.sd.item [Data.i_UP_WL] / 2) + UP_WL);
		}
		if (Data.csv_item [Data.sd.equip [0]].TYPE == 3) {
			Data.sd.item [Data.sd.equip [0]] += (byte)((Data.sd.item [Data.i_UP_WR] / 2) + UP_WR);
		}
		if (Data.csv_item [Data.sd.equip [1]].TYPE == 10) {
			Data.sd.item [Data.sd.equip [1]] += (byte)((Data.sd.item [Data.i_UP_A1] / 2) + UP_A1);
		}
		if (Data.csv_item [Data.sd.equip [1]].TYPE == 11) {
			Data.sd.item [Data.sd.equip [1]] += (byte)((Data.sd.item [Data.i_UP_A2] / 2) + UP_A2);
		}
		if (Data.csv_item [Data.sd.equip [2]].TYPE == 20) {
			Data.sd.item [Data.sd.equip [2]] += (byte)((Data.sd.item [Data.i_UP_H1] / 2) + UP_H1);
		}
		if (Data.csv_item [Data.sd.equip [2]].TYPE == 21) {
			Data.sd.item [Data.sd.equip [2]] += (byte)((Data.sd.item [Data.i_UP_H2] / 2) + UP_H2);
		}

		//クールダウン懸念に向けて
		for (int i = 0; i < 3; i++) {
			// A slot that reaches or passes its recorded tier is clamped to it, and marked 100.
			if (Data.sd.item [Data.sd.equip [i]] >= Data.EQ_EXP2 [Data.e0 [i]]) {
				Data.sd.item [Data.sd.equip [i]] = Data.EQ_EXP2 [Data.e0 [i]];
				Data.e0 [i] = 100;
			}
		}
		//NOイベント
		if (Data.csv_item [Data.sd.equip [0]].TYPE == 0 && Data.sd.item [Data.sd.equip [0]] >= Data.EQ_EXP2 [1 + Data.sd.item [Data.i_LB_WS]]) {
			// The weapon, armour and helm caps also depend on the matching i_LB_ count: the cap is
			// EQ_EXP2[1 + count]. A slot stopped by this cap is marked 101, unless the tier cap
			// above has already marked it 100.
			Data.sd.item [Data.sd.equip [0]] = Data.EQ_EXP2 [1 + Data.sd.item [Data.i_LB_WS]];
			if (Data.e0 [0] != 100)
				Data.e0 [0] = 101;
		}
		if (Data.csv_item [Data.sd.equip [0]].TYPE == 1 && Data.sd.item [Data.sd.equip [0]] >= Data.EQ_EXP2 [1 + Data.sd.item [Data.i_LB_WB]]) {
			Data.sd.item [Data.sd.equip [0]] = Data.EQ_EXP2 [1 + Data.sd.item [Data.i_LB_WB]];
			if (Data.e0 [0] != 100)
				Data.e0 [0] = 101;
		}
		if (Data.csv_item [Data.sd.equip [0]].TYPE == 2 && Data.sd.item [Data.sd.equip [0]] >= Data.EQ_EXP2 [1 + Data.sd.item [Data.i_LB_WL]]) {
			Data.sd.item [Data.sd.equip [0]] = Data.EQ_EXP2 [1 + Data.sd.item [Data.i_LB_WL]];
			if (Data.e0 [0] != 100)
				Data.e0 [0] = 101;
		}
		if (Data.csv_item [Data.sd.equip [0]].TYPE == 3 && Data.sd.item [Data.sd.equip [0]] >= Data.EQ_EXP2 [1 + Data.sd.item [Data.i_LB_WR]]) {
			Data.sd.item [Data.sd.equip [0]] = Data.EQ_EXP2 [1 + Data.sd.item [Data.i_LB_WR]];
			if (Data.e0 [0] != 100)
				Data.e0 [0] = 101;
		}
		if (Data.csv_item [Data.sd.equip [1]].TYPE == 10 && Data.sd.item [Data.sd.equip [1]] >= Data.EQ_EXP2 [1 + Data.sd.item [Data.i_LB_A1]]) {
			Data.sd.item [Data.sd.equip [1]] = Data.EQ_EXP2 [1 + Data.sd.item [Data.i_LB_A1]];
			if (Data.e0 [1] != 100)
				Data.e0 [1] = 101;
		}
		if (Data.csv_item [Data.sd.equip [1]].TYPE == 11 && Data.sd.item [Data.sd.equip [1]] >= Data.EQ_EXP2 [1 + Data.sd.item [Data.i_LB_A2]]) {
			Data.sd.item [Data.sd.equip [1]] = Data.EQ_EXP2 [1 + Data.sd.item [Data.i_LB_A2]];
			if (Data.e0 [1] != 100)
				Data.e0 [1] = 101;
		}
		if (Data.csv_item [Data.sd.equip [2]].TYPE == 20 && Data.sd.item [Data.sd.equip [2]] >= Data.EQ_EXP2 [1 + Data.sd.item [Data.i_LB_H1]]) {
			Data.sd.item [Data.sd.equip [2]] = Data.EQ_EXP2 [1 + Data.sd.item [Data.i_LB_H1]];
			if (Data.e0 [2] != 100)
				Data.e0 [2] = 101;
		}
		if (Data.csv_item [Data.sd.equip [2]].TYPE == 21 && Data.sd.item [Data.sd.equip [2]] >= Data.EQ_EXP2 [1 + Data.sd.item [Data.i_LB_H2]]) {
			Data.sd.item [Data.sd.equip [2]] = Data.EQ_EXP2 [1 + Data.sd.item [Data.i_LB_H2]];
			if (Data.e0 [2] != 100)
				Data.e0 [2] = 101;
		}
		//バーを増やす
		if (Data.e0 [0] < 100) {
			// The gauge mark selects the display: below 100 is a normal fill to the slot's value,
			// 100 uses SetGage2, and 101 uses SetGage3.
			item_sword.SetGage (Data.sd.item [Data.sd.equip [0]]);
		} else if (Data.e0 [0] == 100) {
			item_sword.SetGage2 ();
		} else if (Data.e0 [0] == 101) {
			item_sword.SetGage3 ();
		}
		if (Data.e0 [1] < 100) {
			item_armor.SetGage (Data.sd.item [Data.sd.equip [1]]);
		} else if (Data.e0 [1] == 100) {
			item_armor.SetGage2 ();
		} else if (Data.e0 [1] == 101) {
			item_armor.SetGage3 ();
		}
		if (Data.e0 [2] < 100) {
			item_helm.SetGage (Data.sd.item [Data.sd.equip [2]]);
		} else if (Data.e0 [2] == 100) {
			item_helm.SetGage2 ();
		} else if (Data.e0 [2] == 101) {
			item_helm.SetGage3 ();
		}
	}

	public void ZeroBar (byte to)
	{
		// to selects the slot: 0 weapon, 1 armour, 2 helm. SetEquip then redraws all three.
		if (to == 0) {
			item_sword.SetGage4 ();
		}
		if (to == 1) {
			item_armor.SetGage4 ();
		}
		if (to == 2) {
			item_helm.SetGage4 ();
		}
		SetEquip ();
	}

	//メッセージ表示してるか
	public bool GetMessActhive ()
	{
		// The window's active state stands for a message being shown.
		return meswindow.gameObject.activeSelf;
	}

	public void MessageQuake ()
	{
	}

	//メッセージ表示
//	target = number
//	-1.message_pos.y = 0_so_ms;
//	-2.message = YESNO
//	0.nullだったら消す
	public void SetMessage (string mess, int item = 0)
	{
		// -1000 restarts the clock with "end" queued, so the current text fades out and the window
		// hides when MessageCount reaches 1.
		if (item == -1000) {
			MessageCount = 0.0f;
			nextMessage = "end";
			return;
		}
		// Any non-zero code cancels the slow mode.
		if (item < 0 || item > 0) {
			Data.ui.MessageSlow = false;
			MessageSpeed = 4.0f;
		}
		// Codes handled later by Update: -1 top bar that closes itself, -2 YES/NO, -3 to -5 top
		// bars, 0 centre dialogue, positive values an item icon, and 999 a text-only item window.
		ItemMessage = item;
		MessageSpeed = 4.0f;
		// A sub menu that is open is closed whenever a message is set.
		CloseEtcMove ();
		// In the field, a non-negative code resets the window to invisible and flattened and
		// starts a black dimming fade from 0 to 0.6 over 1 s.
		if (Data.is_state == 0 && ItemMessage >= 0) {//中央の大きいやつではない場合
			menu_back.gameObject.SetActive (false);
			meswindow.gameObject.SetActive (false);
			event_back.gameObject.SetActive (false);
			face_image.gameObject.SetActive (false);
			item_mess.gameObject.SetActive (false);
			message.color = new Color (1.0f, 1.0f, 1.0f, 0.0f);
			meswindow.color = new Color (1.0f, 1.0f, 1.0f, 0.0f);
			meswindow.gameObject.transform.localScale = new Vector3 (1.0f, 0.0f, 1.0f);
			menu_back.gameObject.SetActive (true);
			menu_back.color = new Color32 (0, 0, 0, 0);
			// Update stays paused until CompleteMenuBack runs at the end of this fade.
			EventStert = false;//取りこぼし対策(メニューとはブレ)
			// The text then appears at speed 2, which gives 0.5 s per phase.
			iTwe (0.0f, 0.6f, 1.0f, iTween.EaseType.linear, "UpdateMenuBack", "CompleteMenuBack");
			MessageCount = 0.0f;//取りこぼし対策(テキスト表示とはずれる)
			MessageSpeed = 2.0f;//ふぉお取りこぼし対策2
			Face = -2;
		}
		//文字列のg__はイベント関連画像表示
		if (mess != null && mess [0] == 'g') {
			// A string starting with 'g' names an event background image and is not shown as text.
			SetEventGraphic (mess);
		} else if (mess == null) {
			// null closes the window: the clock restarts with "end" queued, and any face portrait
			// fades out over 0.6 s.
			nestFace = -1;
			Face = 0;
			MessageCount = 0.0f;
			nextMessage = "end";
			// During an event the close runs at speed 1, and an active dimmer fades from 0.6 to 0,
			// except when the code is -1.
			if (Data.is_state == STATE.EVENT_1) {
				MessageSpeed = 1.0f;
				if (item != -1) {
					if (menu_back.gameObject.activeSelf) {
						iTwe (0.6f, 0.0f, 0.6f, iTween.EaseType.linear, "UpdateMenuBack", "CompleteMenuBack");
					}
				}
			}
			// The window_sprites 1 and 3 frames close at the faster speed 4.
			if (meswindow.sprite == window_sprites [3] || meswindow.sprite == window_sprites [1]) {
				MessageSpeed = 4.0f;
			}
			if (face_image.color.a > 0) {
				iTwe (face_image.color.a, 0.0f, 0.6f, iTween.EaseType.linear, "UpdateFace", "CompleteFace");
			}
		} else if (meswindow.gameObject.activeSelf == false) {
			//始めての表示
			meswindow.gameObject.SetActive (true);
			// The window was hidden, so there is no old text to fade out.
			nextMessage = mess;
			// Starting at 0.999 means the very next step crosses 1 and applies the text at once:
			// at speed 4 with a 0.016 s frame, the clock reaches 1.063.
			MessageCount = 999.0f * 0.001f;//フキダシバグ対策によるカウント上限変更反映
			// Calls Update directly, so the text is applied in this same frame.
			Update ();
			// A portrait already on screen for another face fades out before the new one arrives.
			if (Face != -2 && Face != 0 && nestFace != 0 && nestFace != Face) {
				iTwe (face_image.color.a, 0.0f, 0.6f, iTween.EaseType.linear, "UpdateFace", "CompleteFace");//フェイス点滅
			}
		} else {
			// The window is already showing, so the clock restarts at 0 and the old text fades out
			// before the new one is applied.
			MessageCount = 0.0f;
			nextMessage = mess;
			//自然会話のみ制限
			if (nestFace == 0) {
				// Speech-bubble talk (nestFace 0) runs at half the usual speed.
				MessageSpeed = 2;
			}
		}
	}

	void Update ()
	{
		// Paused while a dimming fade started by SetMessage is still running.
		if (EventStert == false)
			return;

		// While a face portrait is fading in, the text waits out the delay first.
		if (Messagedelay > 0.0f) {
			Messagedelay -= Time.deltaTime;
		} else if (meswindow.gameObject.activeSelf && MessageCount < 500.0f) {
			// Story mode 2 forces speed 1.2, and slow mode forces 2, overriding whatever
			// SetMessage chose.
			if (Data.eventroot.is_story == 2) {
				MessageSpeed = 1.2f;
			}
			if (Data.ui.MessageSlow) {
				MessageSpeed = 2.0f;
			}
			MessageCount += Time.deltaTime * MessageSpeed;
			// Phase below 1 makes the old text disappear.
			if (MessageCount < 1.0f) {
				// Bubble frames (sprites 0 and 2) fade out; the other frames shrink vertically
				// instead.
				if (meswindow.sprite == window_sprites [0] || meswindow.sprite == window_sprites [2]) {
					meswindow.gameObject.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
					message.color = new Color (1.0f, 1.0f, 1.0f, 1.0f - MessageCount);
					if (nestFace != Face || meswindow.sprite == window_sprites [2]) {
						meswindow.color = new Color (1.0f, 1.0f, 1.0f, 1.0f - MessageCount);
					}
					if (nestFace != Face) {
						if (face_image.color.a > 0.0f) {
							face_image.color = new Color (1.0f, 1.0f, 1.0f, 1.0f - MessageCount);
						}
					}
				} else {
					// Vertical scale follows 1 - MessageCount, so the frame flattens as the clock
					// nears 1.
					meswindow.gameObject.transform.localScale = new Vector3 (1.0f, 1.0f - MessageCount, 1.0f);
					message.color = new Color (1.0f, 1.0f, 1.0f, 1.0f);
					meswindow.color = new Color (1.0f, 1.0f, 1.0f, 1.0f);
				}
			} else {
				// Runs once per message, on the first frame at or past 1; nextMessage is then
				// cleared to null so the later frames go to the fade-in branch.
				if (nextMessage != null) {
					if (nextMessage == "end") {
						// The dimmer is kept for -1 messages, for a queued menu and while a menu
						// is open; otherwise it is hidden with the window.
						if (ItemMessage != -1 && MenuNo_next == -1 && Data.is_state != STATE.MENU_1) {
							menu_back.gameObject.SetActive (false);
						}
						meswindow.gameObject.SetActive (false);
						face_image.gameObject.SetActive (false);
						message.color = new Color (1.0f, 1.0f, 1.0f, 0.0f);
					} else {
						// nextMessage is null from here on, so the layout below is applied only
						// once.
						message.text = nextMessage;
						nextMessage = null;
						//中央大きい画像
						if (ItemMessage == -2) {//YESNO
							// YES/NO prompt: the window is centred at 900×200, and both buttons
							// are shown and enabled again.
							meswindow.sprite = window_sprites [1];
							item_mess.gameObject.SetActive (false);
							YES_button.gameObject.SetActive (true);
							NO_button.gameObject.SetActive (true);
							face_image.gameObject.SetActive (false);
							NO_button.interactable = true;
							YES_button.interactable = true;
							//通常
							mess_pos.anchorMax = mess_pos.anchorMin = new Vector2 (0.5f, 0.5f);
							mess_pos.anchoredPosition = new Vector2 (0, 0 + event_y);
							mess_pos.sizeDelta = new Vector2 (900, 200);
							text_pos.anchoredPosition = new Vector2 (0, 0);
							message.fontSize = 24;
						} else if (ItemMessage <= 0) {
							// Text-only layouts hide the item icon, the YES/NO buttons and the
							// face.
							item_mess.gameObject.SetActive (false);
							YES_button.gameObject.SetActive (false);
							NO_button.gameObject.SetActive (false);
							face_image.gameObject.SetActive (false);
							// Top bar variants, anchored to the top centre: -5 uses frame 0 at
							// 680×260, -4 uses frame 3 at 700×280, and -1 and -3 use frame 3 at
							// 700×120 at y -226.
							if (ItemMessage == -1 || ItemMessage == -3 || ItemMessage == -4 || ItemMessage == -5) {
								if (ItemMessage == -5) {
									meswindow.sprite = window_sprites [0];
								} else {
									meswindow.sprite = window_sprites [3];
								}
								message.fontSize = 23;
								//移動街メニューバー
								mess_pos.anchorMax = mess_pos.anchorMin = new Vector2 (0.5f, 1.0f);
								if (ItemMessage == -4 || ItemMessage == -5) {
									if (ItemMessage == -5) {
										message.fontSize = 23;
										mess_pos.anchoredPosition = new Vector2 (0, -290);
										mess_pos.sizeDelta = new Vector2 (680, 260);
									} else {
										message.fontSize = 23;
										mess_pos.anchoredPosition = new Vector2 (0, -290);
										mess_pos.sizeDelta = new Vector2 (700, 280);
									}
								} else {
									mess_pos.anchoredPosition = new Vector2 (0, -226);
									mess_pos.sizeDelta = new Vector2 (700, 120);
								}
								text_pos.anchoredPosition = new Vector2 (0, 0);
							} else {
								// Code 0, the centre dialogue: this also tells eventroot that the
								// next step may proceed and sets the player's time to 0.5.
								message.fontSize = 26; 
								mess_pos.anchorMax = mess_pos.anchorMin = new Vector2 (0.5f, 0.5f);
								mess_pos.anchoredPosition = new Vector2 (0, -200 + event_y);
								mess_pos.sizeDelta = new Vector2 (900, 220);
								text_pos.anchoredPosition = new Vector2 (0, 0);
								meswindow.gameObject.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
								Data.eventroot.next_ok = true;
								Data.playercontroller.time = 0.5f;
								if (nestFace == 0) {
									//自然会話の場合は特殊
									message.fontSize = 26;
									//最大何行打ん
									int line_num = message.text.Split (new char[] { '\n' }).Length - 1;
									mess_pos.sizeDelta = new Vector2 (120 + 1.85f * message.preferredWidth, 120 + 60 * line_num);
									mess_pos.anchoredPosition = new Vector2 (0, 0 + event_y);
									meswindow.sprite = window_sprites [2];
									text_pos.anchoredPosition = new Vector2 (0, 0);
								} else if (Data.sol.intensity >= 1.0f || nestFace == 17 || nestFace == 16) {
									// A set sol intensity, or faces 16 and 17, also use the bubble
									// sizing, but keep the current position.
									message.fontSize = 26;
									int line_num = message.text.Split(new char[] { '\n'}).Length-1;
									mess_pos.sizeDelta = new Vector2 (120f + 1.85f * message.preferredWidth, 120 + 60 * line_num);
									meswindow.sprite = window_sprites [2];
								} else {
									meswindow.sprite = window_sprites [0];
								}
								//顔設定リセット
								if (nestFace == 100) {
									// Face 100 resets to no face; the bubble frame is kept if it
									// was chosen.
									nestFace = 0;
									Face = -2;
									if (meswindow.sprite != window_sprites [2]) {
										meswindow.sprite = window_sprites [0];
									}
								}
								// Bubble talk outside an event, where Face is -2, loads no
								// portrait.
								if (nestFace == 0 && Face == -2) {
									//イベントを通さず自然会話のときは飛ばす
								} else  if (nestFace != 0 && nestFace != Face) {
									string filename = nestFace.ToString ();
									// The portrait path is zero-padded to two digits: face 7 loads
									// "event/ch07".
									filename = "event/ch" + filename.PadLeft (2, '0');
									face_image.sprite = Resources.Load<Sprite> (filename);
									face_image.gameObject.SetActive (true);
									face_image.color = Color.clear;
									// A first portrait, or any portrait in story mode 2, gets the
									// slow entrance: the window and text are hidden, the face
									// fades over 1 s, the text waits 1.5 s, and the player's time
									// is set to 2.51. Otherwise the face fades in over 0.3 s.
									if (Face == -2 || Data.eventroot.is_story == 2) {//恋愛はこれ
										meswindow.color = Color.clear;
										message.color = Color.clear;
										if (Data.eventroot.is_story == 2 || Data.sol.intensity >= 1.0f) {
											iTwe (0.0f, 0.7f, 1.0f, iTween.EaseType.linear, "UpdateFace", "CompleteFace");
										} else {
											iTwe (0.0f, 1.0f, 1.0f, iTween.EaseType.linear, "UpdateFace", "CompleteFace");
										}
										// Speed 1 here makes the fade-in that follows the delay
										// take 1 s.
										Messagedelay = 1.5f;
										MessageSpeed = 1.0f;//これでフキダシ画像も動く
										Data.playercontroller.time = 2.5f + 0.01f;
									} else {
										if (Data.eventroot.is_story == 2 || Data.sol.intensity >= 1.0f) {
											iTwe (0.0f, 0.7f, 0.3f, iTween.EaseType.linear, "UpdateFace", "CompleteFace");
										} else {
											iTwe (0.0f, 1.0f, 0.3f, iTween.EaseType.linear, "UpdateFace", "CompleteFace");
										}
										//もともと表示してあった場合
									}
									// Recording the shown face stops the next message with the
									// same face from reloading or fading it.
									Face = nestFace;
								}else{
									// A message with no face fades out any portrait still visible.
									if (nestFace == 0) {
										if( face_image.color.a > 0.0f){
											Face = nestFace;
											iTwe (face_image.color.a, 0.0f, 0.6f, iTween.EaseType.linear, "UpdateFace", "CompleteFace");
										}
									}
									face_image.gameObject.SetActive (true);
								}
							}
						} else {
							//通常
							MessageSpeed = 4.0f;
							// Positive codes use the item window, with the code as the item id.
							meswindow.sprite = window_sprites [1];
							item_mess.gameObject.SetActive (true);
							YES_button.gameObject.SetActive (false);
							NO_button.gameObject.SetActive (false);
							face_image.gameObject.SetActive (false);
							mess_pos.sizeDelta = new Vector2 (900, 200);
							//getの場合
							if (ItemMessage == 999) {
								// 999 shows text only, with no icon, and the text is centred.
								item_mess.gameObject.SetActive (false);
								text_pos.anchoredPosition = new Vector2 (0, 0);
							} else {
								// The icon sits on the left, so the text is shifted 64 to the
								// right.
								item_mess.gameObject.SetActive (true);
								item_mess.SetItem (ItemMessage, 1);
								text_pos.anchoredPosition = new Vector2 (64, 0);
								// Ids of 427 and above get a taller 300 window and play no pickup
								// sound.
								if (ItemMessage >= 427) {
									mess_pos.sizeDelta = new Vector2 (900, 300);
								} else {
									Sound.PlaySe ("item_get");
								}
							}

							mess_pos.anchorMax = mess_pos.anchorMin = new Vector2 (0.5f, 0.5f);
							mess_pos.anchoredPosition = new Vector2 (0, 0 + event_y);
							message.fontSize = 24;
						}
					}
				} else if (MessageCount < 2.0f) {
					// Phase from 1 to 2: bubbles fade in, and other frames grow back to full
					// height.
					if (meswindow.sprite == window_sprites [0] || meswindow.sprite == window_sprites [2]) {
						meswindow.gameObject.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
						message.color = new Color (1.0f, 1.0f, 1.0f, (MessageCount - 1.0f));
						if (meswindow.color.a != 1.0f) {
							meswindow.color = new Color (1.0f, 1.0f, 1.0f, (MessageCount - 1.0f));
						}
					} else {
						meswindow.gameObject.transform.localScale = new Vector3 (1.0f, (MessageCount - 1.0f), 1.0f);
						message.color = new Color (1.0f, 1.0f, 1.0f, 1.0f);
						meswindow.color = new Color (1.0f, 1.0f, 1.0f, 1.0f);
					}
				}
			}

			if (MessageCount >= 2.0f) {
				// A -1 bar closes itself once the clock passes 16. At speed 4, that is 3.5 s after
				// the text is fully shown.
				if (ItemMessage == -1 && MessageCount > 2.0f + 7.0f * 2.0f) {
					MessageCount = 0.0f;
					nextMessage = "end";
				} else {
					meswindow.gameObject.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
					message.color = new Color (1.0f, 1.0f, 1.0f, 1.0f);
					meswindow.color = new Color (1.0f, 1.0f, 1.0f, 1.0f);
				}
			}
		}
	}

	public void SetEventGraphic (string mess)
	{
		// v is 1 on every path.
		float v = 1.0f;
		if (Data.eventroot.is_story == 2) {
			v = 1.0f;
		}
		// "g_end" fades the current background out over 1 s, or simply hides it if it is already
		// invisible.
		if (mess == "g_end") {
			if (event_back.color.a > 0.0f) {
				iTwe (v, 0.0f, 1.0f, iTween.EaseType.linear, "UpdateEventBack", "CompleteEventBack");
			} else {
				event_back.gameObject.SetActive (false);
			}
		} else {
			// Any other name is loaded from Resources under "event/".
			string filename = "event/" + mess;
			event_back.sprite = Resources.Load<Sprite> (filename);
			event_back.gameObject.SetActive (true);
			event_back.color = Color.clear;
			// The background fades in over 2 s after a 0.4 s delay.
			iTwe (0.0f, v, 2.0f, iTween.EaseType.linear, "UpdateEventBack", "CompleteEventBack", 0.4f);
			// The title image is drawn at scale 3, and all other backgrounds at 3.5.
			if (mess == "g_title") {
				event_back.gameObject.transform.localScale = Vector3.one*3.0f;
			} else {
				event_back.gameObject.transform.localScale = Vector3.one*3.5f;
			}
		}
	}

	//ステータス表示
	public void SetStatusWin ()
	{
		// Builds the whole status text from scratch on each call.
		status_message.gameObject.SetActive (true);
		// Each equipped item's STR counts ×10, DEF ×5 and SPD ×5, and base SPD also counts ×5.
		// With base STR 12 and equipment STR of 1, 0 and 2, STR shows as 42.
		int str = Data.sd.str + (Data.csv_item [Data.sd.equip [0]].STR * 10 + Data.csv_item [Data.sd.equip [1]].STR * 10 + Data.csv_item [Data.sd.equip [2]].STR * 10);
		int def = Data.sd.def + (Data.csv_item [Data.sd.equip [0]].DEF * 5 + Data.csv_item [Data.sd.equip [1]].DEF * 5 + Data.csv_item [Data.sd.equip [2]].DEF * 5);
		int spd = Data.sd.spd * 5 + (Data.csv_item [Data.sd.equip [0]].SPD * 5 + Data.csv_item [Data.sd.equip [1]].SPD * 5 + Data.csv_item [Data.sd.equip [2]].SPD * 5);
		string mess = "";
		mess += "HP :" + Data.sd.hp + "/" + Data.sd.maxhp + "\n";
		mess += "MP :" + Data.sd.mp + "/" + Data.sd.maxmp + "\n";
		// When an item has been clicked, each of its non-zero stats is shown in brackets with the
		// same scaling.
		if (clickItem == 0) {
			mess += ("STR:" + str) + "\n";
			mess += "DEF:" + def + "\n";
			mess += "SPD:" + spd + "\n";
		} else {
			if (Data.csv_item [clickItem].STR == 0) {
				mess += ("STR:" + str) + "\n";
			} else {
				mess += ("STR:" + str) + "(" + (Data.csv_item [clickItem].STR * 10) + ")\n";
			}
			if (Data.csv_item [clickItem].DEF == 0) {
				mess += "DEF:" + def + "\n";
			} else {
				mess += "DEF:" + def + "(" + (Data.csv_item [clickItem].DEF * 5) + ")\n";
			}
			if (Data.csv_item [clickItem].SPD == 0) {
				mess += "SPD:" + spd + "\n";
			} else {
				mess += "SPD:" + spd + "(" + (Data.csv_item [clickItem].SPD * 5) + ")\n";
			}
		}
		mess += "\n";
		// A weapon whose ETC is 0 shows a dash for the MP cost instead of a skill level and cost.
		if (Data.csv_item [Data.sd.equip [0]].ETC == 0) {
			mess += "skill：\n　" + Data.SkillName (Data.csv_item [Data.sd.equip [0]].ETC) + "\n";
			mess += "　消費MP：－\n\n";
		} else {
			mess += "skill：\n　" + Data.SkillName (Data.csv_item [Data.sd.equip [0]].ETC) + " Lv" + Data.SkillLv (Data.sd.equip [0]) + "\n";
			mess += "　消費MP：" + Data.SkillCost (Data.csv_item [Data.sd.equip [0]].ETC) + "\n\n";
		}
		// Lifetime counters shown at the bottom.
		mess += ("ココロ：" + Data.sd.event_num) + "\n";
		mess += ("踏破数：" + Data.sd.move_num) + "\n";
		mess += ("討伐数：" + Data.sd.break_num) + "\n";
		mess += ("習得数：" + Data.sd.lvup_num) + "\n";
		mess += ("攻略数：" + Data.sd.dungeon_num) + "\n";
		mess += ("黒水晶：" + Data.sd.crystal_num) + "";
		status_message.text = mess;
	}

	//指定した時間にvalueをなめらかに変移させる
	private void iTwe (float from, float to, float time
		, iTween.EaseType easetype, string update, string complete = "", float delay = 0)
	{
		// Tweens one float on this GameObject; iTween calls the update and complete methods by
		// name, so renaming any Update* or Complete* method means changing every string passed
		// here. An empty complete string calls nothing at the end.
		iTween.ValueTo (gameObject, iTween.Hash (
			"from", from,
			"to", to,
			"time", time,
			"delay", delay,
			"onupdate", update,
			"oncomplete", complete,
			"easetype", easetype));
	}
}
