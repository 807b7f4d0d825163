/*
 * Lists three action kinds: moving, rotating and mirroring.
 */
namespace TPuzzle
{
    public enum ActionEnum
    {
        MOVING,
        ROTATING,
        MIRROR
    }
}
