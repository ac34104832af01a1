/*
 * Categories of the chest/puzzle (BX) list (type.json entries with module "bx" name them by code).
 */
public enum BxType
{
    宝箱,
    解谜
}
