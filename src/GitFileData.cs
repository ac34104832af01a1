/*
 * Serializable holder of five string fields, with no behaviour of its own.
 */
using System;

[Serializable]
public class GitFileData
{
    public string ID;
    public string Description;
    public string Content;
    public string Time;
    public string Date;
}
