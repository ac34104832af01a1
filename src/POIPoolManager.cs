/*
 * Keeps a pool of POI marker objects that are built up front and handed out by POI id with a
 * per-id use count. Start fills a stack with 1000 instances parked at z 1000. GetPOI binds a stack
 * object to an id on first request, and increments the count on later ones. ReleasePOI and
 * ReleasePOIs decrement the count. At zero they reparent the object under the manager and park it
 * again, but leave it bound to its id. DestroyPOI and DestroyAll remove bindings and destroy the
 * objects.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using JEngine.Core;
using UnityEngine;
using Sirenix.OdinInspector;

/// <summary>
/// POI对象池管理器
/// </summary>
public class POIPoolManager : SerializedMonoBehaviour
{
    private static POIPoolManager instance;

    /// <summary>
    /// Creates its own host object if none exists yet; Awake also sets the field when the component
    /// already sits in a scene.
    /// </summary>
    public static POIPoolManager Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("POIPoolManager");
                // A zero-duration tween, so the host moves to z 1000 at once, the same depth given
                // to pooled instances.
                go.transform.DOMoveZ(1000,0);
                instance = go.AddComponent<POIPoolManager>();
            }
            return instance;
        }
    }


    /// <summary>
    /// Unbound instances; once popped, an object is never pushed back.
    /// </summary>
    private Stack<GameObject> _stack_poi = new Stack<GameObject>();

    public Dictionary<int, GameObject> _dic_poi = new Dictionary<int, GameObject>();
    /// <summary>
    /// Use count per POI id, kept in step with _dic_poi.
    /// </summary>
    public Dictionary<int, int> _dic_num = new Dictionary<int, int>();


    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        GeneratePOIs(1000);
    }

    /// <summary>
    /// 生成POI
    /// </summary>
    /// <param name="amountOfPOIs">数量</param>
    private void GeneratePOIs(int amountOfPOIs)
    {
        for (int i = 0; i < amountOfPOIs; i++)
        {
            GameObject poi = Instantiate(JResource.LoadRes<GameObject>("PointSP.prefab"), new Vector3(0, 0, 1000), Quaternion.identity, transform);
            _stack_poi.Push(poi);
        }
        Debug.Log("GeneratePOIs,Now Count is:" + _stack_poi.Count);
    }

    /// <summary>
    /// 获取POI
    /// </summary>
    /// <param name="poiId"></param>
    public GameObject GetPOI(int poiId, out bool isCached, out int showNum)
    {
        // The assignment sets isCached before the branch. For example, id 5 first returns count 1,
        // then 2 on a repeat call.
        if (isCached = _dic_poi.ContainsKey(poiId))
        {
            _dic_num[poiId]++;
            showNum = _dic_num[poiId];
        }
        else
        {
            if (_stack_poi.Count == 0)
            {
                // Refills with another 1000 when the stack is empty, so Pop never meets an empty
                // stack.
                GeneratePOIs(1000);
            }
            _dic_poi.Add(poiId, _stack_poi.Pop());
            _dic_num.Add(poiId, 1);
            showNum = 1;
        }
        return _dic_poi[poiId];
    }

    /// <summary>
    /// 释放POI
    /// </summary>
    /// <param name="poi"></param>
    public void ReleasePOI(GameObject poi)
    {
        int poiId = poi.GetComponent<POIObj>().poiId;
        _dic_num[poiId]--;
        // Released objects stay in _dic_poi, so a later GetPOI for the same id reuses them and
        // raises the count from zero.
        if (_dic_num[poiId] <= 0)
        {
            poi.transform.SetParent(transform);
            poi.transform.DOMoveZ(1000, 0);
        }
    }

    /// <summary>
    /// 销毁POI
    /// </summary>
    /// <param name="poi"></param>
    public void DestroyPOI(GameObject poi)
    {
        // Both maps are keyed by the POIObj id, so removing from one without the other would leave
        // them out of step.
        _dic_num.Remove(poi.GetComponent<POIObj>().poiId);
        _dic_poi.Remove(poi.GetComponent<POIObj>().poiId);

        DestroyImmediate(poi.gameObject);
    }


    /// <summary>
    /// 释放POIs
    /// </summary>
    /// <param name="POIs"></param>
    /// <param name="itemId"></param>
    public void ReleasePOIs(ref Dictionary<int, GameObject> POIs,int itemId)
    {
        // Iterates a copy because entries are removed from POIs inside the loop.
        Dictionary<int, GameObject> poiDic = new Dictionary<int, GameObject>(POIs);
        while (poiDic.Count != 0)
        {
            KeyValuePair<int, GameObject> kvp = poiDic.First();
            POIObj poiObj = kvp.Value.GetComponent<POIObj>();
            // The itemId sprite is dropped only while another remains, so each list keeps at least
            // one entry.
            if (poiObj.spriteNormal.Count > 1)
            {
                poiObj.spriteNormal.Remove(itemId);
            }
            if (poiObj.spriteSelected.Count > 1)
            {
                poiObj.spriteSelected.Remove(itemId);
            }
            _dic_num[poiObj.poiId]--;
            if (_dic_num[poiObj.poiId] <= 0)
            {
                kvp.Value.transform.SetParent(transform);
                kvp.Value.transform.DOMoveZ(1000,0);
                POIs.Remove(kvp.Key);
            }
            else
            {
                // The object is still in use, so it redraws with its remaining sprites.
                poiObj.ResetImage();
            }
            poiDic.Remove(kvp.Key);
        }
    }

    /// <summary>
    /// 销毁所有POI
    /// </summary>
    public void DestroyAll()
    {
        // Only bound objects are destroyed; instances still on the stack remain.
        foreach (var POI in _dic_poi)
        {
            DestroyImmediate(POI.Value);
        }
        _dic_num.Clear();
        _dic_poi.Clear();
    }
    
}
