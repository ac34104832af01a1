/*
 * The maps MapSelect switches between. 提瓦特大陆 is the main map (value 0), the one the POI
 * coordinates and the tracker's map 0 belong to; 地图 is the map in front at start, before the first
 * area is loaded. PlayerPref saves the per-map lists by name.
 */
public enum Map
{
    提瓦特大陆 = 0,
    地图,
    渊下宫,
    三界路飨祭,
    地下矿区,
    琉形蜃境
}
