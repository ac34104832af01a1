/*
 * The Win32 OPENFILENAME structure, passed to Comdlg32 GetOpenFileName (DrawController).
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// Sequential layout keeps the declared field order when marshalled, and CharSet.Auto picks the
/// platform's string encoding.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
public class OpenFileName
{
    /// <summary>
    /// Per the Win32 structure this must hold the marshalled size of the class before the call.
    /// </summary>
    public int structSize;
    public IntPtr dlgOwner;
    public IntPtr instance;
    public string filter;
    public string customFilter;
    public int maxCustFilter;
    public int filterIndex;
    /// <summary>
    /// Receives the chosen path; maxFile gives its capacity in characters.
    /// </summary>
    public string file;
    public int maxFile;
    public string fileTitle;
    public int maxFileTitle;
    public string initialDir;
    public string title;
    public int flags;
    public short fileOffset;
    public short fileExtension;
    public string defExt;
    public IntPtr custData;
    public IntPtr hook;
    public string templateName;
    public IntPtr reservedPtr;
    public int reservedInt;
    public int flagsEx;
}
