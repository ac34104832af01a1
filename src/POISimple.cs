/*
 * On start, reads a layer's POI JSON from persistent storage. It then finds or creates that
 * layer's canvas and passes the data to its polymerization component with canPol turned off.
 */
using System;
using System.IO;
using JEngine.Core;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class POISimple : MonoBehaviour
{
    public int layerId;
    
    // Start is called before the first frame update
    void Start()
    {
        Request(layerId);
    }

    /// <summary>
    /// Returns default, which is null for a class, when the file is missing or parsing throws. Init
    /// can therefore receive null.
    /// </summary>
    private static T ParseJson<T>(int filename)
    {
        string path;
        try
        {
            path = Application.persistentDataPath + "/Resources/POI_JSON/" + filename + ".json";
            if (!File.Exists(path))
                return default(T);
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(path));
        }
        catch (Exception ex)
        {
            Debug.Log("File Parse" + ex.Message);
            return default(T);
        }
    }

    private void Request(int filename)
    {
        POIs poiJson = ParseJson<POIs>(filename);
        GameObject screenPOI;
        try
        {
            // Find returns null when no child has this name, so .gameObject throws and the catch
            // builds a new canvas.
            screenPOI = transform.Find(filename.ToString()).gameObject;
        }
        catch
        {
            screenPOI = Instantiate(JResource.LoadRes<GameObject>("POICanvasSP.prefab"), transform);
        }
        screenPOI.GetComponent<polymerization>().canPol = false;
        screenPOI.GetComponent<polymerization>().Init(filename, poiJson);
    }
    
    
}
