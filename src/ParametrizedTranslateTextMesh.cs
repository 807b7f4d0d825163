/*
 * Uses the base translation as a format string filled from parameters.
 */
using UnityEngine;

public class ParametrizedTranslateTextMesh : TranslateTextMesh
{
    public string[] parameters;

    protected override string GetTranslation()
    {
        return  string.Format (base.GetTranslation (), parameters);
    }

}
