using UnityEngine;
using static Host.SceneKit;

namespace Host
{
    static partial class Scenes
    {
        // The tutorial level.
        static GameObject TutorialLevel(MasterLevelManager master, LevelEvents events)
        {
            return Level<GenericLevelManager>("Tutorial", master, events);
        }
    }
}
