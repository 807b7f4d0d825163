/*
 * Declares a delegate that returns a string array of parameters for a tutorial message.
 */
using UnityEngine;
using DalveLia.Modules.GameEvent;
using DalveLia.Modules.GameManager;
using UnityEngine.UI;

public delegate string[] TutorialMessageParametersProvider();
