/*
 * The map areas. PlayerPref saves them by name ("Area", the per-area dictionaries), and area.json
 * names them by code.
 */
public enum Area
{
    MD,
    LY,
    TCQD,
    ZCQD,
    DQ,
    DQ2,
    DQ3,
    YXG,
    SJLXJ,
    CYJY,
    DXKQ,
    QD28,
    LJXS,
    XM,
    SM,
    SD,
    SY,
    LXSJ
}
