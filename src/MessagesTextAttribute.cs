/*
 * Empty marker attribute; its effect comes from code that checks for it.
 */
using UnityEngine;

public class MessagesTextAttribute : PropertyAttribute
{
}
