/*
 * Concrete sprite pairing of the per-platform modifier and fields bases.
 */
using System;
using UnityEngine;

[Serializable]
public class PerPlatformSpriteModifier : PerPlatformModifierBase { }

[Serializable]
public class PerPlatformSpriteFields : PerPlatformFields<PerPlatformSpriteModifier> { }
