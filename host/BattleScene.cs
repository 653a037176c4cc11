using UnityEngine;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    static partial class Scenes
    {
        static void BuildBattle()
        {
        }
    }
}
