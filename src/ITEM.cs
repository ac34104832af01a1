/*
 * One filter entry's item: its name (also the translation key), id, shown flag and default refresh
 * time (non-zero means the item respawns).
 */
using System;

[Serializable]
public class ITEM
{
    public string layer_name;
    public int layer_id;
    public bool layer_show;
    public int layer_time;
}
