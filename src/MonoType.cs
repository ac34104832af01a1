/*
 * Categories of the main filter list (type.json entries with module "mono" name them by code).
 */
public enum MonoType
{
    矿物,
    植物,
    地标,
    宝箱
}
