// マップデータ（Tiled の TMX、CSV レイヤー）の読み込みと、マップチップ表示オブジェクトの管理
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// CreateMapData reads the TMX map resource into fixed-size layers of tile numbers: the first layer
/// element becomes the terrain, and the second is read twice, into the changeable object layer and
/// a copy of its starting state. mapload creates two display chips per index, one from each map
/// prefab, placed around the camera and kept in a list, so update_chip can refresh them all and
/// update_chip_this only those on a cell just reset from the copy.
/// </summary>
public class TMXLoader : MonoBehaviour
{
	public class Layer
	{
		short[] data = new short[Data.MAP_SIZE];

		public short Get(int x, int y)
		{
			if (x < 0 || y < 0 || x >= Data.MAP_X || y >= Data.MAP_Y) return 0;
			return data[x + y * Data.MAP_X];
		}

		public void Set(int x, int y, int v)
		{
			if (x < 0 || y < 0 || x >= Data.MAP_X || y >= Data.MAP_Y) return;
			data[x + y * Data.MAP_X] = (short)v;
		}
	}

	public Layer layer;        //地形
	public Layer layer2;       //オブジェクト
	public Layer layer2_old;   //オブジェクト（元の状態）
	List<MapController> chips = new List<MapController>();

	public void CreateMapData()
	{
		layer = new Layer();
		layer2 = new Layer();
		layer2_old = new Layer();
		chips.Clear();

		TextAsset tmx = Resources.Load("map", typeof(TextAsset)) as TextAsset;
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(tmx.text);
		XmlNodeList layers = doc.GetElementsByTagName("layer");
		Read(layers[0], layer);
		Read(layers[1], layer2);
		Read(layers[1], layer2_old);
	}

	void Read(XmlNode node, Layer to)
	{
		string[] cells = node["data"].InnerText.Split(',');
		for (int i = 0; i < cells.Length && i < Data.MAP_SIZE; i++)
		{
			// Cell i goes to x = i % MAP_X, y = i / MAP_X, row by row; short.Parse accepts white
			// space around a value but throws on an empty cell.
			to.Set(i % Data.MAP_X, i / Data.MAP_X, short.Parse(cells[i]));
		}
	}

	//カメラの周り 11x15 の表示チップを１枚ずつ作る
	public void mapload(int i)
	{
		if (i >= Data.MAP_NUM_X * Data.MAP_NUM_Y) return;
		AddChip(Data.MapPrefab, i);
		AddChip(Data.MapPrefab2, i);
	}

	void AddChip(GameObject prefab, int i)
	{
		GameObject obj = (GameObject)Instantiate(prefab);
		obj.transform.SetParent(Data.map.transform, false);
		MapController mc = obj.GetComponent<MapController>();
		mc.x = Window(i % Data.MAP_NUM_X, Data.camPosX - 5, Data.MAP_NUM_X);
		mc.y = Window(i / Data.MAP_NUM_X, -Data.camPosY - 7, Data.MAP_NUM_Y);
		obj.transform.position = new Vector3(mc.x * Data.CHIP_SIZE, -mc.y * Data.CHIP_SIZE);
		mc.updatechip();
		chips.Add(mc);
	}

	//min から n 個の範囲で v と同じ余りになる位置
	static int Window(int v, int min, int n)
	{
		// e.g. v 3, min 8, n 11: d = (3 - 8) % 11 = -5, raised to 6, giving 14, the only value in
		// 8..18 that leaves remainder 3.
		int d = (v - min) % n;
		if (d < 0) d += n;
		return min + d;
	}

	public void update_chip()
	{
		foreach (MapController mc in chips) mc.updatechip();
	}

	//踏んだブロックになる
	public void update_chip_this(int x, int y)
	{
		layer2.Set(x, y, layer2_old.Get(x, y));
		foreach (MapController mc in chips)
		{
			if (mc.x == x && mc.y == y) mc.updatechip();
		}
	}
}
