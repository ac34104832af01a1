/*
 * Drives this Unity app's own desktop window through Win32 calls so it can run as a normal window
 * or as an overlay placed over a separately running game window, which GetGenshinWnd locates. The
 * singleton keeps two handles: hwnd for its own window and hwnd_ys for the game. It reads the
 * game's style, outer rectangle and client size. When the WinMode preference is on, regaining
 * focus moves and resizes this window onto the game's client area, and losing focus can hide it.
 * Focus changes also switch the frame rate between minFPS and maxFPS or vsync. SetWinMode turns
 * the overlay on or off by removing or restoring the caption, border and sizing frame.
 */
using JEngine.Core;
using System;
using System.Collections;
using System.Runtime.InteropServices;
using UnityEngine;

public class WinSetting : MonoBehaviour
{
	/// <summary>
	/// Passed to GetWindowRect and GetClientRect, which write a Win32 RECT, so the fields receive
	/// left, top, right and bottom in that order. After GetWindowRect, cxLeftWidth and cxRightWidth
	/// hold the screen x and y of the outer corner. After GetClientRect, cyTopHeight holds the
	/// client width and cyBottomHeight the client height.
	/// </summary>
	private struct MARGINS
	{
		public int cxLeftWidth;

		public int cxRightWidth;

		public int cyTopHeight;

		public int cyBottomHeight;
	}

	private static WinSetting _instance;

	private const int SW_HIDE = 0;

	private const int SW_RESTORE = 9;

	private const int SM_CYCAPTION = 4;

	private const int SM_CYBORDER = 6;

	private const int SM_CXDLGFRAME = 7;

	private const int SM_CYDLGFRAME = 8;

	private const int SM_CXSMSIZE = 52;

	private const int SM_CYSMSIZE = 53;

	private const int WS_POPUP = 8388608;

	private const int GWL_EXSTYLE = -20;

	private const int GWL_STYLE = -16;

	private const int WS_EX_LAYERED = 524288;

	private const int WS_BORDER = 8388608;

	private const int WS_CAPTION = 12582912;

	private const int SWP_SHOWWINDOW = 64;

	private const int LWA_COLORKEY = 1;

	private const int LWA_ALPHA = 2;

	private const int WS_EX_TRANSPARENT = 32;

	private const int WS_SIZEBOX = 262144;

	private const int SWP_NOSIZE = 1;

	private const int SWP_NOMOVE = 2;

	private const int SWP_NOZORDER = 4;

	private const int SWP_NOREDRAW = 8;

	private const int SWP_NOACTIVATE = 16;

	private const int SWP_FRAMECHANGED = 32;

	private const int SWP_HIDEWINDOW = 128;

	private const int ULW_COLORKEY = 1;

	private const int ULW_ALPHA = 2;

	private const int ULW_OPAQUE = 4;

	private const int ULW_EX_NORESIZE = 8;

	private const int GWL_EX_STYLE = -20;

	private const int WS_EX_APPWINDOW = 262144;

	private const int WS_EX_TOOLWINDOW = 128;

	/// <summary>
	/// Overwritten in Awake with the title that FindWindow uses to find this app's own window.
	/// </summary>
	public string strProduct;

	public enumWinStyle WinStyle;

	public int ResWidth = 1024;

	public int ResHeight = 768;

	public int currentX;

	public int currentY;

	public bool CanBack = true;

	private bool isWinTop;

	private bool isApha;

	private bool isAphaPenetrate;

	/// <summary>
	/// Most entry points look up hwnd again before using it, because the game can start or close
	/// while this app runs.
	/// </summary>
	private IntPtr hwnd = IntPtr.Zero;

	private IntPtr hwnd_ys = IntPtr.Zero;

	/// <summary>
	/// Outer rectangle and client rectangle of the game window, refreshed before each overlay
	/// placement.
	/// </summary>
	private MARGINS margins_xy;

	private MARGINS margins_size;

	public bool isNoBorder;

	/// <summary>
	/// This window's own rectangles, saved before its frame is removed so that setpos can put the
	/// window back at the same corner.
	/// </summary>
	private MARGINS margins_xy2;

	private MARGINS margins_size2;

	/// <summary>
	/// x_offset is the dialog frame width; y_offset is the frame height plus the caption height.
	/// Both are added only when the game window is framed, so the overlay lands on the game's
	/// client area rather than on its outer corner.
	/// </summary>
	private int x_offset;

	private int y_offset;

	private int screenX;

	private int screenY;

	private const int WM_Init = 1024;

	private const int WM_Hide = 1025;

	private const int WM_Show = 1026;

	private const int WM_Close = 1027;

	/// <summary>
	/// Lets SetMaxFPS and SetMinFPS apply a new rate only when it matches the current focus state.
	/// </summary>
	private bool isFocus = true;

	public int maxFPS = 144;

	public int minFPS = 10;

	public bool isVsync;

	public bool isPause;

	/// <summary>
	/// Lazily creates a persistent GameObject when no instance exists. Awake also assigns
	/// _instance, so the component that woke most recently is the one returned.
	/// </summary>
	public static WinSetting Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject go = new GameObject("WinSetting");
				_instance = go.AddComponent<WinSetting>();
				UnityEngine.Object.DontDestroyOnLoad(go);
			}
			return _instance;
		}
	}

	[DllImport("user32.dll", EntryPoint = "GetActiveWindow")]
	private static extern IntPtr GetActiveWindow();

	[DllImport("User32.dll", CharSet = CharSet.Auto, EntryPoint = "FindWindow")]
	private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

	[DllImport("user32.dll", EntryPoint = "SetWindowLong")]
	private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

	[DllImport("user32.dll", EntryPoint = "GetWindowLong")]
	private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

	[DllImport("user32.dll", EntryPoint = "SetCapture")]
	private static extern IntPtr SetCapture(IntPtr hWnd);

	[DllImport("user32.dll", EntryPoint = "ReleaseCapture")]
	private static extern bool ReleaseCapture();

	[DllImport("user32.dll", EntryPoint = "GetSystemMetrics")]
	private static extern int GetSystemMetrics(int intnIndex);

	[DllImport("user32.dll", EntryPoint = "GetWindowRect")]
	private static extern bool GetWindowRect(IntPtr hWnd, out MARGINS margins);

	[DllImport("user32.dll", EntryPoint = "GetClientRect")]
	private static extern bool GetClientRect(IntPtr hWnd, out MARGINS margins);

	[DllImport("user32.dll", EntryPoint = "SetWindowPos")]
	private static extern int SetWindowPos(IntPtr hWnd, int hWndInsertAfter, int X, int Y, int cx, int cy, int uFlags);

	[DllImport("user32.dll", EntryPoint = "SetLayeredWindowAttributes")]
	private static extern int SetLayeredWindowAttributes(IntPtr hwnd, int crKey, int bAlpha, int dwFlags);

	[DllImport("Dwmapi.dll", EntryPoint = "DwmExtendFrameIntoClientArea")]
	private static extern uint DwmExtendFrameIntoClientArea(IntPtr hWnd, ref MARGINS margins);

	[DllImport("user32.dll")]
	private static extern int SetWindowLong(IntPtr hWnd, int nIndex, uint dwNewLong);

	[DllImport("user32.dll")]
	public static extern bool SetForegroundWindow(IntPtr hWnd);

	[DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
	public static extern IntPtr GetForegroundWindow();

	[DllImport("user32.dll", EntryPoint = "ShowWindow")]
	public static extern int ShowWindow(IntPtr hwnd, int nCmdShow);

	[DllImport("user32.dll", EntryPoint = "keybd_event")]
	public static extern void Keybd_event(byte bvk, byte bScan, int dwFlags, int dwExtraInfo);

	/// <summary>
	/// Finds both windows, records whether the game is borderless, saves this window's rectangle
	/// and brings it to the front. It also caches the frame metrics used for offsets.
	/// runInBackground is set so the app keeps updating, at minFPS, while unfocused.
	/// </summary>
	private void Awake()
	{
		_instance = this;
		Application.runInBackground = true;
		strProduct = "「北辰工坊」原神地图";
		hwnd = FindWindow("UnityWndClass", strProduct);
		hwnd_ys = GetGenshinWnd();
		if (hwnd_ys != IntPtr.Zero)
		{
			// The game counts as borderless only when its style equals one of two exact values.
			// Any other value counts as framed, and then x_offset and y_offset are added when the
			// overlay is positioned.
			if (GetWindowLong(hwnd_ys, GWL_STYLE) == -1811939328 || GetWindowLong(hwnd_ys, GWL_STYLE) == -1778384896)
			{
				isNoBorder = true;
			}
			else
			{
				isNoBorder = false;
			}
		}
		GetWindowRect(hwnd, out margins_xy2);
		GetClientRect(hwnd, out margins_size2);
		SetForegroundWindow(hwnd);
		x_offset = GetSystemMetrics(SM_CXDLGFRAME);
		// Example: a 3 px frame and a 23 px caption give y_offset = 26, so a framed game's client
		// area starts 26 px below its outer top edge.
		y_offset = GetSystemMetrics(SM_CYDLGFRAME) + GetSystemMetrics(SM_CYCAPTION);
		screenX = GetSystemMetrics(SM_CXSMSIZE);
		screenY = GetSystemMetrics(SM_CYSMSIZE);
		Application.targetFrameRate = 144;
	}

	/// <summary>
	/// Repeats Awake's window lookup and rectangle capture without changing focus, metrics or frame
	/// rate.
	/// </summary>
	public void GetHWND()
	{
		hwnd = FindWindow("UnityWndClass", strProduct);
		hwnd_ys = GetGenshinWnd();
		if (hwnd_ys != IntPtr.Zero)
		{
			if (GetWindowLong(hwnd_ys, GWL_STYLE) == -1811939328 || GetWindowLong(hwnd_ys, GWL_STYLE) == -1778384896)
			{
				isNoBorder = true;
			}
			else
			{
				isNoBorder = false;
			}
		}
		GetWindowRect(hwnd, out margins_xy2);
		GetClientRect(hwnd, out margins_size2);
	}

	/// <summary>
	/// Only one branch runs per frame. Escape works only when PopTipsManager allows it and no popup
	/// is open.
	/// </summary>
	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.F15))
		{
			Debug.Log("backtogame");
			BackToGame2();
		}
		else if (Input.GetKeyDown(KeyCode.M))
		{
			Debug.Log("backtogame");
			BackToGame();
		}
		else if (PopTipsManager.Instance.canEsc && PopTipsManager.Instance.PopupList.Count == 0 && Input.GetKeyDown(KeyCode.Escape))
		{
			Debug.Log("backtogame");
			BackToGame();
		}
	}

	/// <summary>
	/// Acts only in WinMode. When the game window can't be found, it calls
	/// WinSwitch.Instance.Switch() instead.
	/// </summary>
	public void BackToGame()
	{
		if (PlayerPref.GetBool("WinMode"))
		{
			hwnd_ys = GetGenshinWnd();
			if (hwnd_ys != IntPtr.Zero)
			{
				// Releases this window's mouse capture, restores the game window if it is
				// minimized, then makes it the foreground window and gives it the capture.
				ReleaseCapture();
				ShowWindow(hwnd_ys, SW_RESTORE);
				SetForegroundWindow(hwnd_ys);
				SetCapture(hwnd_ys);
			}
			else
			{
				WinSwitch.Instance.Switch();
			}
		}
	}

	/// <summary>
	/// Same hand-off as BackToGame but without the WinMode check. It does nothing when the game
	/// window is absent.
	/// </summary>
	public void BackToGame2()
	{
		hwnd_ys = GetGenshinWnd();
		if (hwnd_ys != IntPtr.Zero)
		{
			ReleaseCapture();
			ShowWindow(hwnd_ys, SW_RESTORE);
			SetForegroundWindow(hwnd_ys);
			SetCapture(hwnd_ys);
		}
	}

	/// <summary>
	/// Waits briefly so the style change made by RemoveRim(true) is applied before moving. It then
	/// places the window at the saved outer corner with a fixed 1440x810 size. SWP_FRAMECHANGED
	/// makes Windows recompute the restored frame.
	/// </summary>
	private IEnumerator setpos()
	{
		yield return new WaitForSeconds(0.01f);
		SetWindowPos(hwnd, 0, margins_xy2.cxLeftWidth, margins_xy2.cxRightWidth, 1440, 810, SWP_SHOWWINDOW | SWP_FRAMECHANGED);
	}

	/// <summary>
	/// true adds caption, border and sizing frame back; false saves the current rectangle, then
	/// strips them, but only when both handles are known.
	/// </summary>
	private void RemoveRim(bool b)
	{
		if (b)
		{
			SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) | WS_CAPTION | WS_BORDER | WS_SIZEBOX);
			StartCoroutine("setpos");
		}
		else if (hwnd != IntPtr.Zero && hwnd_ys != IntPtr.Zero)
		{
			GetWindowRect(hwnd, out margins_xy2);
			GetClientRect(hwnd, out margins_size2);
			SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) & ~WS_CAPTION & ~WS_BORDER & ~WS_SIZEBOX);
		}
	}

	public void SetTop(bool isTop)
	{
		// -1 and -2 are the Win32 topmost and non-topmost insert-after values. SWP_NOMOVE and
		// SWP_NOSIZE make the zero coordinates ignored.
		SetWindowPos(hwnd, isTop ? (-1) : (-2), 0, 0, 0, 0, SWP_SHOWWINDOW | SWP_NOMOVE | SWP_NOSIZE);
	}

	private void SetTransparency(bool b)
	{
		// A left margin of -1 asks DWM to extend the frame across the whole client area; 0 removes
		// the extension.
		MARGINS margins = new MARGINS
		{
			cxLeftWidth = ((!b) ? 0 : (-1))
		};
		DwmExtendFrameIntoClientArea(hwnd, ref margins);
	}

	/// <summary>
	/// Losing focus hides the overlay in WinMode and lowers the frame rate. Regaining focus finds
	/// both windows again and realigns the overlay over the game.
	/// </summary>
	private void OnApplicationFocus(bool hasFocus)
	{
		isFocus = hasFocus;
		if (!hasFocus)
		{
			Debug.Log("暂停");
			hwnd_ys = GetGenshinWnd();
			// AutoMapSwitch is switched only when it reports isOpen and the game window is gone.
			if (hwnd_ys == IntPtr.Zero && AutoMapSwitch.Instance.isOpen)
			{
				AutoMapSwitch.Instance.Switch();
			}
			if (PlayerPref.GetBool("WinMode"))
			{
				if (hwnd != IntPtr.Zero && hwnd_ys != IntPtr.Zero)
				{
					GetWindowRect(hwnd_ys, out margins_xy);
					GetClientRect(hwnd_ys, out margins_size);
					Debug.Log("原神边框=" + margins_xy.cxLeftWidth.ToString() + " " + margins_xy.cxRightWidth.ToString() + " " + margins_size.cyTopHeight.ToString() + " " + margins_size.cyBottomHeight.ToString());
					// Hides this window without moving, resizing, reordering or activating it.
					SetWindowPos(hwnd, 0, 0, 0, 0, 0, SWP_NOSIZE | SWP_NOMOVE | SWP_NOZORDER | SWP_NOACTIVATE | SWP_HIDEWINDOW);
				}
				else
				{
					WinSwitch.Instance.Switch();
				}
			}
			if (Application.runInBackground)
			{
				// Vsync is turned off first, because Unity ignores targetFrameRate while
				// vSyncCount is nonzero.
				if (QualitySettings.vSyncCount != 0)
				{
					QualitySettings.vSyncCount = 0;
				}
				Application.targetFrameRate = minFPS;
			}
		}
		else
		{
			Debug.Log("运行");
			hwnd = FindWindow("UnityWndClass", strProduct);
			hwnd_ys = GetGenshinWnd();
			if (hwnd_ys == IntPtr.Zero && AutoMapSwitch.Instance.isOpen)
			{
				AutoMapSwitch.Instance.Switch();
			}
			if (PlayerPref.GetBool("WinMode"))
			{
				if (hwnd != IntPtr.Zero && hwnd_ys != IntPtr.Zero)
				{
					// When selfPosition is active, toV3 is set before the window is moved.
					if (AutoMapSwitch.Instance.selfPosition.gameObject.activeSelf)
					{
						AutoMapSwitch.Instance.toV3 = true;
					}
					if (GetWindowLong(hwnd_ys, GWL_STYLE) == -1811939328 || GetWindowLong(hwnd_ys, GWL_STYLE) == -1778384896)
					{
						isNoBorder = true;
					}
					else
					{
						isNoBorder = false;
					}
					GetWindowRect(hwnd_ys, out margins_xy);
					GetClientRect(hwnd_ys, out margins_size);
					Debug.Log("原神边框=" + margins_xy.cxLeftWidth.ToString() + " " + margins_xy.cxRightWidth.ToString() + " " + margins_size.cyTopHeight.ToString() + " " + margins_size.cyBottomHeight.ToString());
					// A zero client width makes the overlay fill the primary screen, since metrics
					// 0 and 1 are its width and height. Example otherwise: a framed game with its
					// outer corner at (100,50), x_offset 3, y_offset 26 and a 1280x720 client area
					// puts the overlay at (103,76) with size 1280x720.
					if (margins_size.cyTopHeight == 0)
					{
						SetWindowPos(hwnd, 0, 0, 0, GetSystemMetrics(0), GetSystemMetrics(1), SWP_FRAMECHANGED);
					}
					else
					{
						SetWindowPos(hwnd, 0, margins_xy.cxLeftWidth + (isNoBorder ? 0 : x_offset), margins_xy.cxRightWidth + (isNoBorder ? 0 : y_offset), margins_size.cyTopHeight, margins_size.cyBottomHeight, SWP_SHOWWINDOW | SWP_FRAMECHANGED);
					}
				}
				else
				{
					WinSwitch.Instance.Switch();
				}
			}
			// With vsync on, vSyncCount 1 paces frames and the 144 target is set alongside it;
			// otherwise maxFPS caps the rate.
			if (isVsync)
			{
				Application.targetFrameRate = 144;
				QualitySettings.vSyncCount = 1;
			}
			else
			{
				Application.targetFrameRate = maxFPS;
			}
		}
	}

	/// <summary>
	/// Setting a cap while focused turns vsync off, because vsync would override targetFrameRate.
	/// While unfocused the value is only stored until focus returns.
	/// </summary>
	public void SetMaxFPS(int fps)
	{
		maxFPS = fps;
		if (isFocus)
		{
			if (isVsync || QualitySettings.vSyncCount != 0)
			{
				SetVSync(b: false);
			}
			Application.targetFrameRate = maxFPS;
		}
	}

	/// <summary>
	/// Applied at once only while unfocused; otherwise it is stored for the next focus loss.
	/// </summary>
	public void SetMinFPS(int fps)
	{
		minFPS = fps;
		if (!isFocus)
		{
			Application.targetFrameRate = minFPS;
		}
	}

	public void SetVSync(bool b)
	{
		isVsync = b;
		QualitySettings.vSyncCount = (b ? 1 : 0);
	}

	/// <summary>
	/// Returns true only when the overlay was turned on and placed over the game. Turning it off
	/// restores the frame and returns false. When b is true and the game is missing, or its client
	/// width is zero, a tip is shown and false is returned.
	/// </summary>
	public bool SetWinMode(bool b)
	{
		hwnd = FindWindow("UnityWndClass", strProduct);
		hwnd_ys = GetGenshinWnd();
		if (hwnd_ys != IntPtr.Zero)
		{
			if (GetWindowLong(hwnd_ys, GWL_STYLE) == -1811939328 || GetWindowLong(hwnd_ys, GWL_STYLE) == -1778384896)
			{
				isNoBorder = true;
			}
			else
			{
				isNoBorder = false;
			}
			GetWindowRect(hwnd_ys, out margins_xy);
			GetClientRect(hwnd_ys, out margins_size);
			Debug.Log("原神边框=" + margins_xy.cxLeftWidth.ToString() + " " + margins_xy.cxRightWidth.ToString() + " " + margins_size.cyTopHeight.ToString() + " " + margins_size.cyBottomHeight.ToString());
			if (b && margins_size.cyTopHeight == 0)
			{
				UnityEngine.Object.Instantiate(JResource.LoadRes<GameObject>("Tips.prefab")).GetComponent<TipsController>().SetText(CommonTools.SetTranslation("检测到游戏处于全屏模式，请退出全屏模式后再尝试开启覆盖模式"));
				return false;
			}
		}
		else if (b)
		{
			UnityEngine.Object.Instantiate(JResource.LoadRes<GameObject>("Tips.prefab")).GetComponent<TipsController>().SetText(CommonTools.SetTranslation("未检测到游戏，覆盖模式开启失败"));
			return false;
		}
		// The frame is changed here, before the Screen.fullScreen check below, so a false return
		// from that check comes after the frame was already stripped.
		RemoveRim(!b);
		if (b)
		{
			if (hwnd != IntPtr.Zero && hwnd_ys != IntPtr.Zero)
			{
				if (Screen.fullScreen)
				{
					UnityEngine.Object.Instantiate(JResource.LoadRes<GameObject>("Tips.prefab")).GetComponent<TipsController>().SetText(CommonTools.SetTranslation("检测到地图处于全屏模式，请退出全屏模式后再尝试开启覆盖模式"));
					return false;
				}
				// SWP_NOACTIVATE keeps focus with the game while the overlay is placed over its
				// client area.
				SetWindowPos(hwnd, 0, margins_xy.cxLeftWidth + (isNoBorder ? 0 : x_offset), margins_xy.cxRightWidth + (isNoBorder ? 0 : y_offset), margins_size.cyTopHeight, margins_size.cyBottomHeight, SWP_NOACTIVATE | SWP_FRAMECHANGED);
				return true;
			}
			UnityEngine.Object.Instantiate(JResource.LoadRes<GameObject>("Tips.prefab")).GetComponent<TipsController>().SetText(CommonTools.SetTranslation("未检测到本窗口，可能由于防火墙阻挡，覆盖模式开启失败"));
			return false;
		}
		return false;
	}

	/// <summary>
	/// Tries five titles in a fixed order and returns the first match, or IntPtr.Zero if none
	/// matches. The first three require the UnityWndClass class; the last two match the title with
	/// any class.
	/// </summary>
	public IntPtr GetGenshinWnd()
	{
		IntPtr gameWnd = FindWindow("UnityWndClass", "原神");
		if (gameWnd == IntPtr.Zero)
		{
			gameWnd = FindWindow("UnityWndClass", "Genshin Impact");
		}
		if (gameWnd == IntPtr.Zero)
		{
			gameWnd = FindWindow("UnityWndClass", "원신");
		}
		if (gameWnd == IntPtr.Zero)
		{
			gameWnd = FindWindow(null, "云·原神");
		}
		if (gameWnd == IntPtr.Zero)
		{
			gameWnd = FindWindow(null, "原神-调试");
		}
		return gameWnd;
	}
}
