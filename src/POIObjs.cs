/*
 * Holds a serialized list of POI entries on a scene object, editable in the inspector.
 */
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class POIObjs : MonoBehaviour
{
    public List<POI> pOIObjs;

}
