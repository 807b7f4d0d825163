/*
 * Shows the current game's remaining time as m:ss, refreshed every frame.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
[DisallowMultipleComponent]
public class TimeUpdate : MonoBehaviour
{
	Text timeText; 
	
	public void Awake()
	{
		timeText = GetComponent<Text>();
		SetTime();
	}
	
	public void Update()
	{
		SetTime();
	}
	
	private void SetTime()
	{
        var data = IslandsManager.Instance.currentGame;

		var time = data.remainingTime;	
		int m = (int)(time / 60);
		// For example, 125.7 gives "2:05". A small negative time such as -5 truncates to m = 0,
		// and s is clamped to 0, giving "0:00".
		int s = Mathf.Max((int)(time - m * 60), 0);
		
		timeText.text = string.Format("{0}:{1:00}", m, s);
	}
}
