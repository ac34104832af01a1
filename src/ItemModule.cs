/*
 * Which list an ItemController builds: the main (mono) filter list or the BX list.
 */
public enum ItemModule
{
    mono,
    bx
}
