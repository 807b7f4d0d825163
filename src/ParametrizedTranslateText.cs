/*
 * Treats the translated text as a format string and fills its {0}, {1} placeholders from
 * parameters.
 */
using UnityEngine;
using UnityEngine.UI;

public class ParametrizedTranslateText : TranslateText
{
    public string[] parameters;

    protected override string GetTranslation()
    {
        return string.Format(base.GetTranslation(), parameters);
    }
}
