/*
 * The application root as the init steps see it: the global Game derives from it, so IGame.Instance()
 * and Game.Instance() are one object (null until Game's Awake, and again once it is destroyed).
 */
using UnityEngine;

namespace VALSANEX.Game
{
    public abstract class IGame : MonoBehaviour
    {
        private static IGame s_instance;

        public static IGame Instance()
        {
            return s_instance;
        }

        protected virtual void Awake()
        {
            s_instance = this;
        }

        public abstract IGameData Data { get; }

        public abstract GameInitializer GetInitializer();

        // The entrance's answer, handed to the server list; false when it cannot be read.
        public abstract bool ParseServerInfo(string json);
    }
}
