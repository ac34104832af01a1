/*
 * The maps MapSelect switches between. 地图 is the main map (value 0, the one in front at start);
 * PlayerPref saves the per-map lists by name.
 */
public enum Map
{
    地图 = 0,
    提瓦特大陆,
    渊下宫,
    三界路飨祭,
    地下矿区,
    琉形蜃境
}
