/*
 * Lists three difficulty levels, with underlying values rising from easy through medium to hard.
 */
namespace TPuzzle
{
    public enum MinigameDifficultyEnum
    {
        EASY,
        MEDIUM,
        HARD
    }
}
