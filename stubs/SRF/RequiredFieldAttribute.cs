// Stand-in for StompyRobot's SRF library: the [RequiredField] attribute, a mark on an inspector field that
// the scene must set (only a mark here: nothing reads it).
using System;

namespace SRF
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RequiredFieldAttribute : Attribute
    {
    }
}
