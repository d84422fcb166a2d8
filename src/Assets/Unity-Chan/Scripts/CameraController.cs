/*
 * Moves the main camera each frame and animates a cloud layer in front of it. Outside battle, the
 * camera eases toward the player. In battle, it snaps to a grid position. A shake driven by shared
 * Data fields offsets the camera and the battle background in opposite directions and decays over
 * time. OnGUI turns a one-finger release without a drag into a Tap call.
 */
using UnityEngine;

public class CameraController : MonoBehaviour 
{
	const float ROTATION_SPEED = 5;
	const float ZOOM_SPEED = 200;
	public GameObject cloud;
	/// <summary>
	/// This object's position from the previous Update, used so the cloud's drift cancels camera
	/// movement.
	/// </summary>
	Vector3 old_pos = new Vector3();
		
	bool isDragged = false;
	bool isPinched = false;

	private float QuakeTime = 0.0f;
	/// <summary>
	/// Sign that flips between 1 and -1, so each shake step swings the opposite way.
	/// </summary>
	private float Quake = 1.0f;

	// Use this for initialization
	void Start () 
	{
		
	}
		
	void OnGUI ()
	{
		if( Input.touchCount == 1 && ! isPinched )
		{
			if( Event.current.type == EventType.MouseDrag ) 
			{
				isDragged = true;
			}
			else if( Event.current.type == EventType.MouseUp ) 
			{
				// A release counts as a tap only if no drag came before it; a drag release just
				// clears the flag for the next touch.
				if( ! isDragged )
				{
					Tap (Input.mousePosition);
				}
				else
				{
					isDragged = false;
				}
			}
		}
		else if( Input.touchCount == 0 )
		{
			isPinched = false;
		}
	}
	// Update is called once per frame
	void Update () 
	{
		//位置の調整
		if(Data.is_state != STATE.BATTLE && Data.eventroot.battle_num == 0){
			Vector3 target_pos = new Vector3(Data.player.transform.position.x,Data.player.transform.position.y + Data.DEF_CAM_Y,Data.DEF_CAM_Z);
			// For example, dt 0.02 gives lerp_val 0.9, so the camera covers 10% of the remaining
			// gap this frame.
			float lerp_val = 1.0f - ROTATION_SPEED * Time.deltaTime;
			target_pos = Camera.main.gameObject.transform.position * lerp_val + target_pos * (1.0f - lerp_val);
			Camera.main.gameObject.transform.position = target_pos;
		}else if(Data.is_state == STATE.BATTLE || Data.is_state == STATE.BATTLE_END){
			if(!Data.map.activeSelf){
				// Grid rows grow downward, hence the negated Y.
				Vector3 cam_pos = new Vector3( Data.PosX * Data.CHIP_SIZE, Data.PosY * -Data.CHIP_SIZE , Camera.main.gameObject.transform.position.z );
				cam_pos.x += Data.fCameraQuakeVec.x * Data.fCameraQuake * Quake;
				cam_pos.y += Data.fCameraQuakeVec.y * Data.fCameraQuake * Quake - 0.75f;
				Camera.main.gameObject.transform.position = cam_pos;
			}
			//画面の揺れ調整
			if(Data.eventroot.Battle_BackBmp){
				// The background moves against the camera at half the shake amplitude.
				Vector3 bg_pos = new Vector3(Data.fCameraQuakeVec.x * Data.fCameraQuake * Quake * -0.5f,Data.fCameraQuakeVec.y * Data.fCameraQuake * Quake * -0.5f,Data.eventroot.Battle_BackBmp.transform.localPosition.z);
				Data.eventroot.Battle_BackBmp.transform.localPosition = bg_pos;
			}
		}

		if(Data.fCameraQuakeTime > 0.0f){
			QuakeTime += Time.deltaTime;
			// Each flip, after more than 0.01s, also cuts the amplitude by 5%.
			if(QuakeTime > 0.01f){
				Quake *= -1.0f;
				QuakeTime = 0.0f;
				Data.fCameraQuake *= 0.95f;
			}
			// The timer drains at three times real time, so a value of 1.0 ends after about 0.33s,
			// and then the amplitude is zeroed.
			Data.fCameraQuakeTime -= Time.deltaTime * 3.0f;
			if(Data.fCameraQuakeTime <= 0.0f){
				Data.fCameraQuakeTime = 0.0f;
				Data.fCameraQuake = 0.0f;
			}
		}

		//雲の調整
		if(Camera.main.gameObject.transform.position.z> -20 || !Data.map.activeSelf){
			cloud.SetActive(false);
		}else{
			cloud.SetActive(true);
		}
		Vector3 cloudPosition = cloud.transform.localPosition;
		cloudPosition += new Vector3(2,1,0) * Time.deltaTime  - ( transform.position - old_pos );
		// Wraps the cloud to the opposite edge of a ±51.2 box.
		if( cloudPosition.x > 64 * 0.8f){
			cloudPosition.x = -64 * 0.8f;
		}
		if( cloudPosition.y > 64 * 0.8f){
			cloudPosition.y = -64 * 0.8f;
		}
		if( cloudPosition.x < -64 *0.8f){
			cloudPosition.x = 64 * 0.8f;
		}
		if( cloudPosition.y < -64 *0.8f){
			cloudPosition.y = 64 * 0.8f;
		}
		cloudPosition.z = -(60 + transform.position.z * 1.45f);
		cloud.transform.localPosition = cloudPosition;
		old_pos = transform.position;
	}
		
	void Tap (Vector3 point)
	{

	}
}
