/*
 * Lets Lua draw one level line segment in the world. CreateLine reads the endpoint coordinates, a
 * height, an optional material name and a parent object from the Lua stack, and builds a
 * LineGeometry from them. Reg adds CreateLine to the table being filled.
 */
using System;
using LuaInterface;
using VALSANEX;
using VALSANEX.Logic;
using Common;
using UnityEngine;

namespace Script
{
    static class GeometryExport2Lua
    {
        static private LuaCSFunction CreateLine_s = null;

        static int reportException(ObjectTranslator trans, IntPtr L, Exception e)
        {
            trans.throwError(L, e);
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int CreateLine(IntPtr L)
        {
            ObjectTranslator o = ObjectTranslator.FromState(L);

            float x1;
            o.GetByType<float>(L,1, out x1);

            float z1;
            o.GetByType<float>(L,2, out z1);

            float x2;
            o.GetByType<float>(L,3, out x2);

            float z2;
            o.GetByType<float>(L,4, out z2);

            float y;
            o.GetByType<float>(L,5, out y);
            UnityEngine.Material m = null; 
            string mapname;
            o.GetByType<string>(L, 6, out mapname);

            GameObject parent;
            o.GetByType<GameObject>(L, 7, out parent);

            // With no material name (nil in Lua), no material is loaded and LineGeometry receives
            // null.
            if (mapname != null) {
                m = VALSANEX.ResourceMgr.SyncLoadMaterial(mapname, true);
            }

			// Both endpoints use the same height y, so the segment is flat. For example, the
			// arguments 0, 0, 10, 5, 2 give a line from (0,2,0) to (10,2,5).
			var e = new LineGeometry(new Vector3(x1, y, z1), new Vector3(x2, y, z2), 1f, 0.5f, 0.5f, m, parent);
            return 0;
        }

        /// <summary>
        /// Adds CreateLine to the table on top of the Lua stack.
        /// </summary>
        public static void Reg(IntPtr L)
        {
            LuaStatic.addMember(L, CreateLine);
        }
		
    }
}
