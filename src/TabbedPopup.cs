/*
 * Base class for popups with tabs, where switching tabs and closing are put off until Update. Tab
 * buttons only set NextTab. Update applies that change, or hides the popup after Close, only when
 * no coroutine registered through CoroutineStarted is still running. Show picks the starting tab,
 * resets that counter and yields until the popup is hidden, and subclasses hook in through the
 * virtual On methods and DefaultTab.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public abstract class TabbedPopup : MonoBehaviour
{
	[System.Serializable]
	public class TabDefinition
	{
		public GameObject[] content;

		public Button button;

		public UnityEvent onClickDefaults;

		[System.NonSerialized]
		public bool disabled;
	}

	public TabDefinition[] tabs;

	int activeTab = -1;

	public int ActiveTab{ get{ return activeTab; } }

	int nextTab = -1;

	public int NextTab{
		get{ return nextTab; }
		set{
			// Out-of-range requests are clamped: with five tabs, 9 becomes 4 and -2 becomes 0.
			nextTab = Mathf.Clamp( value, 0, tabs.Length - 1 );
		}
	}

	int coroutineCount = 0;

	public bool CouroutineWorking{ get { return coroutineCount > 0; } }

	void Start()
	{
		for ( int t = 0; t < tabs.Length; t++ )
		{
			TabDefinition tab = tabs[t];
			Button btn = tab.button;

			if ( btn != null )
			{
				ConnectTabButton( t, btn, tab.onClickDefaults );
				btn.gameObject.SetActive( !tab.disabled );
			}
		}

		OnStart();
	}

	void OnEnable()
	{
		OnOpen();
		SetupTabContent();
	}

	void OnDisable()
	{
		OnClose();
	}

	public void DisableTab( int tab )
	{
		tabs [tab].disabled = true;
	}

	bool close = false;

	public IEnumerator Show( int tab = -1 )
	{
		if ( tab < 0 )
			tab = DefaultTab;

		ChangeTab( Mathf.Clamp( tab, 0, tabs.Length - 1 ) );
		close = false;

		// Clearing the counter means a count left over from an earlier showing cannot hold back
		// tab changes or closing.
		coroutineCount = 0;
		gameObject.SetActive( true );

		while ( gameObject.activeSelf )
			yield return null;
	}

	public void Update()
	{
		if ( coroutineCount <= 0 )
		{
			if ( close )
			{
				gameObject.SetActive( false );
			}
			else if ( nextTab != activeTab )
			{
				ChangeTab( nextTab );
			}
		}

		OnUpdate();
	}

	public void Close()
	{
		close = true;
	}

	protected void ChangeTab( int tabId )
	{
		// A disabled tab is refused without updating nextTab, so a request for it made through
		// Update stays pending and is tried again each frame.
		if ( tabs[tabId].disabled )
			return;

		activeTab = tabId;
		nextTab = tabId;

		for ( int t = 0; t < tabs.Length; t++ )
		{
			// Tabs without a button are skipped here, as in Start.
			if ( tabs [t].button != null )
				tabs [t].button.interactable = !( activeTab == t );
		}

		SetupTabContent();
	}

	void ConnectTabButton( int tab, Button btn, UnityEvent defaultAction )
	{
		btn.onClick.RemoveAllListeners();

		btn.onClick.AddListener( delegate
		{
			NextTab = tab;

			if ( defaultAction != null )
			{
				defaultAction.Invoke();
			}
		} );
	}

	void SetupTabContent()
	{
		for ( int t = 0; t < tabs.Length; t++ )
		{
			GameObject[] content = tabs[t].content;

			if ( content != null )
			{
				foreach ( GameObject obj in content )
				{
					// Only the active tab's content is shown; while activeTab is still -1, every
					// tab's content stays hidden.
					obj.SetActive( t == activeTab );
				}
			}
		}

		OnSetupTab();
	}

	protected void CoroutineStarted()
	{
		coroutineCount++;
	}

	protected void CoroutineEnded()
	{
		coroutineCount--;
	}

	protected virtual void OnSetupTab()
	{

	}

	protected virtual void OnOpen()
	{

	}

	protected virtual void OnClose()
	{

	}

	protected virtual void OnStart()
	{

	}

	protected virtual void OnUpdate()
	{

	}

	protected virtual int DefaultTab
	{
		get { return 0; }
	}
}
