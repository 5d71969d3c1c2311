/*
 * One step of the client's init, run as a coroutine by GameInitializer.
 */
using System.Collections;

namespace VALSANEX.Game
{
    public delegate IEnumerator InitMethodDelegate();
}
