/*
 * Plain data record holding a tag, the values interval, life and count, and an Action to invoke.
 */
using System;
using UnityEngine;

/// <summary>
/// 类名FuncTimer在ILRuntime下由于内部类会有bug所以改成了外部定义
/// </summary>
public class TimerComponent
{
    public int tag;
    public float interval;
    public float life;
    public int count;
    public System.Action func;
}
