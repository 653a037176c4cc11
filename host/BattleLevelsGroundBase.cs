using UnityEngine;
using static Host.SceneKit;

namespace Host
{
    static partial class Scenes
    {
        // Ground 1 and 2, base 1 and 2.
        static void GroundBaseLevels(MasterLevelManager master, LevelEvents events)
        {
            master.gameLevels[4] = Level<GroundLevel1Manager>("GroundLevel1", master, events);
            master.gameLevels[5] = Level<GroundLevel2Manager>("GroundLevel2", master, events);
            master.gameLevels[6] = Level<BaseLevel1Manager>("BaseLevel1", master, events);
            master.gameLevels[7] = Level<BaseLevel2Manager>("BaseLevel2", master, events);
        }
    }
}
