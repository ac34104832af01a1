/*
 * Builds the POI icons at startup. Each numbered JSON file under persistentDataPath is read, a
 * child object named by that number is reused or created, and the data is passed to the child's
 * polymerization component.
 */
using JEngine.Core;
using UnityEngine;
using UnityEngine.U2D;

/// <summary>
/// POI信息的类
/// </summary>
public class POI
{
	public string id;
	public string poptitle;
	public string popupcontent;
	public float[] xy;
}

public class POIController : MonoBehaviour
{
	void Start()
	{
		// Requests files 0–124 and 133, skipping 125 to 132, for 126 in all.
		for (int i = 0; i < 134; i++)
		{
			if (i<125|| i > 132)
			{
				Request(i);
			}
		}
	}

	/// <summary>
	/// 将文件解析
	/// </summary>
	/// <param name="filename">文件名</param>
	/// <returns></returns>
	static T ParseJson<T>(int filename)
	{
		// A missing file, or any read or parse exception, gives default(T), which is null for a
		// class. Request still passes that null to Init.
		try
		{
			var filePath = Application.persistentDataPath + "/Resources/POI_JSON/" + filename + ".json";
			if (!System.IO.File.Exists(filePath))
			{
				return default(T);
			}
			var readText = System.IO.File.ReadAllText(filePath);
			return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(readText);
		}
		catch (System.Exception e)
		{
			//无结果跳过不解析JSON字符串
			print("File Parse" + e.Message);
		}
		return default(T);
	}
	//处理数据
	void Request(int filename)
	{
		var poi = ParseJson<POIs>(filename);

		GameObject go;
		try
		{
			// When no child has that name, Find returns null and reading gameObject throws, so the
			// catch instantiates the prefab under this transform.
			go = transform.Find(filename.ToString()).gameObject;
		}
		catch
		{
			go = Instantiate(JResource.LoadRes<GameObject>("POICanvasSP.prefab", JResource.MatchMode.AutoMatch), transform);
		}
		JResource.LoadRes<SpriteAtlas>("SpriteAtlas.spriteatlas", JResource.MatchMode.AutoMatch);

		go.GetComponent<polymerization>().canPol = false;//集会卡不聚合
		go.GetComponent<polymerization>().Init(filename, poi);
	}
}
