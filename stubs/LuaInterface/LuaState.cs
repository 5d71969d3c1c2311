// Stand-in for the Lua binding (LuaInterface), over KeraLua: the Lua state and the static entry points (registration, file loading, errors).
using System;
using KeraLua;
using KLua = KeraLua.Lua;

namespace LuaInterface
{
    public class LuaState : IDisposable
    {
        readonly KLua lua;
        readonly ObjectTranslator translator;

        // A Lua 5.4 state with the standard libraries; require and dofile read through LuaStatic.LoadFile,
        // print writes to the engine's log (Debug.Log) as the binding does.
        public LuaState()
        {
            lua = new KLua(true);
            translator = new ObjectTranslator(lua);
            translator.PushFunction(lua, Print);
            lua.SetGlobal("print");
        }

        static int Print(IntPtr L)
        {
            KLua l = LuaDLL.S(L);
            string[] parts = new string[l.GetTop()];
            for (int i = 0; i < parts.Length; i++)
                parts[i] = l.Type(i + 1) == LuaType.String ? LuaDLL.ToStr(l, i + 1) : l.ToString(i + 1, true);
            UnityEngine.Debug.Log(string.Join("\t", parts));
            return 0;
        }

        public IntPtr L
        {
            get { return lua.Handle; }
        }

        internal static byte[] StripBom(byte[] chunk)
        {
            if (chunk.Length >= 3 && chunk[0] == 0xEF && chunk[1] == 0xBB && chunk[2] == 0xBF)
                return chunk.AsSpan(3).ToArray();
            return chunk;
        }

        // Runs a chunk and returns what it returns; a load or run error throws.
        public object[] DoString(byte[] chunk, string chunkName)
        {
            if (chunk == null)
                throw new ArgumentException("no Lua chunk for '" + chunkName + "'");
            if (translator.closed)
                throw new ObjectDisposedException("LuaState");
            int top = lua.GetTop();
            lua.RawGetInteger(LuaRegistry.Index, translator.tracebackRef);
            if (lua.LoadBuffer(StripBom(chunk), chunkName) != LuaStatus.OK || lua.PCall(0, -1, top + 1) != LuaStatus.OK)
            {
                string message = translator.ErrorText(lua, -1);
                lua.SetTop(top);
                throw new Exception(message);
            }
            object[] results = new object[lua.GetTop() - top - 1];
            for (int i = 0; i < results.Length; i++)
                results[i] = translator.ToObject(lua, top + 2 + i);
            lua.SetTop(top);
            return results;
        }

        public LuaFunction GetFunction(string name)
        {
            if (translator.closed)
                return null;
            LuaFunction f = null;
            if (lua.GetGlobal(name) == LuaType.Function)
                f = new LuaFunction(translator, translator.NewRef(lua, -1));
            lua.Pop(1);
            return f;
        }

        // Releases the refs of forgotten LuaTable/LuaFunction handles and runs a GC step.
        public void gc()
        {
            if (translator.closed)
                return;
            translator.ReleaseRefs();
            lua.GarbageCollector(LuaGC.Step, 0);
        }

        public void Close()
        {
            if (translator.closed)
                return;
            lua.Close();
            translator.Close();
        }

        public void Dispose()
        {
            Close();
        }
    }

    public static class LuaStatic
    {
        public static Func<string, byte[]> customerfileLoader;

        // The game's handler (kind, message), typed with the game's own error enum as the game's copy of
        // the binding has it. LuaFunction.Call and LuaTable.Get/Set report their Lua errors here with
        // CLIENT_INIT_ERROR_STATE_LUA; DoString throws instead.
        public static Action<VALSANEX.Game.CLIENT_INIT_ERROR_STATE, string> customerFailAction;

        public static byte[] LoadFile(string name)
        {
            return customerfileLoader != null ? customerfileLoader(name) : null;
        }

        internal static void Fail(string message)
        {
            UnityEngine.Debug.LogError("Lua error: " + message);
            Action<VALSANEX.Game.CLIENT_INIT_ERROR_STATE, string> handler = customerFailAction;
            if (handler == null)
                return;
            try
            {
                handler(VALSANEX.Game.CLIENT_INIT_ERROR_STATE.CLIENT_INIT_ERROR_STATE_LUA, message);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError(e);
            }
        }

        // Adds f, under its method name, to the table on top of the stack.
        public static void addMember(IntPtr L, LuaCSFunction f)
        {
            KLua l = LuaDLL.S(L);
            ObjectTranslator.FromState(L).PushFunction(l, f);
            l.SetField(-2, f.Method.Name);
        }

        // A new table stored as the global name and left on top of the stack.
        public static void NewTable(IntPtr L, string name)
        {
            KLua l = LuaDLL.S(L);
            l.NewTable();
            l.PushCopy(-1);
            l.SetGlobal(name);
        }
    }
}
