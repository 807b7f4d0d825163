/*
 * Marks a field for translation handling, optionally naming a sibling field in parentName, as
 * entry names group.
 */
using UnityEngine;

public class TranslationAttribute : PropertyAttribute 
{
	public string parentName;
	
	public TranslationAttribute()
	{
		
	}

	public TranslationAttribute(string parentField)
	{
		parentName = parentField;

	}
}
