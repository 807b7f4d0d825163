/*
 * Empty serializable bases: a modifier marker type and a MonoBehaviour fields holder that is
 * generic over a modifier type.
 */
using System;
using UnityEngine;

[Serializable]
public abstract class PerPlatformModifierBase { }

[Serializable]
public abstract class PerPlatformFieldsBase : MonoBehaviour { }

[Serializable]
public abstract class PerPlatformFields<T> : PerPlatformFieldsBase where T : PerPlatformModifierBase
{

}
