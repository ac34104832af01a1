/*
 * At Start, merges the JSON array strings in strs into one JSON array in outStr. Entries are
 * compared by their serialized text, and each distinct entry is kept once in first-seen order.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;

public class markersMargin : MonoBehaviour
{
    public List<string> strs = new List<string>();
    public string outStr;

    void Start()
    {
        List<string> datas = new List<string>();
        foreach (string s in strs)
        {
            JArray array = JArray.Parse(s);

            foreach (var entry in array)
            {
                if (!datas.Contains(entry.ToString()))
                {
                    datas.Add(entry.ToString());
                }
            }
        }

        outStr = JsonConvert.SerializeObject(datas);
    }
}
