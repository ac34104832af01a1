/*
 * Show instantiates the dialog prefab and fills its texts; only msg goes through translation, the
 * title and button texts are used as given. The caller sets onComplete after Show returns, which
 * works because the callbacks read it only when a button fires.
 */
using JEngine.Core;
using UnityEngine;

/// <summary>
/// Confirm box shown through DoubleTips.prefab: the confirm and cancel callbacks become onComplete(EventId).
/// </summary>
public class MessageBox
{
	public enum EventId
	{
		Ok,
		Cancel
	}

	public System.Action<EventId> onComplete;

	private DoubleTipsController dialog;

	public static MessageBox Show(string title, string msg, string ok, string cancel)
	{
		MessageBox mb = new MessageBox();
		mb.dialog = Object.Instantiate(JResource.LoadRes<GameObject>("DoubleTips.prefab")).GetComponent<DoubleTipsController>();
		mb.dialog.SetTitleText(title);
		mb.dialog.SetText(CommonTools.SetTranslation(msg));
		mb.dialog.SetComfirmText(ok);
		mb.dialog.SetCancelText(cancel);
		mb.dialog.callback = delegate
		{
			// The null-conditional call makes a click before onComplete is set do nothing.
			mb.onComplete?.Invoke(EventId.Ok);
		};
		mb.dialog.CancelCallback = delegate
		{
			mb.onComplete?.Invoke(EventId.Cancel);
		};
		return mb;
	}

	public void Close()
	{
		// Close is forwarded only while the dialog reports itself open.
		if (dialog.GetIsOpen())
		{
			dialog.Close();
		}
	}
}
