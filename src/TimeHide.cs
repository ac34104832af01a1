/*
 * Once the local clock reaches the configured time, sets the image's enabled state to show; before
 * that the image is left as it is.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TimeHide : MonoBehaviour
{
    public string time = "2023-07-09 04:00:00 +0800";
    public Image image;
    public bool show;

    private void FixedUpdate()
    {
        if (image.enabled != show)
            if (DateTime.Now >= Convert.ToDateTime(time))
            {
                image.enabled = show;
            }
    }
}
