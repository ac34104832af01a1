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
            JArray t = JArray.Parse(s);

            foreach (var VARIABLE in t)
            {
                if (!datas.Contains(VARIABLE.ToString()))
                {
                    datas.Add(VARIABLE.ToString());
                }
            }
        }

        outStr = JsonConvert.SerializeObject(datas);
    }
}
