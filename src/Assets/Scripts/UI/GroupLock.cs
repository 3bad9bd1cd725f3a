using UnityEngine.Events;

// Waits for several things at once. Each GetNewKey is one thing to wait for: call the key (once) when it is done.
// OnLock fires when a key is handed out while none is outstanding, OnUnlock when the last outstanding key is called;
// a handler added after that, before any new key, runs at once.
public class GroupLock
{
	private int outstandingKeys;
	private bool unlocked;
	private UnityAction onUnlock;

	public event UnityAction OnLock;

	public event UnityAction OnUnlock
	{
		add
		{
			onUnlock += value;
			if (unlocked)
			{
				value();
			}
		}
		remove { onUnlock -= value; }
	}

	public UnityAction GetNewKey()
	{
		if (outstandingKeys == 0)
		{
			unlocked = false;
			if (OnLock != null)
			{
				OnLock();
			}
		}
		outstandingKeys++;

		bool used = false;
		return () =>
		{
			if (used)
			{
				return;
			}
			used = true;
			if (--outstandingKeys == 0)
			{
				unlocked = true;
				if (onUnlock != null)
				{
					onUnlock();
				}
			}
		};
	}
}
