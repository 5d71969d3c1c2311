/*
 * The UI part of the cs table. Its functions are not in the first commit and no C# caller names any,
 * so Reg adds none; LogicExport2Lua calls it in its place in the registration order.
 */
using System;

namespace Script
{
    static class UIExport2Lua
    {
        public static void Reg(IntPtr L)
        {
        }
    }
}
