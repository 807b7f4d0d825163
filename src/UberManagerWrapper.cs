/*
 * Forwards UI sound play and stop calls to the UberManager singleton instance.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class UberManagerWrapper : MonoBehaviour
{
	public void PlaySound(string soundtype)
	{
		UberManager.Instance.PlayUISound(soundtype);
	}

	public void StopSound()
	{
		UberManager.Instance.StopUISound();
	}
}
