/*
 * Each instance draws one tile of one map layer on a grid that wraps around the camera. When a
 * tile drifts more than 5 columns or 7 rows from the camera it jumps a whole grid span, reloads
 * its chip index from the map data and picks a sprite and tint from the cell's flags. Every frame
 * its colour eases toward a target that brightens near the player. Data.update is a shared
 * counter: updatechip raises it, so each tile that did not move re-evaluates its sprite once on a
 * later frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapController : MonoBehaviour {
	public SpriteRenderer mySpriteRenderer;

	public int x, y, layer;

	public Color target_color;
	/// <summary>
	/// Last Data.update value this tile handled; a mismatch triggers a re-evaluation.
	/// </summary>
	public int update = -1;
	/// <summary>
	/// Zero-based chip index; a stored value of 0 becomes -1, meaning an empty cell.
	/// </summary>
	public int mapchip = -1;

	void Awake () {
		mapchip = -1;
		target_color = Color.white;
	}

	// Use this for initialization
	void Start () {
      
	}

	// Update is called once per frame
	void Update () {

        var moved = false;

        if (mySpriteRenderer.enabled)
        {
            // A scale above 10 only comes from chip 390 being enlarged to 25.
            if(this.gameObject.transform.localScale.x > 10.0f || mapchip == 390)
            {
                target_color = Color.white;
                // Cycles ten effect frames: MainTime 2.37 gives 23 % 10 = 3, so sprite 114.
                mySpriteRenderer.sprite = Data.eff_sprites[111 + (int)(Data.MainTime * 10.0f) % 10];
            }
            else
            if (layer == 1 && mapchip > 383)
            {
                target_color = Color.white;
            }
            mySpriteRenderer.color = target_color;
            if (mySpriteRenderer.enabled)
            {

                var vec = transform.position - Data.playercontroller.pos;
                // Manhattan distance plus a tenth of the squared distance: an offset of (3,4)
                // gives 7 + 2.5 = 9.5.
                var d = Mathf.Abs(vec.x) + Mathf.Abs(vec.y) + (vec.x * vec.x + vec.y * vec.y) * 0.1f;

                var range = 1000.0f * 0.7f;


                // Capping at 700 keeps the brightness terms below from going under their base
                // values.
                if (d >= range) d = range;
                if (this.gameObject.transform.localScale.x > 10.0f || mapchip == 390)
                {

                }
                else
                {
                    if (layer == 1 && mapchip > 383) goto TUGI;

                    if (mapchip % 32 >= 18)
                    {
                        // At d = 9.5 this gives (700 - 9.5) * 0.0015 + 0.5 ≈ 1.54; at the cap it
                        // is 0.5.
                        d = (range - d) * 0.0015f + 0.5f;
                        target_color = new Color(d * 0.9f, d * 0.9f, d * 0.9f);
                    }
                    else
                    if (Data.GetFlag(x + y * Data.MAP_X) == 1)
                    {
                        // A second flag set, stored MAP_SIZE entries further on, gives a plain
                        // grey; otherwise the tint leans red.
                        if (Data.GetFlag(Data.MAP_SIZE + x + y * Data.MAP_X) == 1)
                        {
                            d = (range - d) * 0.0015f + 0.5f;
                            target_color = new Color(d, d, d);
                        }
                        else
                        {
                            d = (range - d) * 0.0010f + 0.5f;
                            target_color = new Color(d * 1.5f, d * 0.7f, d * 0.7f);
                        }

                    }
                    else
                    {
                        // Unflagged cells fade from about 1.04 at the player down to 0.2 at the
                        // cap.
                        d = (range - d) * 0.0012f + 0.2f;
                        target_color = new Color(d * 0.9f, d * 0.9f, d * 0.9f);
                    }
                }
                TUGI:

                mySpriteRenderer.color = target_color * Data.parSa + mySpriteRenderer.color * (1.0f - Data.parSa); ;
            }
        }

        // Wrap step: with camPosX 20, a tile at x 14 is below 15 and jumps forward by MAP_NUM_X.
        // Each axis moves at most one span per frame.
        if (x < (Data.camPosX - 5))
        {
            moved = true;
            x += Data.MAP_NUM_X;
        }
        if (x > (Data.camPosX + 5))
        {
            moved = true;
            x -= Data.MAP_NUM_X;
        }
        // Rows are compared with -camPosY because world y is drawn as -y.
        if (y < (-Data.camPosY - 7))
        {
            moved = true;
            y += Data.MAP_NUM_Y;
        }
        if (y > (-Data.camPosY + 7))
        {
            moved = true;
            y -= Data.MAP_NUM_Y;
        }   

        if (moved)
        {
            transform.position = new Vector3(x * Data.CHIP_SIZE, -y * Data.CHIP_SIZE);


            if (layer == 0)
                mapchip = Data.mapdata.layer.Get(x, y) - 1;
            if (layer == 1)
                mapchip = Data.mapdata.layer2.Get(x, y) - 1;

            // Hides empty cells and, on layer 1, chips above 447.
            if (mapchip <= -1 ||
                layer == 1 && (mapchip == -1 || mapchip > 447))
            {
                mySpriteRenderer.enabled = false;
            }
            else
            {
                mySpriteRenderer.enabled = true;
            }

            if (mapchip > -1)
            {
                mySpriteRenderer.sprite = Data.map_sprites[mapchip];
                // Layer-0 chips with index mod 32 of 18 or more take their sprite from nearby
                // flagged cells instead.
                if (mapchip % 32 >= 18 && layer == 0)
                {
                    CheckNearOpen();
                }
                else
                {
                    target_color = Color.white;
                    if (Data.GetFlag(x + y * Data.MAP_X) == 1)
                    {
                        if (Data.GetFlag(Data.MAP_SIZE + x + y * Data.MAP_X) != 1)
                        {
                            target_color = new Color(1.5f, 0.7f, 0.7f);
                        }
                    }
                    else
                    {
                        if (layer == 0)
                        {
                            // Unflagged cells use the alternate sprite 512 entries on; on layer 1
                            // only chips 320 to 334 have one.
                            mySpriteRenderer.sprite = Data.map_sprites[mapchip + 512];
                        }
                        else
                        if (mapchip >= 320 && mapchip <= 334)
                        {
                            mySpriteRenderer.sprite = Data.map_sprites[mapchip + 512];
                        }

                        target_color = new Color(0.8f, 0.8f, 0.8f);
                    }
                }
            }
            if (mapchip == 390)
            {
                // Chip 390 is drawn enlarged with an effect sprite, which the scale test at the
                // top of Update later picks up.
                this.gameObject.transform.localScale = new Vector3(25, 25, 1);
                mySpriteRenderer.sprite = Data.eff_sprites[111];
            }
            else
            {
                this.gameObject.transform.localScale = new Vector3(2, 2, 1);
            }
        }
        else
        {
            // Tiles that did not move refresh once per change of Data.update.
            if (update != Data.update && mapchip > -1)
            {
                update = Data.update;


                if (mapchip % 32 >= 18 && layer == 0)
                {
                    CheckNearOpen();
                }
                else
                {
                    target_color = Color.white;
                    if (Data.GetFlag(x + y * Data.MAP_X) == 1)
                    {
                        if(layer == 0)
                        {
                            // Re-reads the chip so a changed map cell shows its current sprite.
                            mapchip = Data.mapdata.layer.Get(x, y) - 1;
                            mySpriteRenderer.sprite = Data.map_sprites[mapchip];
                        }
                        else
                        if (mapchip >= 320 && mapchip <= 334)
                        {
                            mySpriteRenderer.sprite = Data.map_sprites[mapchip];
                        }


                        if (Data.GetFlag(Data.MAP_SIZE + x + y * Data.MAP_X) != 1)
                        {
                            target_color = new Color(1.5f, 0.7f, 0.7f);
                        }
                    }
                    else
                    {
                        if (layer == 0)
                        {
                            mySpriteRenderer.sprite = Data.map_sprites[mapchip + 512];
                        }
                        else
                        if (mapchip >= 320 && mapchip <= 334)
                        {
                            mySpriteRenderer.sprite = Data.map_sprites[mapchip + 512];
                        }

                        target_color = new Color(0.8f, 0.8f, 0.8f);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Scores flagged cells in a 5×5 window; each adds 4 minus its Manhattan distance, so the
    /// centre adds 4 and a direct neighbour 3.
    /// </summary>
    void CheckNearOpen()
    {
        var open_weight = 0;
        var range = 2;
        if (layer == 0)
            mapchip = Data.mapdata.layer.Get(x, y) - 1;
        if (layer == 1)
            mapchip = Data.mapdata.layer2.Get(x, y) - 1;

        for (int i = x - range; i <= x + range; i++)
        {
            for (int j = y - range; j <= y + range; j++)
            {
                // Cells outside the map are skipped, so edge tiles score from a smaller window.
                if (i >= 0 && i < Data.MAP_X &&
                    j >= 0 && j < Data.MAP_Y &&
                 Data.GetFlag(i + j * Data.MAP_X) == 1)
                {

                    open_weight += range + range - (Mathf.Abs(x - i) + Mathf.Abs(y - j));


                }
            }
        }

   
        // A lone flagged diagonal neighbour scores 2 and keeps the alternate sprite; a lone direct
        // neighbour scores 3 and shows the normal one.
        if (open_weight < 3)
        {
            mySpriteRenderer.sprite = Data.map_sprites[mapchip + 512];
        }
        else
        {
             mySpriteRenderer.sprite = Data.map_sprites[mapchip];
        }

        target_color = Color.white;

    }


    /// <summary>
    /// Reloads this tile from the map data after a change. Unlike the wrap path, chips above 447
    /// are hidden on both layers here.
    /// </summary>
    public void updatechip()
    {
        if (layer == 0)
            mapchip = Data.mapdata.layer.Get(x, y) - 1;
        if (layer == 1)
            mapchip = Data.mapdata.layer2.Get(x, y) - 1;

        if (mapchip == -1 || mapchip > 447)
        {
            mySpriteRenderer.enabled = false;
        }
        else
        {
            mySpriteRenderer.enabled = true;
        }

        if (mapchip > -1)
            mySpriteRenderer.sprite = Data.map_sprites[mapchip];

        if (mapchip == 390)
        {
            this.gameObject.transform.localScale = new Vector3(25, 25, 1);
            mySpriteRenderer.sprite = Data.eff_sprites[111];
        }
        else
        {
            this.gameObject.transform.localScale = new Vector3(2, 2, 1);
        }

        // Here the neighbour check runs on either layer.
        if (mapchip % 32 >= 18)
        {
            CheckNearOpen();
        }
        else
        {
            target_color = Color.white;
        }
        // Raising the shared counter makes every other tile re-evaluate on its next Update.
        Data.update++;
    }
}
