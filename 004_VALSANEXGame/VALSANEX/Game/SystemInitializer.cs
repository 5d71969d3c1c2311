/*
 * The init-system step: GameInitializer runs InitSystem(), which runs the subclass's InitProcess().
 */
using System.Collections;

namespace VALSANEX.Game
{
    public abstract class SystemInitializer
    {
        public IEnumerator InitSystem()
        {
            return InitProcess();
        }

        public abstract IEnumerator InitProcess();
    }
}
