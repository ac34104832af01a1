/*
 * Island forms (抢点 islands). Name_ID_State_OBJ lists, per island name and form key ("a-b"), the
 * POIs that belong to that form; the scene gives every island its form keys, and polymerization
 * adds the POIs. Name_State holds each island's current form; a POI of another form is shown
 * dimmed (POIObj.CheckQDState). currentQDSwitcher is the form chooser shown over a clicked island;
 * a click on the empty map removes it.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

public class QDController : SerializedMonoBehaviour
{
    private static QDController instance;
    public static QDController Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("QDController");
                instance = go.AddComponent<QDController>();
            }
            return instance;
        }
    }

    public Dictionary<string, Dictionary<string, List<GameObject>>> Name_ID_State_OBJ = new Dictionary<string, Dictionary<string, List<GameObject>>>();
    public Dictionary<string, string> Name_State = new Dictionary<string, string>();
    public QDSwitcher currentQDSwitcher;

    private void Awake()
    {
        instance = this;
    }

    public class QDSwitcher : MonoBehaviour
    {
        public void Remove()
        {
            Destroy(gameObject);
        }
    }
}
