/*
 * Lists the obstacle kinds, asteroids or comets, with None meaning no obstacle.
 */
namespace SpaceJourney {
    public enum OrbittingObstacle {
        Asteroids,
        Comets,
        None
    }
}
