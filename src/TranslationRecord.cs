/*
 * Serializable group and entry pair naming a translation; ToString returns the text
 * TranslationManager looks up for it.
 */
using System;
using UnityEngine;

[Serializable]
public class TranslationRecord
{
	[TranslationAttribute()] public string group = string.Empty;
	[TranslationAttribute("group")] public string entry = string.Empty;

	public TranslationRecord()
	{
	}

	public TranslationRecord(string group, string entry)
	{
		this.group = group;
		this.entry = entry;
	}

	public override string ToString()
	{
		return TranslationManager.Instance.GetTranslation(this);
	}

}
