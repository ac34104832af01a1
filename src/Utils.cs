/*
 * Static helpers used across the program: a confirm dialog, JSON reading from files and tokens, a
 * dictionary insert that reports whether anything changed, archive extraction, and IMGUI rectangle
 * drawing from two screen points.
 */
using System;
using System.Collections.Generic;
using System.IO;
using JEngine.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SharpCompress.Archives;
using SharpCompress.Common;
using UnityEngine;

public static class Utils
{
    public static void DoubleTips(string text, Action confirm, Action cancel = null)
    {
        // Each call makes a new dialog from the prefab. The text is passed through
        // CommonTools.SetTranslation before it is shown, and cancel may stay null.
        DoubleTipsController doubleTipsController = GameObject.Instantiate(JResource.LoadRes<GameObject>("DoubleTips.prefab")).GetComponent<DoubleTipsController>();
        doubleTipsController.SetText(CommonTools.SetTranslation(text));
        doubleTipsController.callback = confirm;
        doubleTipsController.CancelCallback = cancel;
    }

    // Takes the full path of the file, extension included.
    public static T ParseJson<T>(string path)
    {
        return JsonConvert.DeserializeObject<T>(File.ReadAllText(path));
    }

    // default(T) when the key is missing; throws when the value does not convert.
    public static T GetValueByKey<T>(this JToken token, string key)
    {
        return token.Value<T>(key);
    }

    // Returns 0 when the key already holds this value, 1 when it was added or replaced.
    public static int AddUniKey<K, V>(this Dictionary<K, V> dic, K key, V value)
    {
        // object.Equals also handles null values. For example, with key "a" already holding 5,
        // adding ("a", 5) returns 0, while adding ("a", 6) replaces the value and returns 1.
        if (dic.TryGetValue(key, out V old) && Equals(old, value))
            return 0;
        dic[key] = value;
        return 1;
    }

    public static int AddUniValue<K, V>(this Dictionary<K, V> dic, K key, V value)
    {
        return dic.AddUniKey(key, value);
    }

    // Extracts every entry of a 7z archive; an empty directory means the archive's own folder.
    public static void DecompressFileToDirectory(string file, string directory)
    {
        // Only the exact empty string takes the archive's folder.
        if (directory == "")
            directory = Path.GetDirectoryName(file);
        using (IArchive archive = ArchiveFactory.Open(file))
            archive.WriteToDirectory(directory, new ExtractionOptions { ExtractFullPath = true, Overwrite = true });
    }

    public static void OpenDirectory(string path, bool isFile)
    {
        Debug.Log("OpenDirectory " + path);
    }

    public static Rect GetScreenRect(Vector3 screenPosition1, Vector3 screenPosition2)
    {
        // GUI coordinates start at the top left.
        screenPosition1.y = Screen.height - screenPosition1.y;
        screenPosition2.y = Screen.height - screenPosition2.y;
        // Min and Max work per component, so the two corners can come in any order. For example,
        // (10,20) and (50,5) on a 100-pixel-high screen become y 80 and 95, which gives Rect(10,
        // 80, 40, 15).
        Vector3 topLeft = Vector3.Min(screenPosition1, screenPosition2);
        Vector3 bottomRight = Vector3.Max(screenPosition1, screenPosition2);
        return new Rect(topLeft.x, topLeft.y, bottomRight.x - topLeft.x, bottomRight.y - topLeft.y);
    }

    public static void DrawScreenRect(Rect rect, Color color)
    {
        // GUI calls work only inside OnGUI. The color tints the white texture, and resetting it to
        // white keeps later GUI draws untinted.
        GUI.color = color;
        GUI.DrawTexture(rect, Texture2D.whiteTexture);
        GUI.color = Color.white;
    }

    public static void DrawScreenRectBorder(Rect rect, float thickness, Color color)
    {
        // Four strips lie inside the rect along its top, left, right and bottom edges. For
        // example, with rect (0,0,100,50) and thickness 2, the right strip is (98,0,2,50).
        DrawScreenRect(new Rect(rect.xMin, rect.yMin, rect.width, thickness), color);
        DrawScreenRect(new Rect(rect.xMin, rect.yMin, thickness, rect.height), color);
        DrawScreenRect(new Rect(rect.xMax - thickness, rect.yMin, thickness, rect.height), color);
        DrawScreenRect(new Rect(rect.xMin, rect.yMax - thickness, rect.width, thickness), color);
    }
}
