/*
 * Switches the displayed map and carries the user's selections across. Awake builds a map-to-areas
 * table, applies the starting map's textures and brings only Map.地图 forward. SwitchMap to a
 * different map shrinks the shader's SphereSide and moves the camera. At the shrunk point it
 * deselects everything, saves or drops the selections, brings the new map forward, restores
 * selections and swaps textures. It then grows SphereSide back and closes the JumpScene overlay.
 * Switching to the current map only refreshes selections, moves the camera and closes the overlay.
 */
using DG.Tweening;
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class MapSelect : SerializedMonoBehaviour
{
    public static MapSelect Instance;
    /// <summary>
    /// Per map, IdleSave keeps "area_showName" strings for the selections held when that map was
    /// left. IdleSaveFast keeps the select objects that are clicked again on return.
    /// </summary>
    public Dictionary<Map, List<string>> IdleSave = new Dictionary<Map, List<string>>();
    public Dictionary<Map, List<ItemSelect>> IdleSaveFast = new Dictionary<Map, List<ItemSelect>>();
    public Dictionary<Map, List<Area>> MapArea = new Dictionary<Map, List<Area>>();
    public Dictionary<Map, RectTransform> MapTransform = new Dictionary<Map, RectTransform>();
    public Dictionary<Map, Texture2D> MapTexture = new Dictionary<Map, Texture2D>();
    public Dictionary<Map, Texture2D> MapTexture2 = new Dictionary<Map, Texture2D>();
    /// <summary>
    /// Passed as the DOFloat duration, so each half of the shader transition lasts this many
    /// seconds, 0.425 by default.
    /// </summary>
    public float SphereSide = 0.425f;
    public ItemAreaController itemAreaController;
    public Map CurrentSelectMap;
    public Transform CancelContent;
    public AutoMapSwitch autoMapSwitch;
    public Material material;
    public Canvas matCanvas;
    public AreaTransformDictionary AreaTransform;

    private void Awake()
    {
        Instance = this;

        // Inverts each area's areaMapList, which maps area to map, into MapArea, which maps a map
        // to all of its areas.
        foreach (var areaList in itemAreaController.listArea)
        {
            foreach (var areaMap in areaList.areaMapList)
            {
                if (!MapArea.ContainsKey(areaMap.Value))
                {
                    MapArea.Add(areaMap.Value, new List<Area>() { areaMap.Key });
                }
                else
                {
                    MapArea[areaMap.Value].Add(areaMap.Key);
                }

            }
        }
        // Both texture dictionaries must contain the starting CurrentSelectMap, or Awake throws
        // KeyNotFoundException.
        material.SetTexture("OSTexture", MapTexture[CurrentSelectMap]);
        material.SetTexture("OutLineAlpha", MapTexture2[CurrentSelectMap]);

        // Gives every Map value an empty list, so SwitchMap can index any map. Add throws if a key
        // is already present.
        foreach (Map en in Enum.GetValues(typeof(Map)))
        {
            IdleSave.Add(en, new List<string>());
            IdleSaveFast.Add(en, new List<ItemSelect>());
        }

        // A zero-duration tween places Map.地图 at z 0 and every other map at z 1000, so only that
        // map is in front at start.
        foreach (var item in MapTransform)
        {
            if (item.Key == Map.地图)
            {
                item.Value.DOLocalMoveZ(0, 0);
            }
            else
            {
                item.Value.DOLocalMoveZ(1000, 0);
            }
        }

    }

    private void Start()
    {
    }


    public void SwitchMap(Map map, bool fastMode = true)
    {
        if (CurrentSelectMap != map)
        {
            // Order 98 raises the transition canvas above the scene for the swap; the completion
            // callback below lowers it to -98.
            matCanvas.sortingOrder = 98;
            Camera.main.GetComponent<cameraController>().ChangeFOVAndPositionbyIndex(2048, AreaTransform[itemAreaController.area].position, 0.4f, 0.4f);
            // Tweens the shader to -0.01. Everything below runs only once it ends, so the swap
            // happens at the shrunk point.
            material.DOFloat(-0.01f, "SphereSide", SphereSide).SetEase(Ease.InOutQuad).onComplete = delegate
            {

                if (fastMode)
                {
                    // Fast mode overwrites the leaving map's saved lists with the current
                    // selections. Each item's Click then deselects it, and ClickAudio is turned
                    // off to keep this silent.
                    IdleSave[CurrentSelectMap].Clear();
                    IdleSaveFast[CurrentSelectMap].Clear();
                    foreach (var item in CancelContent.GetComponentsInChildren<ItemCancel>())
                    {
                        IdleSave[CurrentSelectMap].Add(item.area + "_" + item.showName);
                        if (item.itemSelect != null)
                        {
                            IdleSaveFast[CurrentSelectMap].Add(item.itemSelect);
                            item.itemSelect.ClickAudio = false;
                        }
                        if (item.bxSelect != null)
                        {
                            IdleSaveFast[CurrentSelectMap].Add(item.bxSelect);
                            item.bxSelect.ClickAudio = false;
                        }
                        item.Click();
                    }
                    // An ItemCancel that has both selects adds one name but two objects. If a map
                    // saved two such items, that gives 2 names and 4 objects, and the mismatch
                    // makes the restore fall back to the non-fast path. A map never visited has 0
                    // and 0, so fast mode stays on.
                    if (IdleSave[map].Count != IdleSaveFast[map].Count)
                    {
                        fastMode = false;
                    }
                }
                else
                {
                    foreach (var item in CancelContent.GetComponentsInChildren<ItemCancel>())
                    {
                        if (item.itemSelect != null)
                            item.itemSelect.ClickAudio = false;
                        if (item.bxSelect != null)
                            item.bxSelect.ClickAudio = false;
                        item.Click();
                    }
                }

                foreach (var item in MapTransform)
                {
                    if (item.Key == map)
                    {
                        item.Value.DOLocalMoveZ(0, 0);
                    }
                    else
                    {
                        item.Value.DOLocalMoveZ(1000, 0);
                    }
                }
                // Updated only after deselection, because the save steps above index by the map
                // being left.
                CurrentSelectMap = map;

                if (fastMode)
                {
                    BXSwitch.Instance.ReClick();
                    TypeChoose.Instance.ReClicked();
                    // Clicking each saved object again, with ClickAudio off, reselects what was
                    // active when this map was last left.
                    foreach (var item in IdleSaveFast[map])
                    {
                        item.ClickAudio = false;
                        item.Click();
                    }
                }
                else
                {
                    BXSwitch.Instance.ReMapClick();
                    TypeChoose.Instance.ReMapClicked();
                }
                ClickPOI.Instance.Click();
                material.SetTexture("OSTexture", MapTexture[CurrentSelectMap]);
                material.SetTexture("OutLineAlpha", MapTexture2[CurrentSelectMap]);
                // Grows SphereSide back to 0.4. Only after that tween ends does the canvas drop
                // behind and the overlay close.
                material.DOFloat(0.4f, "SphereSide", SphereSide).SetEase(Ease.InOutQuad).onComplete = delegate
                {
                    matCanvas.sortingOrder = -98;
                    JumpScene.Instance.Close();
                };

            };
        }
        else
        {
            // No shader transition on the same map. The camera move takes 0.6 seconds, and the
            // overlay closes after the same delay.
            if (fastMode)
            {
                BXSwitch.Instance.ReClick();
                TypeChoose.Instance.ReClicked();
            }
            else
            {
                // Adds the current select objects to this map's IdleSaveFast list without clearing
                // it, and silences their clicks before the re-map refresh.
                foreach (var item in CancelContent.GetComponentsInChildren<ItemCancel>())
                {
                    if (item.itemSelect != null)
                    {
                        IdleSaveFast[CurrentSelectMap].Add(item.itemSelect);
                        item.itemSelect.ClickAudio = false;
                    }
                    if (item.bxSelect != null)
                    {
                        IdleSaveFast[CurrentSelectMap].Add(item.bxSelect);
                        item.bxSelect.ClickAudio = false;
                    }
                }
                BXSwitch.Instance.ReMapClick();
                TypeChoose.Instance.ReMapClicked();
            }
            Camera.main.GetComponent<cameraController>().ChangeFOVAndPositionbyIndex(2048, AreaTransform[itemAreaController.area].position, 0.6f, 0.6f);
            JumpScene.Instance.Invoke("Close", 0.6f);
        }
    }
}
