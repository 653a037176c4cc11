using UnityEngine;
using static Host.SceneKit;

namespace Host
{
    static partial class Scenes
    {
        // Space 1 and 2, sky 1 and 2, and the enemy prefabs the levels share.
        static void SpaceSkyLevels(MasterLevelManager master, LevelEvents events)
        {
            master.gameLevels[0] = Level<SpaceLevel1Manager>("SpaceLevel1", master, events);
            master.gameLevels[1] = Level<SpaceLevel2Manager>("SpaceLevel2", master, events);
            master.gameLevels[2] = Level<SkyLevel1Manager>("SkyLevel1", master, events);
            master.gameLevels[3] = Level<SkyLevel2Manager>("SkyLevel2", master, events);
        }
    }
}
