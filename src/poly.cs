/*
 * Groups map points into nested cluster markers and moves each level in depth as the camera's
 * field of view changes. On Start, a poly with more than one child copies its children into
 * tempChildOBJs. polymer() then keeps taking the first remaining point and gathering the others
 * within radius / layerDeep of a running centroid. A group of two or more becomes a new marker
 * carrying its own poly one layer deeper, and a lone point is filed in singlePolyChildOBJs. Each
 * spawned poly clusters its own members in its Start, so the hierarchy deepens until no pass finds
 * a group of two. Updated, subscribed to the camera's FOVComplete event, tweens markers and
 * members toward z 0 or z 1000 according to the zoom level.
 */
using DG.Tweening;
using System.Collections.Generic;
using JEngine.Core;
using UnityEngine;

public class poly : MonoBehaviour
{
    public List<GameObject> childOBJs = new List<GameObject>();
    public List<GameObject> tempChildOBJs = new List<GameObject>();
    public List<GameObject> polyChildOBJs = new List<GameObject>();

    public List<GameObject> singlePolyChildOBJs = new List<GameObject>();
    public List<GameObject> childPolyOBJs = new List<GameObject>();
    public float radius = 500;
    public float layerDeep = 1;
    public Sprite img;
    // Start is called before the first frame update
    void Start()
    {
        Camera.main.GetComponent<cameraController>().FOVComplete += Updated;
        if(childOBJs.Count > 1)
        {
            tempChildOBJs = new List<GameObject>(childOBJs);
            polymer();
        }
    }
    /// <summary>
    /// When radius / layerDeep is positive, each pass removes at least the first remaining point,
    /// since that point is at distance 0 from itself; the recursion therefore ends after at most
    /// one call per point.
    /// </summary>
    void polymer()
    {
        if (tempChildOBJs.Count > 1)
        {
            Vector2 pos = tempChildOBJs[0].GetComponent<xy>().vector2;

            polyChildOBJs.Clear();
            foreach (var obj in tempChildOBJs)
            {
                Vector2 c = obj.GetComponent<xy>().vector2;
                if (Mathf.Abs((pos - c).magnitude) < radius/ layerDeep)
                {
                    polyChildOBJs.Add(obj);
                    // The centre moves as members join, so later points are compared to the
                    // group's average, not to the first point.
                    pos = GetCenter(polyChildOBJs);
                }
            }
            if (polyChildOBJs.Count > 1)
            {
                GameObject point = Object.Instantiate(JResource.LoadRes<GameObject>("PointSP 1.prefab", JResource.MatchMode.AutoMatch));
                point.transform.position = pos;
                point.AddComponent<poly>();
                point.GetComponent<poly>().layerDeep = layerDeep + 1;
                point.GetComponent<SpriteRenderer>().sprite = point.GetComponent<poly>().img = img;
                foreach (var obj in polyChildOBJs)
                {
                    point.GetComponent<xy>().childPOIs.Add(obj);
                    point.GetComponent<poly>().tempChildOBJs.Add(obj);
                    point.GetComponent<poly>().childOBJs.Add(obj);
                    tempChildOBJs.Remove(obj);
                }
                // Marker size grows with membership, e.g. 6 members give 1.25 + 0.2 = 1.45.
                point.GetComponent<FixSize>().sizeDelta = 1.25f + polyChildOBJs.Count / 30f;
                childPolyOBJs.Add(point);
            }
            else if(polyChildOBJs.Count == 1)
            {
                singlePolyChildOBJs.Add(tempChildOBJs[0]);
                tempChildOBJs.Remove(tempChildOBJs[0]);
                foreach (var obj in polyChildOBJs)
                {
                    tempChildOBJs.Remove(obj);
                }
            }
            else
            {
                singlePolyChildOBJs.Add(tempChildOBJs[0]);
                tempChildOBJs.Remove(tempChildOBJs[0]);
            }
            polymer();
        }
        else if(tempChildOBJs.Count == 1)
        {
            Debug.Log("?????");
            singlePolyChildOBJs.Add(tempChildOBJs[0]);
            tempChildOBJs.Remove(tempChildOBJs[0]);
        }
    }
    Vector2 GetCenter(List<GameObject> objs)
    {
        Vector2 sum = Vector2.zero;
        foreach (var obj in objs)
        {
            sum += new Vector2(obj.GetComponent<xy>().vector2[0], obj.GetComponent<xy>().vector2[1]);
        }
        return sum / objs.Count;
    }
    void Updated(float res)
    {
        // The zoom value becomes a level, e.g. res 0.95 gives (int)10.5 = 10, which equals 11 -
        // layerDeep for layerDeep 1. A lower level expands this marker into its members, and a
        // higher one moves everything to z 1000.
        if ((int)((res + 0.1f) * 10) == 11 - layerDeep)
        {
            transform.DOMoveZ(0, 0.2f);
            foreach (var point in childOBJs)
            {
                point.transform.DOMoveZ(1000, 0.2f);
            }

        }
        else if ((int)((res + 0.1f) * 10) < 11 - layerDeep)
        {
            transform.DOMoveZ(1000, 0.2f);
            foreach (var point in singlePolyChildOBJs)
            {
                point.transform.DOMoveZ(0, 0.2f);
            }
            if(childPolyOBJs.Count == 0)
            {
                foreach (var point in childOBJs)
                {
                    point.transform.DOMoveZ(0, 0.2f);
                }
            }
        }
        else
        {
            transform.DOMoveZ(1000, 0.2f);
            foreach (var point in childOBJs)
            {
                point.transform.DOMoveZ(1000, 0.2f);
            }
        }
    }
}
